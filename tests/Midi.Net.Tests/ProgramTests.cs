/*
 * Runs the console program once and lets several tests check what it printed. ProgramRun writes an
 * input file and starts the program under script, so that it sees a terminal. It collects standard
 * output from another thread under a lock. After the expected log lines appear it sends one key,
 * waits for exit and strips terminal control sequences. ProgramTests receives that single instance
 * as an xUnit class fixture, so the program runs once for all its tests and the input file is
 * deleted afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Midi.Net.Tests
{
    /// <summary>
    /// Runs the console program once, as a user does: in a terminal (made by script), with input 0
    /// playing a MIDI_STANDIN_INPUT file, and a key pressed once the messages are logged.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        /// <summary>
        /// A temporary file holds the MIDI bytes the program reads; Dispose deletes it.
        /// </summary>
        private readonly string inputFile = Path.GetTempFileName();

        public ProgramRun()
        {
            // Note On, an undefined 0xF4 status, Note Off, then General MIDI Off.
            File.WriteAllBytes(inputFile, new byte[] { 0x90, 0x3C, 0x40, 0xF4, 0x80, 0x3C, 0x00, 0xF0, 0x7E, 0x7F, 0x09, 0x02, 0xF7 });
            // The program is started from the test assembly's folder, where MidiNetConsoleTest.exe
            // must sit.
            var folder = Path.GetDirectoryName(typeof(ProgramRun).Assembly.Location);
            // script runs the command in a pseudo-terminal: -q is quiet, -f flushes output, -e
            // returns the child's exit code and -c gives the command. The transcript goes to
            // /dev/null.
            var start = new ProcessStartInfo("script", "-qfec \"mono MidiNetConsoleTest.exe\" /dev/null")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MIDI_STANDIN_INPUT"] = inputFile;
            // A terminal type is given for the pseudo-terminal; any escape sequences it produces
            // are removed from Output below.
            start.EnvironmentVariables["TERM"] = "xterm";

            var output = new StringBuilder();
            using (var program = Process.Start(start))
            {
                // Lines arrive on a thread-pool thread while the constructor polls, so both sides
                // take the same lock on the builder.
                program.OutputDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
                program.BeginOutputReadLine();
                Func<string> text = () => { lock (output) { return output.ToString(); } };
                // The key is sent only after an input line, the General MIDI Off bytes and the
                // Program Change setup have all been logged; a key pressed earlier could close the
                // devices first. The key is sent whether or not that wait succeeded.
                KeyWaited = Wait.For(() => text().Contains("<- Timestamp") && text().Contains("F0 7E 7F 09 02 F7") && text().Contains("-> Message=Program Change"));
                program.StandardInput.Write('x');
                program.StandardInput.Flush();
                // The program gets ten seconds to exit after the key; if it is killed, ExitCode is
                // reported as -1.
                Exited = program.WaitForExit(10000);
                if (!Exited)
                {
                    program.Kill();
                }
                // Waits for the rest of the output too.
                program.WaitForExit();
                // The pattern removes CSI sequences such as ESC[?1h, the keypad mode switches ESC=
                // and ESC>, and every carriage return, so that output lines can be matched on "\n"
                // alone.
                Output = Regex.Replace(text(), @"\x1B\[[0-9;?]*[A-Za-z]|\x1B[=>]|\r", "");
                ExitCode = Exited ? program.ExitCode : -1;
            }
        }

        public int ExitCode { get; }

        public bool Exited { get; }

        public bool KeyWaited { get; }

        public string Output { get; }

        /// <summary>
        /// Matches by ordinal prefix, so "MIDI Output" selects the lines of every output device.
        /// </summary>
        public string[] Lines(string device)
        {
            return Output.Split('\n').Where(line => line.StartsWith(device, StringComparison.Ordinal)).ToArray();
        }

        public void Dispose()
        {
            File.Delete(inputFile);
        }
    }

    public class ProgramTests : IClassFixture<ProgramRun>
    {
        private readonly ProgramRun run;

        public ProgramTests(ProgramRun run)
        {
            this.run = run;
        }

        [Fact]
        public void ProgramLoadsTheDevices()
        {
            Assert.Contains("Loading MIDI devices...\nMIDI devices loaded\n", run.Output);
        }

        [Fact]
        public void ProgramLogsEachMessageReceivedAndNothingForAnUndefinedStatus()
        {
            // Timestamps vary between runs, so they are normalised before the exact comparison.
            var logged = run.Lines("MIDI Input 0").Select(line => Regex.Replace(line, "Timestamp=[0-9]+", "Timestamp=T"));

            // Only three lines are expected, so the undefined 0xF4 status byte must produce no log
            // entry.
            Assert.Equal(new[]
            {
                "MIDI Input 0: Stand-in Loopback 0 <- Timestamp=T, Message=Note On - Channel: 0, Note: C4, Velocity: 64",
                "MIDI Input 0: Stand-in Loopback 0 <- Timestamp=T, Message=Note Off - Channel: 0, Note: C4, Velocity: 0",
                "MIDI Input 0: Stand-in Loopback 0 <- Timestamp=T, Message=F0 7E 7F 09 02 F7"
            }, logged);
        }

        [Fact]
        public void ProgramLogsTheSetupSentToTheSecondOutputAndItsArrival()
        {
            var messages = new[]
            {
                "Message=F0 7E 7F 09 01 F7",
                "Message=Control Change - Channel: 0, Control Function: BankSelectCourse, Controller Value: 0",
                "Message=Control Change - Channel: 0, Control Function: BankSelectFine, Controller Value: 0",
                "Message=Program Change - Channel: 0, Instrument: AcousticPiano"
            };

            Assert.Equal(messages.Select(message => "MIDI Output 1: Stand-in Loopback 1 -> " + message), run.Lines("MIDI Output"));
            // Loopback 1 returns what was sent, so input 1 must show the same messages in the same
            // order; each line is compared from "Message=" onwards, leaving out its prefix and
            // timestamp.
            Assert.Equal(messages, run.Lines("MIDI Input 1").Select(line => line.Substring(line.IndexOf("Message=", StringComparison.Ordinal))));
        }

        [Fact]
        public void ProgramClosesTheDevicesOnAKeyPress()
        {
            Assert.True(run.KeyWaited, run.Output);
            Assert.True(run.Exited, run.Output);
            Assert.Equal(0, run.ExitCode);
            Assert.EndsWith("Closing devices...", run.Output.TrimEnd());
        }
    }
}

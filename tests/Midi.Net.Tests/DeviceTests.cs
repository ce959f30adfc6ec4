/*
 * Exercises the device layer end to end over two loopback ports. A shared fixture loads the
 * devices once and records whether Loaded fired. The tests drive input 0 and output 0, sending
 * messages out and collecting what comes back in. SendThroughLoopback fixes the order record,
 * send, wait, then close, and closes both devices even when an assert fails. Tests in the Devices
 * collection share one fixture and, under xUnit, do not run in parallel. That matters because they
 * all use the same static ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Midi.Net.Devices;
using Midi.Net.Messages;
using Midi.Net.Messages.ChannelVoice;
using Midi.Net.Messages.SystemCommon;
using Midi.Net.Messages.SystemRealTime;
using Xunit;

namespace Midi.Net.Tests
{
    /// <summary>
    /// Loads the devices once, asynchronously, as the program does, before any device test runs.
    /// </summary>
    public sealed class LoadedDevices
    {
        public LoadedDevices()
        {
            // Loaded may be raised on another thread. The event lets the constructor wait for it
            // with a time limit.
            var loaded = new ManualResetEventSlim();
            // The handler is subscribed before LoadAsync starts, so an early Loaded is not missed.
            MidiDeviceManager.Manager.Loaded += (sender, e) => loaded.Set();
            MidiDeviceManager.Manager.LoadAsync();
            // Read while the load may still run: the read waits for it.
            DevicesDuringLoad = MidiDeviceManager.Manager.Devices;
            // Wait returns false after 10 seconds instead of hanging. The result is checked by a
            // test rather than thrown here, so a missing event fails that test and not the
            // fixture.
            LoadedRaised = loaded.Wait(TimeSpan.FromSeconds(10));
        }

        public MidiDeviceCollection DevicesDuringLoad { get; }

        public bool LoadedRaised { get; }
    }

    /// <summary>
    /// The name must match [Collection("Devices")] on the test class. xUnit then makes one
    /// LoadedDevices for the collection and passes it to each test's constructor.
    /// </summary>
    [CollectionDefinition("Devices")]
    public sealed class DeviceCollection : ICollectionFixture<LoadedDevices>
    {
    }

    /// <summary>
    /// Runs against the stand-in's two loopback ports, where output n feeds input n.
    /// </summary>
    [Collection("Devices")]
    public class DeviceTests
    {
        private readonly LoadedDevices devices;

        public DeviceTests(LoadedDevices devices)
        {
            this.devices = devices;
        }

        private static MidiInput Input
        {
            // The device is read from the manager on each use. Input 0 and output 0 loop into each
            // other.
            get { return MidiDeviceManager.Manager.Inputs[0]; }
        }

        private static MidiOutput Output
        {
            get { return MidiDeviceManager.Manager.Outputs[0]; }
        }

        /// <summary>
        /// Records input 0, sends the messages to output 0 and returns what input 0 received.
        /// </summary>
        private static List<IMidiMessage> SendThroughLoopback(IEnumerable<IMidiMessage> messages, int expected)
        {
            var received = new List<IMidiMessage>();
            EventHandler<MidiMessageReceivedEventArgs> onReceived = (sender, e) =>
            {
                // The handler can run on the driver's callback thread while the test reads the
                // list, so every access to received takes the same lock.
                lock (received)
                {
                    received.Add(e.MidiMessage);
                }
            };
            Input.MidiMessageReceived += onReceived;
            try
            {
                // Recording starts before sending, so no looped-back message arrives while the
                // input is not yet listening.
                Assert.True(Input.Record());
                Assert.True(Output.Send(messages));
                // The count check takes the same lock as the handler, so it never reads the list
                // mid-add.
                Assert.True(Wait.For(() => { lock (received) { return received.Count >= expected; } }));
                // The short pause after the expected count lets any extra message arrive. An
                // unwanted duplicate then shows up in the caller's equality assert.
                Thread.Sleep(20);
                lock (received)
                {
                    // ToList returns a snapshot taken under the lock.
                    return received.ToList();
                }
            }
            finally
            {
                // The handler is removed before closing, so it cannot collect messages for a later
                // test.
                Input.MidiMessageReceived -= onReceived;
                Input.Close();
                Output.Close();
            }
        }

        [Fact]
        public void ManagerLoadsBothLoopbackPortsWithTheirCapabilities()
        {
            var manager = MidiDeviceManager.Manager;

            Assert.True(devices.LoadedRaised);
            // Assert.Same proves that the read made during the load got the final collection
            // object, not a separate partial one.
            Assert.Same(manager.Devices, devices.DevicesDuringLoad);
            Assert.Equal(new[] { "Stand-in Loopback 0", "Stand-in Loopback 1" }, manager.Inputs.Select(device => device.Name));
            Assert.Equal(new[] { "Stand-in Loopback 0", "Stand-in Loopback 1" }, manager.Outputs.Select(device => device.Name));
            // Devices lists the inputs first, then the outputs, each in index order.
            Assert.Equal(new IMidiDevice[] { manager.Inputs[0], manager.Inputs[1], manager.Outputs[0], manager.Outputs[1] }, manager.Devices);
            Assert.Equal("2 MIDI Outputs", manager.Outputs.ToString());

            var output = manager.Outputs[1];
            Assert.Equal(1, output.Id);
            Assert.Equal(new Version(1, 0, 0, 0), output.DriverVersion);
            Assert.Equal(MidiOutputTechnology.Port, output.Technology);
            Assert.Equal(MidiOutputSupport.Volume, output.Support);
            // The mask has one bit per channel, and 0xFFFF sets all 16.
            Assert.Equal(0xFFFF, output.ChannelMask);

            // The < operator and CompareTo must agree: input 1 sorts after input 0.
            Assert.True(manager.Inputs[0] < manager.Inputs[1]);
            Assert.True(manager.Inputs[1].CompareTo(manager.Inputs[0]) > 0);
            // Outputs[0] sits at index 2 of Devices, because the two inputs come first.
            Assert.Equal(manager.Outputs[0], manager.Devices[2]);
        }

        [Fact]
        public void ShortMessagesArriveDecodedAndAreReportedSent()
        {
            // The list mixes channel voice, system common and system real-time messages. The round
            // trip passes only if each decoded struct equals the one sent.
            var messages = new IMidiMessage[]
            {
                new NoteOn(1, MidiNote.A4, 100),
                new PitchBend(2, -100),
                new SongSelect(5),
                new MidiTimeCodeQuarterFrame(MTCQF_MessageType.SecondsHigh, 3),
                new TuneRequest(),
                TimingClock.Instance
            };
            var sent = new List<MidiMessageSentEventArgs>();
            EventHandler<MidiMessageSentEventArgs> onSent = (sender, e) => sent.Add(e);
            Output.MidiMessageSent += onSent;
            try
            {
                // The messages must arrive in the order they were sent, not just as the same set.
                Assert.Equal(messages, SendThroughLoopback(messages, messages.Length));
            }
            finally
            {
                Output.MidiMessageSent -= onSent;
            }

            // The Sent event must report each message once, in send order.
            Assert.Equal(messages, sent.Select(e => e.MidiMessage));
        }

        [Fact]
        public void SentEventArgsOfOneMessageAreEqualEitherWay()
        {
            var sent = new List<MidiMessageEventArgs>();
            EventHandler<MidiMessageSentEventArgs> onSent = (sender, e) => sent.Add(e);
            Output.MidiMessageSent += onSent;
            try
            {
                var message = new NoteOn(0, MidiNote.C4, 64);
                // Two separate sends of one equal NoteOn produce two separate event args.
                Output.Send(message);
                Output.Send(message);
            }
            finally
            {
                Output.MidiMessageSent -= onSent;
                Output.Close();
            }

            // The args are held as MidiMessageEventArgs, so both == and Equals(object) are checked
            // through that type.
            Assert.True(sent[0] == sent[1]);
            Assert.True(sent[0].Equals((object)sent[1]));
        }

        [Fact]
        public void SystemExclusiveLongerThanOneBufferArrivesWhole()
        {
            // 3000 data bytes, and i % 128 keeps each one below 0x80, so none can read as a status
            // byte.
            var message = new SystemExclusive(Enumerable.Range(0, 3000).Select(i => (byte)(i % 128)).ToArray());

            var received = SendThroughLoopback(new IMidiMessage[] { message }, 1);

            // Assert.Single requires the input to rebuild the pieces into exactly one
            // SystemExclusive, equal byte for byte.
            Assert.Equal(message.ToByteArray(), Assert.IsType<SystemExclusive>(Assert.Single(received)).ToByteArray());
        }

        [Fact]
        public void HighResolutionControllerArrivesAsItsTwoControlChanges()
        {
            // 300 = 2 * 128 + 44, so the coarse change carries 2 and the fine change 44.
            var expected = new IMidiMessage[]
            {
                new ControlChange(0, ControlFunction.VolumeCourse, 2),
                new ControlChange(0, ControlFunction.VolumeFine, 44)
            };

            Assert.Equal(expected, SendThroughLoopback(HighResolutionController.Volume(0, 300), 2));
        }

        [Fact]
        public void StopAndCloseRaiseTheirEventsOnceEveryBufferIsBack()
        {
            var events = new List<string>();
            // Including the sender's string tells input events apart from output events in the
            // log.
            EventHandler onStopped = (sender, e) => events.Add("stopped " + sender);
            EventHandler onClosed = (sender, e) => events.Add("closed " + sender);
            Input.Stopped += onStopped;
            Input.Closed += onClosed;
            Output.Stopped += onStopped;
            Output.Closed += onClosed;
            try
            {
                // Closed while recording: the close waits for the reset to return the buffers.
                Assert.True(Input.Record());
                Input.Close();
                Assert.False(Input.IsOpen);

                // In the second round, Stop comes before Close, and IsRecording must be false
                // after Stop.
                Assert.True(Input.Record());
                Assert.True(Input.Stop());
                Assert.False(Input.IsRecording);
                Input.Close();
                Assert.False(Input.IsOpen);

                // The output needs no buffers to open. Stop and Close are checked on a device that
                // sent nothing.
                Assert.True(Output.Open());
                Assert.True(Output.Stop());
                Output.Close();
                Assert.False(Output.IsOpen);
            }
            finally
            {
                Input.Stopped -= onStopped;
                Input.Closed -= onClosed;
                Output.Stopped -= onStopped;
                Output.Closed -= onClosed;
            }

            // The expected log fixes the order. The first Input.Close raises only closed. Each
            // later Close after a Stop raises stopped again, then closed, and the output rounds
            // follow that same pattern.
            Assert.Equal(new[] { "closed " + Input, "stopped " + Input, "stopped " + Input, "closed " + Input, "stopped " + Output, "stopped " + Output, "closed " + Output }, events);
        }

        [Fact]
        public void VolumeIsKeptAndErrorsAreExplained()
        {
            try
            {
                // With 0x12345678, the left channel is 0x5678 and the right 0x1234. Distinct
                // halves show that the value comes back whole and unswapped.
                Assert.True(Output.SetVolume(new MidiOutputVolume(0x12345678)));
                Assert.Equal(0x12345678u, Output.GetVolume().Volume);
            }
            finally
            {
                Output.Close();
            }

            const int StillPlaying = 65;
            const string Fallback = "Ironically, there was an error getting the error message!";
            // Input and output must give the same text for the same code.
            Assert.Equal("The stand-in port still holds buffers.", MidiInput.GetErrorText(StillPlaying));
            Assert.Equal("The stand-in port still holds buffers.", MidiOutput.GetErrorText(StillPlaying));
            // An unknown code returns this fallback text instead of throwing.
            Assert.Equal(Fallback, MidiInput.GetErrorText(12345));
            Assert.Equal(Fallback, MidiOutput.GetErrorText(12345));
        }
    }
}

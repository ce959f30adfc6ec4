/*
 * Checks that message types encode to the expected bytes and text, that the sequence builders
 * yield their control changes in order, and that note and frequency conversions agree. Each test
 * builds values directly and compares them with literal byte arrays, strings or message lists. No
 * state is shared between tests.
 */
using System.Linq;
using Midi.Net.Messages;
using Midi.Net.Messages.ChannelVoice;
using Midi.Net.Messages.SystemCommon;
using Xunit;

namespace Midi.Net.Tests
{
    public class MessageTests
    {
        [Fact]
        public void ChannelMessageEncodesItsBytesAndPackedInt()
        {
            // The masking check below holds because channel 17 keeps its low four bits (1), and
            // 0xBC and 0xC0 keep their low seven bits (0x3C, 0x40).
            IShortMessage message = new NoteOff(2, MidiNote.C4, 64);

            // The status byte 0x82 is the Note Off base 0x80 with channel 2 in its low nibble.
            Assert.Equal(new byte[] { 0x82, 60, 64 }, message.ToByteArray());
            // The packed value puts the status in the lowest byte, the note next and the velocity
            // third: 0x82 | 0x3C << 8 | 0x40 << 16 = 0x403C82.
            Assert.Equal(0x403C82, message.ToInt32());
            // Out-of-range values are masked, not rejected.
            Assert.Equal(new NoteOff(1, 0x3C, 0x40), new NoteOff(17, 0xBC, 0xC0));
        }

        [Fact]
        public void SystemExclusiveFactoriesFrameTheirBytes()
        {
            Assert.Equal(new byte[] { 0xF0, 0x7E, 0x7F, 0x09, 0x01, 0xF7 }, SystemExclusive.GeneralMidiOn.ToByteArray());

            var fullFrame = SystemExclusive.MidiTimeCodeFullFrame(new MidiTimeCode(SmpteRate.FramesPerSecond30, 1, 2, 3, 4));
            // The hours byte 0x61 carries the 30 fps rate code (3, shifted five bits to 0x60)
            // together with hour 1.
            Assert.Equal(new byte[] { 0xF0, 0x7F, 0x7F, 0x01, 0x01, 0x61, 0x02, 0x03, 0x04, 0xF7 }, fullFrame.ToByteArray());

            // Bytes with the high bit set are dropped from the body.
            Assert.Equal(new byte[] { 0xF0, 0x7E, 0x01, 0xF7 }, new SystemExclusive(0x7E, 0xF7, 0x01).ToByteArray());
        }

        [Fact]
        public void SystemExclusiveDescribesItselfSixteenBytesALine()
        {
            // Thirty body bytes plus the F0 and F7 framing make 32 bytes, which is exactly two
            // lines of sixteen.
            var message = new SystemExclusive(Enumerable.Repeat((byte)0x11, 30).ToArray());

            // Trailing carriage returns are trimmed so the check holds for either newline
            // convention.
            var lines = message.ToString().Split('\n').Select(line => line.TrimEnd('\r')).ToArray();

            Assert.Equal(new[] { "F0" + string.Concat(Enumerable.Repeat(" 11", 15)), "11" + string.Concat(Enumerable.Repeat(" 11", 14)) + " F7" }, lines);
        }

        [Fact]
        public void RpnEnumeratesItsSixControlChangesInOrder()
        {
            var expected = new IMidiMessage[]
            {
                new ControlChange(3, ControlFunction.RPN_MSB, 0),
                new ControlChange(3, ControlFunction.RPN_LSB, 0),
                new ControlChange(3, ControlFunction.DataEntryCourse, 2),
                new ControlChange(3, ControlFunction.DataEntryFine, 44),
                new ControlChange(3, ControlFunction.RPN_MSB, 127),
                new ControlChange(3, ControlFunction.RPN_LSB, 127)
            };

            // A value of 300 is split into 7-bit halves: 300 >> 7 = 2 goes to coarse data entry
            // and 300 & 0x7F = 44 to fine. RPN 0/0 is selected first, and 127/127, the null
            // parameter, is selected last.
            Assert.Equal(expected, RPN.PitchBendSensitivity(3, 300).ToArray());
        }

        [Fact]
        public void MidiModeFourSendsItsChannelCount()
        {
            var expected = new IMidiMessage[]
            {
                new ControlChange(0, ControlFunction.OmniModeOff, 0),
                new ControlChange(0, ControlFunction.MonoModeOn, 4)
            };

            // Mode 4 turns omni off, then sends Mono On with the channel count as its value.
            Assert.Equal(expected, MidiMode.Mode4(0, 4).ToArray());
        }

        [Fact]
        public void ProgramChangeNamesItsInstrument()
        {
            Assert.Equal("Program Change - Channel: 0, Instrument: AcousticPiano", new ProgramChange(0, GeneralMidiLevel1Instrument.AcousticPiano).ToString());
        }

        [Fact]
        public void NotesConvertToAndFromFrequencies()
        {
            Assert.Equal(MidiNote.A5, MidiMessageHelpers.GetMidiNote(880));
            // The final argument compares to nine decimal places, since the frequency is computed
            // as a double.
            Assert.Equal(880, MidiMessageHelpers.GetNoteFrequency(MidiNote.A5), 9);
            // Frequencies outside the note range are held to its ends.
            Assert.Equal(MidiNote.CSub1, MidiMessageHelpers.GetMidiNote(0));
            // 20000 Hz is above the top note, so it clamps to G9, the highest note.
            Assert.Equal(MidiNote.G9, MidiMessageHelpers.GetMidiNote(20000));
        }
    }
}

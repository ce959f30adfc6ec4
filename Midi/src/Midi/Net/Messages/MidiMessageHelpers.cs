/*
 * Converts between frequencies and MIDI note numbers using twelve-tone equal temperament, anchored
 * at note 69 = 440 Hz. It also decodes packed short-message ints into message objects.
 * ToShortMessage reads the status from the low byte and chooses a message type by status range.
 * IgnoredStatus lists the system status values for which ToShortMessage returns null.
 */
using Midi.Net.Messages.ChannelVoice;
using Midi.Net.Messages.SystemCommon;
using Midi.Net.Messages.SystemRealTime;
using System;
using System.Collections.Generic;

namespace Midi.Net.Messages
{
    public static class MidiMessageHelpers
    {
        // a4
        private const int NoteNumberConcertA = 69;

        private const int OctaveNotes = 12;

        private const int FrequencyConcertA = 440;

        public static MidiNote GetMidiNote(double frequency)
        {
            // Raising the input to 1 keeps Math.Log defined, since zero gives negative infinity
            // and a negative value gives NaN.
            if (frequency < 1)
            {
                frequency = 1;
            }

            // 880 Hz gives 69 + 12 * log2(2) = 81, while 450 Hz gives 69 + 0.39, which rounds to
            // 69. Exact midpoints round away from zero.
            MidiNote note = (MidiNote) (int) Math.Round(NoteNumberConcertA +
                (OctaveNotes * Math.Log(frequency / FrequencyConcertA, 2)),
                0,
                MidpointRounding.AwayFromZero);

            // Any result outside CSub1 to G9 is pulled to the nearer bound.
            if (note < MidiNote.CSub1)
            {
                note = MidiNote.CSub1;
            }
            else if (note > MidiNote.G9)
            {
                note = MidiNote.G9;

            }

            return note;
        }

        public static double GetNoteFrequency(MidiNote note)
        {
            // There is no clamping here: note 81 gives 2^1 * 440 = 880 Hz, and note 60 gives
            // 2^-0.75 * 440 ≈ 261.63 Hz.
            int offset = ((int) note) - NoteNumberConcertA;

            double octaves = offset / (double) OctaveNotes;

            return Math.Pow(2, octaves) * FrequencyConcertA;
        }

        internal static IShortMessage ToShortMessage(int data)
        {
            IShortMessage message = null;

            int statusValue = data & 0xFF;

            // For statuses 0x80-0xEF the high nibble picks the type, and every nibble in that
            // range has a case, so this branch never leaves message null.
            if (statusValue >= 0x80 && statusValue <= 0xEF)
            {
                int high = statusValue & 0xF0;

                switch (high)
                {
                    case 0x80:
                        message = new NoteOff(data);
                        break;
                    case 0x90:
                        message = new NoteOn(data);
                        break;
                    case 0xA0:
                        message = new PolyphonicKeyPressure(data);
                        break;
                    case 0xB0:
                        message = new ControlChange(data);
                        break;
                    case 0xC0:
                        message = new ProgramChange(data);
                        break;
                    case 0xD0:
                        message = new ChannelPressure(data);
                        break;
                    case 0xE0:
                        message = new PitchBend(data);
                        break;
                }
            }
            else if (statusValue > 0xF0 && statusValue < 0xF7)
            {
                // Only 0xF1, 0xF2, 0xF3 and 0xF6 produce a message; 0xF4 and 0xF5 leave it null.
                switch (statusValue)
                {
                    case 0xF1:
                        message = new MidiTimeCodeQuarterFrame(data);
                        break;
                    case 0xF2:
                        message = SongPositionPointer.FromInt32(data);
                        break;
                    case 0xF3:
                        message = SongSelect.FromInt32(data);
                        break;
                    case 0xF6:
                        message = new TuneRequest();
                        break;
                }
            }
            else if (statusValue >= 0xF8 && statusValue <= 0xFF)
            {
                // These messages carry no data, so the shared Instance values are returned; 0xF9
                // and 0xFD fall through to null.
                switch (statusValue)
                {
                    case 0xF8:
                        message = TimingClock.Instance;
                        break;
                    case 0xFA:
                        message = StartSequence.Instance;
                        break;
                    case 0xFB:
                        message = ContinueSequence.Instance;
                        break;
                    case 0xFC:
                        message = StopSequence.Instance;
                        break;
                    case 0xFE:
                        message = ActiveSensing.Instance;
                        break;
                    case 0xFF:
                        message = Reset.Instance;
                        break;
                }
            }

            // Null also comes back for data bytes 0x00-0x7F and for the framing bytes 0xF0 and
            // 0xF7.
            return message;
        }

        /// <summary>
        /// Exactly the 0xF0-0xFF statuses for which ToShortMessage returns null.
        /// </summary>
        internal static readonly List<byte> IgnoredStatus = new List<byte>(
            new byte[] { 0xF0, 0xF4, 0xF5, 0xF7, 0xF9, 0xFD });
    }
}

/*
 * Immutable MIDI Song Position Pointer: a 14-bit beat count stored as two 7-bit bytes that follow
 * the status byte. It converts to and from the packed form and to a byte array, and equality
 * compares both bytes.
 */
using System;
using System.Globalization;
using Midi.Net.Messages.ChannelVoice;

namespace Midi.Net.Messages.SystemCommon
{
    public struct SongPositionPointer : IEquatable<SongPositionPointer>, IMidiMessage, IShortMessage, ISystemCommon
    {
        internal const byte StatusValue = 0xF2;

        private byte lsb;
        private byte msb;

        /// <summary>
        /// Keeps only the low 14 bits. For example, 1000 splits into lsb 104 and msb 7, and -1
        /// becomes 16383.
        /// </summary>
        public SongPositionPointer(short midiBeats)
        {
            midiBeats &= 0x3FFF;

            lsb = (byte)((midiBeats) & 0x7F);
            msb = (byte)((midiBeats >> 7) & 0x7F);
        }

        public static bool operator ==(SongPositionPointer first, SongPositionPointer other)
        {
            return first.lsb == other.lsb && first.msb == other.msb;
        }

        public static bool operator !=(SongPositionPointer first, SongPositionPointer other)
        {
            return !(first == other);
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.SongPositionPointer; }
        }

        public short MidiBeats
        {
            get
            {
                // Rebuilds the count as msb × 128 + lsb, so the largest value is 16383 and always
                // fits in a short.
                return (short)(lsb | (msb << 7));
            }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get { return MidiMessageGroupType.SystemCommon; }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get { return MidiMessageType.ShortMessage; }
        }

        public override bool Equals(object obj)
        {
            return obj is SongPositionPointer && Equals((SongPositionPointer)obj);
        }

        public bool Equals(SongPositionPointer other)
        {
            return lsb == other.lsb && msb == other.msb;
        }

        /// <summary>
        /// Takes the two data bytes from bits 8–14 and 16–22 and ignores the status byte.
        /// </summary>
        internal static SongPositionPointer FromInt32(int data)
        {
            return new SongPositionPointer
            {
                lsb = (byte)((data >> 8) & 0x7F),
                msb = (byte)((data >> 16) & 0x7F)
            };
        }

        public override int GetHashCode()
        {
            return ((IShortMessage)this).ToInt32();
        }

        byte[] IMidiMessage.ToByteArray()
        {
            return new[] { StatusValue, lsb, msb };
        }

        int IShortMessage.ToInt32()
        {
            // For example, 1000 beats pack to 0x0768F2.
            return StatusValue | (lsb << 8) | (msb << 16);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Song Position Pointer - MIDI Beats: {0}", MidiBeats);
        }
    }
}

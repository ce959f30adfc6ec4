/*
 * Holds a Song Select as one masked 7-bit song number. It converts to the two-byte array F3 ss and
 * to the packed int 0xF3 | ss << 8, and FromInt32 rebuilds it from that int. Equality and the hash
 * both rest on the song byte alone, and the hash is the packed value.
 */
using System;
using System.Globalization;

namespace Midi.Net.Messages.SystemCommon
{
    /// <summary>
    /// A two-byte song select message. The song number is kept as one 7-bit data byte.
    /// </summary>
    public struct SongSelect : IEquatable<SongSelect>, IMidiMessage, IShortMessage, ISystemCommon
    {
        /// <summary>
        /// The status byte is fixed. Unlike a channel message, nothing is ORed into it.
        /// </summary>
        internal const byte StatusValue = 0xF3;

        private byte song;

        public SongSelect(byte song)
        {
            // Only 7 bits fit, so 128 becomes 0.
            this.song = (byte)(song & 0x7F);
        }

        public static bool operator ==(SongSelect first, SongSelect other)
        {
            return first.song == other.song;
        }

        public static bool operator !=(SongSelect first, SongSelect other)
        {
            return !(first == other);
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.SongSelect; }
        }

        public byte Song
        {
            get { return song; }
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
            return obj is SongSelect && Equals((SongSelect)obj);
        }

        public bool Equals(SongSelect other)
        {
            return song == other.song;
        }

        /// <summary>
        /// The byte cast keeps bits 8 to 15, and the constructor then masks them to 7 bits. For
        /// 0x05F3, &gt;&gt; 8 gives 0x05, song 5. Bits above 15 are lost in the cast.
        /// </summary>
        internal static SongSelect FromInt32(int data)
        {
            // The packed form places the status in byte 0 and the song in byte 1.
            return new SongSelect((byte)(data >> 8));
        }

        public override int GetHashCode()
        {
            // The packed value is unique for each song, so equal messages hash alike and unequal
            // ones never collide.
            return ((IShortMessage)this).ToInt32();
        }

        byte[] IMidiMessage.ToByteArray()
        {
            return new[] { StatusValue, song };
        }

        int IShortMessage.ToInt32()
        {
            // Song 5 packs as 0x05F3, the status in the low byte.
            return StatusValue | (song << 8);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Song Select - Song: {0}", song);
        }
    }
}

using System;
using System.Globalization;

namespace Midi.Net.Messages.SystemCommon
{
    /// <summary>
    /// A two-byte MIDI time code quarter frame. The data byte holds the piece in bits 4 to 6 and
    /// its 4-bit value below.
    /// </summary>
    public struct MidiTimeCodeQuarterFrame : IEquatable<MidiTimeCodeQuarterFrame>, IMidiMessage, IShortMessage, ISystemCommon
    {
        internal const byte StatusValue = 0xF1;

        private byte data;

        public MidiTimeCodeQuarterFrame(MTCQF_MessageType messageType, byte value)
        {
            // The piece keeps 3 bits and the value 4, so a value of 16 becomes 0.
            data = (byte)((((int)messageType & 0x07) << 4) | (value & 0x0F));
        }

        /// <summary>
        /// Unpacks the packed form: the status in byte 0 and the data byte in byte 1.
        /// </summary>
        internal MidiTimeCodeQuarterFrame(int data)
        {
            this.data = (byte)((data >> 8) & 0x7F);
        }

        public static bool operator ==(MidiTimeCodeQuarterFrame first, MidiTimeCodeQuarterFrame other)
        {
            return first.data == other.data;
        }

        public static bool operator !=(MidiTimeCodeQuarterFrame first, MidiTimeCodeQuarterFrame other)
        {
            return !(first == other);
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.MidiTimeCodeQuarterFrame; }
        }

        public MTCQF_MessageType MessageType
        {
            get { return (MTCQF_MessageType)(data >> 4); }
        }

        public byte Value
        {
            get { return (byte)(data & 0x0F); }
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
            return obj is MidiTimeCodeQuarterFrame && Equals((MidiTimeCodeQuarterFrame)obj);
        }

        public bool Equals(MidiTimeCodeQuarterFrame other)
        {
            return data == other.data;
        }

        public override int GetHashCode()
        {
            return ((IShortMessage)this).ToInt32();
        }

        byte[] IMidiMessage.ToByteArray()
        {
            return new[] { StatusValue, data };
        }

        int IShortMessage.ToInt32()
        {
            return StatusValue | (data << 8);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "MIDI Time Code Quarter Frame - Type: {0}, Value: {1}", MessageType, Value);
        }
    }
}

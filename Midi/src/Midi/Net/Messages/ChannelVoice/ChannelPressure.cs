/*
 * Represents a channel pressure message as a channel and a 7-bit pressure. It can be packed either
 * as two bytes or as an int, with the status byte in bits 0-7 and the pressure in bits 8-15. The
 * internal int constructor reverses that packing, which lets MidiMessageHelpers.ToShortMessage
 * rebuild a message from its packed form.
 */
using Midi.Net.Interop;
using System;
using System.Globalization;

namespace Midi.Net.Messages.ChannelVoice
{
    public struct ChannelPressure
        : IChannelVoice, IEquatable<ChannelPressure>
    {
        internal const byte BaseValue = 0xD0;

        private byte channel;

        private byte pressure;

        public ChannelPressure(byte channel, byte pressure)
        {
            // Out-of-range input is masked rather than rejected: channel 0x13 becomes 3 and
            // pressure 0x90 becomes 0x10.
            channel &= 0x0F;

            pressure &= 0x7F;

            this.channel = channel;

            this.pressure = pressure;
        }

        /// <summary>
        /// The status nibble in bits 4-7 of data is ignored; only the channel nibble and bits 8-14
        /// are read.
        /// </summary>
        internal ChannelPressure(int data)
            : this((byte) (data & 0xF), (byte) (data >> 8 & 0x7F))
        {
        }

        public static bool operator ==(
            ChannelPressure first,
            ChannelPressure other)
        {
            return first.channel == other.channel
                && first.pressure == other.pressure;
        }

        public static bool operator !=(
            ChannelPressure first,
            ChannelPressure other)
        {
            return (first == other) == false;
        }

        public byte Channel
        {
            get
            {
                return channel;
            }
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get
            {
                return MidiShortMessageType.ChannelPressure;
            }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get
            {
                return MidiMessageGroupType.ChannelVoice;
            }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get
            {
                return MidiMessageType.ShortMessage;
            }
        }

        public byte Pressure
        {
            get
            {
                return pressure;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is ChannelPressure && Equals((ChannelPressure) obj);
        }

        public bool Equals(ChannelPressure other)
        {
            return channel == other.channel && pressure == other.pressure;
        }

        public override int GetHashCode()
        {
            // Hashing the packed int keeps equal messages at equal hashes, because Equals compares
            // the same two fields.
            return ((IShortMessage) this).ToInt32();
        }

        public ChannelPressure GetZero()
        {
            // Keeps the channel and sets the pressure to zero.
            return new ChannelPressure(channel, (byte) 0x00);
        }

        byte[] IMidiMessage.ToByteArray()
        {
            byte[] data = new byte[2];

            data[0] = (byte) (BaseValue | channel);

            data[1] = pressure;

            return data;
        }

        int IShortMessage.ToInt32()
        {
            // Channel 3 with pressure 100 packs to 0xD3 | 0x6400 = 0x64D3.
            return BaseValue | channel | pressure << 8;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Channel Pressure - {0}, Pressure: {1}",
                Channel, Pressure);
        }
    }
}

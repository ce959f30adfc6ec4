/*
 * A MIDI pitch bend message, storing the signed bend as the two 7-bit data bytes of the wire
 * format. The public constructor clamps the bend to the range -8192 to 8191 and shifts it by 8192
 * into 0 to 16383. It then splits the result into its low and high seven bits, and BendValue
 * reverses these steps. Equality, hashing and the byte and int forms follow the same pattern as
 * ControlChange.
 */
using System;
using System.Globalization;

namespace Midi.Net.Messages.ChannelVoice
{
    public struct PitchBend : IChannelVoice, IEquatable<PitchBend>
    {
        /// <summary>
        /// The range reaches one further on the negative side because 14 bits centred on 8192 cover
        /// 0 to 16383.
        /// </summary>
        public const short MaxBend = 8191;

        public const short MinBend = -8192;

        public const short NoBend = 0;

        internal const byte BaseValue = (byte) MidiShortMessageType.PitchBend;

        private const short BendOffset = 8192;

        private byte channel;
        private byte lsb;
        private byte msb;

        public PitchBend(byte channel, short bendValue)
        {
            // The channel wraps by mask while the bend is clamped: 20 becomes channel 4, but a
            // bend of 9000 becomes 8191.
            channel &= MidiMessageConstants.MaxChannel;

            if (bendValue < MinBend)
            {
                bendValue = MinBend;
            }
            
            if (bendValue > MaxBend)
            {
                bendValue = MaxBend;
            }

            // Examples after the shift: -8192 gives 0, so lsb 0 and msb 0. 0 gives 8192, so lsb 0
            // and msb 64. 8191 gives 16383, so lsb 127 and msb 127.
            bendValue += BendOffset;

            this.channel = channel;
            this.lsb = (byte) (bendValue & MidiMessageConstants.MaxData);
            this.msb = (byte)((bendValue >> 7) & MidiMessageConstants.MaxData);
        }

        /// <summary>
        /// Takes the bytes as packed, with no clamping, because any pair of 7-bit bytes is a valid
        /// bend.
        /// </summary>
        internal PitchBend(int data)
        {
            this.channel = ((byte) (data & 0x0F));
            this.lsb = ((byte) ((data >> 8) & 0x7F));
            this.msb = ((byte) ((data >> 16) & 0x7F));
        }

        public static bool operator ==(PitchBend first, PitchBend other)
        {
            return first.channel == other.channel
                   && first.lsb == other.lsb
                   && first.msb == other.msb;
        }

        public static bool operator !=(PitchBend first, PitchBend other)
        {
            return !(first == other);
        }

        public short BendValue
        {
            // Rebuilds the 14-bit value and removes the offset, so lsb 0 with msb 64 reads back as
            // 0.
            get { return (short)((this.lsb | (this.msb << 7)) - BendOffset); }
        }

        public byte Channel
        {
            get { return this.channel; }
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.PitchBend; }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get { return MidiMessageGroupType.ChannelVoice; }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get { return MidiMessageType.ShortMessage; }
        }

        public override bool Equals(object obj)
        {
            return obj is PitchBend && this.Equals((PitchBend) obj);
        }

        public bool Equals(PitchBend other)
        {
            return this.channel == other.channel
                   && this.lsb == other.lsb
                   && this.msb == other.msb;
        }

        public override int GetHashCode()
        {
            return ((IShortMessage) this).ToInt32();
        }

        public PitchBend GetZero()
        {
            return new PitchBend(this.channel, NoBend);
        }

        byte[] IMidiMessage.ToByteArray()
        {
            byte[] parts = new byte[3];
            parts[0] = (byte) (BaseValue | this.channel);
            parts[1] = this.lsb;
            parts[2] = this.msb;
            return parts;
        }

        int IShortMessage.ToInt32()
        {
            return ((BaseValue | this.channel)
                    | (this.lsb << 8)
                    | (this.msb << 16));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Pitch Bend - Channel: {0}, Bend Value: {1}",
                this.Channel,
                this.BendValue);
        }
    }
}

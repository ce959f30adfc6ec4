/*
 * Describes one of four MIDI modes for a channel and turns it into a pair of control change
 * messages. First selects omni off for modes 3 and 4 and omni on otherwise; Second selects mono
 * for modes 2 and 4 and poly otherwise. Enumeration is handed to MidiMessageEnumerator, which
 * receives a copy of this struct. The channel count matters only to mode 4, where it becomes the
 * mono-mode value; every other mode sends zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Midi.Net.Messages.ChannelVoice
{
    public struct MidiMode
        : IEnumerable<IMidiMessage>, IEquatable<MidiMode>
    {
        private const string ModeName1 = "Mode 1 - Omni On / Poly";
        private const string ModeName2 = "Mode 2 - Omni On / Mono";
        private const string ModeName3 = "Mode 3 - Omni Off / Poly";
        private const string ModeName4 = "Mode 4 - Omni Off / Mono";

        private byte channel;

        private byte channels;

        private MidiModeType mode;

        /// <summary>
        /// Suits modes 1 to 3, whose messages never use the count.
        /// </summary>
        public MidiMode(byte channel, MidiModeType mode)
            : this(channel, 0x00, mode)
        {
        }

        public MidiMode(byte channel, byte channels, MidiModeType mode)
        {
            // The channel is masked to 4 bits, so 18 becomes 2.
            this.channel = (byte) (channel & 0x0F);
            // The count keeps 4 bits, as in ControlChange.MonoModeOn; 0 means all channels, which
            // ToString shows as "Max".
            this.channels = (byte) (channels & 0x0F);

            // An undefined value such as (MidiModeType)99 becomes Mode1 instead of throwing.
            // Separately, the default branches in First, Second and ToString give mode 1 behavior
            // to any mode they do not list.
            if (Enum.IsDefined(typeof(MidiModeType), mode) == false)
            {
                mode = MidiModeType.Mode1;
            }

            this.mode = mode;
        }

        public static bool operator ==(MidiMode first, MidiMode other)
        {
            // Compares the same three fields that Equals and GetHashCode use.
            return first.channel == other.channel &&
                first.channels == other.channels &&
                first.mode == other.mode;
        }

        public static bool operator !=(MidiMode first, MidiMode other)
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

        public byte Channels
        {
            get
            {
                return channels;
            }
        }

        public MidiModeType Mode
        {
            get
            {
                return mode;
            }
        }

        internal ControlChange First
        {
            get
            {
                // Mode 1 reaches the default branch, which gives omni on.
                switch (mode)
                {
                    case MidiModeType.Mode3:
                    case MidiModeType.Mode4:
                        return new ControlChange(
                            channel,
                            ControlFunction.OmniModeOff,
                            0x00);
                    case MidiModeType.Mode2:
                    default:
                        return new ControlChange(
                            channel,
                            ControlFunction.OmniModeOn,
                            0x00);
                }
            }
        }

        internal ControlChange Second
        {
            get
            {
                // Mode 1 reaches the default branch, which gives poly on. Only mode 4 passes the
                // stored count: Mode4(0, 4) gives OmniModeOff as First and MonoModeOn with value 4
                // as Second.
                switch (mode)
                {
                    case MidiModeType.Mode2:
                        return new ControlChange(
                            channel,
                            ControlFunction.MonoModeOn,
                            0x00);
                    case MidiModeType.Mode4:
                        return new ControlChange(
                            channel,
                            ControlFunction.MonoModeOn,
                            channels);
                    case MidiModeType.Mode3:
                    default:
                        return new ControlChange(
                            channel,
                            ControlFunction.PolyModeOn,
                            0x00);
                }
            }
        }

        public override bool Equals(object obj)
        {
            return obj is MidiMode && Equals((MidiMode) obj);
        }

        public bool Equals(MidiMode other)
        {
            return channel == other.channel &&
                channels == other.channels &&
                mode == other.mode;
        }

        public IEnumerator<IMidiMessage> GetEnumerator()
        {
            return new MidiMessageEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MidiMessageEnumerator(this);
        }

        public override int GetHashCode()
        {
            // Each field occupies its own byte, so channel 2, count 4 and a mode whose numeric
            // value is 3 hash to 0x030402.
            return channel | channels << 8 | (int) mode << 16;
        }

        public override string ToString()
        {
            // Only mode 4 reports the channel count, and none of the texts includes the channel.
            switch (mode)
            {
                case MidiModeType.Mode2:
                    return ModeName2;
                case MidiModeType.Mode3:
                    return ModeName3;
                case MidiModeType.Mode4:
                    return string.Format(CultureInfo.InvariantCulture,
                        "{0}, {1} channels",
                        ModeName4,
                        channels == 0 ? "Max" : channels.ToString(CultureInfo.InvariantCulture));
                default:
                    return ModeName1;
            }
        }

        public static MidiMode Mode1(byte channel)
        {
            return new MidiMode(channel, 0x00, MidiModeType.Mode1);
        }

        public static MidiMode Mode2(byte channel)
        {
            return new MidiMode(channel, 0x00, MidiModeType.Mode2);
        }

        public static MidiMode Mode3(byte channel)
        {
            return new MidiMode(channel, 0x00, MidiModeType.Mode3);
        }

        public static MidiMode Mode4(byte channel)
        {
            // Same as Mode4(channel, 0).
            return new MidiMode(channel, 0x00, MidiModeType.Mode4);
        }

        public static MidiMode Mode4(byte channel, byte channels)
        {
            return new MidiMode(channel, channels, MidiModeType.Mode4);
        }
    }
}

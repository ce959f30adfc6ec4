/*
 * A MIDI control change message as a small value: a channel, a controller number and a controller
 * value. Nothing changes it after construction. Inputs are masked to their bit widths rather than
 * rejected, so any instance can always be encoded. The internal int constructor unpacks the same
 * layout that ToInt32 packs. Equality compares all three bytes, and the hash is the packed int.
 * Static helpers build the common switch and channel mode messages.
 */
using System;
using System.Globalization;

namespace Midi.Net.Messages.ChannelVoice
{
    public struct ControlChange : IChannelVoice, IEquatable<ControlChange>
    {
        /// <summary>
        /// 0xB0 is the control change status with the channel nibble clear, so ORing in a channel
        /// from 0 to 15 gives the status byte; channel 3, for example, gives 0xB3.
        /// </summary>
        internal const byte BaseValue = (byte) MidiShortMessageType.ControlChange;

        private byte channel;
        private byte controllerNumber;
        private byte controllerValue;

        /// <summary>
        /// The enum's number is passed straight through, so values above 127 are then masked like
        /// any other byte.
        /// </summary>
        public ControlChange(byte channel, ControlFunction controlFunction, byte controllerValue)
            : this(channel, ((byte) controlFunction), controllerValue)
        {
        }

        public ControlChange(byte channel, byte controllerNumber, byte controllerValue)
        {
            // Masking wraps rather than clamps: channel 17 becomes 1, and controller 130 becomes
            // 2.
            channel &= MidiMessageConstants.MaxChannel;
            controllerNumber &= MidiMessageConstants.MaxData;
            controllerValue &= MidiMessageConstants.MaxData;

            this.channel = channel;
            this.controllerNumber = controllerNumber;
            this.controllerValue = controllerValue;
        }

        /// <summary>
        /// Reverses ToInt32: only the channel nibble of the low byte is kept, data1 comes from bits
        /// 8 to 14 and data2 from bits 16 to 22. For 0x7F07B3 this gives channel 3, controller 7
        /// and value 127. The status nibble itself is not checked.
        /// </summary>
        internal ControlChange(int data)
            : this(
                ((byte) (data & 0x0F)),
                ((byte) ((data >> 8) & 0x7F)),
                ((byte) ((data >> 16) & 0x7F)))
        {
        }

        public static bool operator ==(ControlChange first, ControlChange other)
        {
            return first.channel == other.channel
                   && first.controllerNumber == other.controllerNumber
                   && first.controllerValue == other.controllerValue;
        }

        public static bool operator !=(ControlChange first, ControlChange other)
        {
            return !(first == other);
        }

        public byte Channel
        {
            get { return this.channel; }
        }

        /// <summary>
        /// This is only a cast, so the number may match no named member; that is why ToString
        /// checks Enum.IsDefined.
        /// </summary>
        public ControlFunction ControlFunction
        {
            get
            {
                return (ControlFunction) this.controllerNumber;
            }
        }

        public byte ControllerNumber
        {
            get { return this.controllerNumber; }
        }

        public byte ControllerValue
        {
            get { return this.controllerValue; }
        }

        /// <summary>
        /// These interface members are explicit, so they can be reached only through IShortMessage
        /// or IMidiMessage.
        /// </summary>
        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.ControlChange; }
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
            return obj is ControlChange && this.Equals((ControlChange) obj);
        }

        public bool Equals(ControlChange other)
        {
            return this.channel == other.channel
                   && this.controllerNumber == other.controllerNumber
                   && this.controllerValue == other.controllerValue;
        }

        public override int GetHashCode()
        {
            // The packed int is different for each combination of channel, controller and value,
            // so equal messages hash alike and unequal ones never collide.
            return ((IShortMessage) this).ToInt32();
        }

        /// <summary>
        /// Keeps the channel and controller, with the value set to 0.
        /// </summary>
        public ControlChange GetZero()
        {
            return new ControlChange(this.channel, this.controllerNumber, MidiMessageConstants.MinData);
        }

        /// <summary>
        /// Gives the three wire bytes in order: status, controller, value. Channel 3, controller 7
        /// and value 100 give 0xB3, 0x07, 0x64.
        /// </summary>
        byte[] IMidiMessage.ToByteArray()
        {
            byte[] parts = new byte[3];
            parts[0] = (byte) (BaseValue | this.channel);
            parts[1] = this.controllerNumber;
            parts[2] = this.controllerValue;
            return parts;
        }

        /// <summary>
        /// Packs the same bytes with the status lowest, so that example becomes 0x006407B3. After
        /// masking every field is below 0x100, so the shifted bytes never overlap.
        /// </summary>
        int IShortMessage.ToInt32()
        {
            return ((BaseValue | this.channel)
                    | (this.controllerNumber << 8)
                    | (this.controllerValue << 16));
        }

        /// <summary>
        /// Controllers that have a name print it; any other controller prints its raw number.
        /// </summary>
        public override string ToString()
        {
            if (Enum.IsDefined(typeof (ControlFunction), this.ControlFunction))
            {
                return string.Format(CultureInfo.InvariantCulture, "Control Change - Channel: {0}, Control Function: {1}, Controller Value: {2}",
                    this.Channel,
                    this.ControlFunction,
                    this.ControllerValue);
            }

            return string.Format(CultureInfo.InvariantCulture, "Control Change - Channel: {0}, Controller Number: {1}, Controller Value: {2}",
                this.Channel,
                this.ControllerNumber,
                this.ControllerValue);
        }

        /// <summary>
        /// The switch helpers below send 0 for off and 127 for on.
        /// </summary>
        public static ControlChange SustainOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Sustain, MidiMessageConstants.MinData);
        }

        public static ControlChange SustainOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Sustain, MidiMessageConstants.MaxData);
        }

        public static ControlChange PortamentoOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Portamento, MidiMessageConstants.MinData);
        }

        public static ControlChange PortamentoOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Portamento, MidiMessageConstants.MaxData);
        }

        public static ControlChange SostenutoOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Sostenuto, MidiMessageConstants.MinData);
        }

        public static ControlChange SostenutoOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Sostenuto, MidiMessageConstants.MaxData);
        }

        public static ControlChange SoftOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Soft, MidiMessageConstants.MinData);
        }

        public static ControlChange SoftOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Soft, MidiMessageConstants.MaxData);
        }

        public static ControlChange LegatoOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Legato, MidiMessageConstants.MinData);
        }

        public static ControlChange LegatoOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Legato, MidiMessageConstants.MaxData);
        }

        public static ControlChange Hold2Off(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Hold2, MidiMessageConstants.MinData);
        }

        public static ControlChange Hold2On(byte channel)
        {
            return new ControlChange(channel, ControlFunction.Hold2, MidiMessageConstants.MaxData);
        }

        /// <summary>
        /// Data increment and data decrement are built with the value 0.
        /// </summary>
        public static ControlChange DataIncrement(byte channel)
        {
            return new ControlChange(channel, ControlFunction.DataIncrement, MidiMessageConstants.MinData);
        }

        public static ControlChange DataDecrement(byte channel)
        {
            return new ControlChange(channel, ControlFunction.DataDecrement, MidiMessageConstants.MinData);
        }

        /// <summary>
        /// The channel mode helpers use controllers 120 to 127. All of them send 0 except
        /// LocalControlOn, which sends 127, and MonoModeOn.
        /// </summary>
        public static ControlChange AllSoundOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.AllSoundOff, MidiMessageConstants.MinData);
        }

        public static ControlChange ResetAllControllers(byte channel)
        {
            return new ControlChange(channel, ControlFunction.ResetAllControllers, MidiMessageConstants.MinData);
        }

        public static ControlChange LocalControlOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.LocalControl, MidiMessageConstants.MinData);
        }

        public static ControlChange LocalControlOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.LocalControl, MidiMessageConstants.MaxData);
        }

        public static ControlChange AllNotesOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.AllNotesOff, MidiMessageConstants.MinData);
        }

        public static ControlChange OmniModeOff(byte channel)
        {
            return new ControlChange(channel, ControlFunction.OmniModeOff, MidiMessageConstants.MinData);
        }

        public static ControlChange OmniModeOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.OmniModeOn, MidiMessageConstants.MinData);
        }

        /// <summary>
        /// channels is masked to 0-15 before the constructor's own 0-127 mask is applied, so 16
        /// becomes 0 and 17 becomes 1.
        /// </summary>
        public static ControlChange MonoModeOn(byte channel, byte channels)
        {
            return new ControlChange(channel, ControlFunction.MonoModeOn, (byte) (channels & MidiMessageConstants.MaxChannel));
        }

        public static ControlChange PolyModeOn(byte channel)
        {
            return new ControlChange(channel, ControlFunction.PolyModeOn, MidiMessageConstants.MinData);
        }
    }
}

/*
 * Represents a registered parameter number write as six control change messages. RPN_MSB and
 * RPN_LSB select the parameter, DataEntryCourse and DataEntryFine carry its 14-bit value, and a
 * final RPN_MSB and RPN_LSB pair set to 127 deselects it. The short constructor masks the channel
 * and splits the number and the value into 7-bit halves. First to Sixth rebuild the messages from
 * those bytes, and enumeration hands the struct to MidiMessageEnumerator. Equality and hashing use
 * only the five stored bytes, and the static factories supply RegisteredParameterNumber values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// Provides a Registered Parameter Number message, spanning multiple standard messages.
    /// </summary>
    public struct RPN :
        IEnumerable<IMidiMessage>, IEnumerable, IEquatable<RPN>
    {
        /// <summary>
        /// 127 in both selector bytes is the MIDI null parameter number, so later data entry
        /// messages on the channel do not change the parameter just set.
        /// </summary>
        private const byte Null = 127;
        /// <summary>
        /// Holds 0 to 15 after masking; the four number and value bytes below each hold 0 to 127.
        /// </summary>
        private byte channel;
        private byte numberCourse;
        private byte numberFine;
        private byte valueCourse;
        private byte valueFine;

        /// <summary>
        /// Create a new RPN instance.
        /// </summary>
        /// <param name="channel">The channel of the message.</param>
        /// <param name="registeredParameterNumber">The registered parameter number to use.</param>
        /// <param name="value">A 14-bit value for the RPN.</param>
        public RPN(byte channel, RegisteredParameterNumber registeredParameterNumber, short value)
            : this(channel, (short)registeredParameterNumber, value)
        {
        }

        /// <summary>
        /// Create a new RPN instance.
        /// </summary>
        /// <param name="channel">The channel of the message.</param>
        /// <param name="number">A 14-bit registered parameter number value.</param>
        /// <param name="value">A 14-bit value for the RPN.</param>
        public RPN(byte channel, short number, short value)
        {
            this.channel = (byte)(channel & 0x0F);
            // Example: number 130 survives the mask and gives fine 130 & 0x7F = 2 and coarse 130
            // >> 7 = 1.
            number = (short)(number & 0x3FFF);
            this.numberFine = (byte)(number & 0x7F);
            this.numberCourse = (byte)((number >> 7) & 0x7F);
            // Value 8192 (0x2000) gives fine 0 and coarse 64; a negative short such as -1 wraps to
            // 16383.
            value = (short)(value & 0x3FFF);
            this.valueFine = (byte)(value & 0x7F);
            this.valueCourse = (byte)((value >> 7) & 0x7F);
        }

        public static bool operator ==(RPN first, RPN other)
        {
            return
                first.channel == other.channel &&
                first.numberCourse == other.numberCourse &&
                first.valueCourse == other.valueCourse &&
                first.numberFine == other.numberFine &&
                first.valueFine == other.valueFine;
        }

        public static bool operator !=(RPN first, RPN other)
        {
            return !(first == other);
        }

        /// <summary>
        /// The channel of the messages.
        /// </summary>
        public byte Channel
        {
            get { return channel; }
        }

        /// <summary>
        /// The number of the registered parameter number.
        /// </summary>
        public Int16 Number
        {
            // Rejoins the halves: 2 | (1 << 7) = 130; results stay within 0 to 16383.
            get { return (short)(numberFine | (numberCourse << 7)); }
        }

        /// <summary>
        /// The fine number of the registered parameter number.
        /// </summary>
        public Byte NumberFine
        {
            get { return numberFine; }
        }

        /// <summary>
        /// The course number of the registered parameter number.
        /// </summary>
        public Byte NumberCourse
        {
            get { return numberCourse; }
        }

        /// <summary>
        /// The value of the RPN, using a 14-bit value.
        /// </summary>
        public Int16 Value
        {
            get { return (short)(valueFine | (valueCourse << 7)); }
        }

        /// <summary>
        /// The fine value of the RPN.
        /// </summary>
        public Byte ValueFine
        {
            get { return valueFine; }
        }

        /// <summary>
        /// The course value of the RPN.
        /// </summary>
        public Byte ValueCourse
        {
            get { return valueCourse; }
        }

        // Useful for getting our message for user edification.
        internal ControlChange First
        {
            // Coarse half of the parameter number, sent on the RPN MSB controller.
            get { return new ControlChange(channel, ControlFunction.RPN_MSB, numberCourse); }
        }

        internal ControlChange Second
        {
            get { return new ControlChange(channel, ControlFunction.RPN_LSB, numberFine); }
        }

        /// <summary>
        /// Coarse half of the value, sent on the data entry controller.
        /// </summary>
        internal ControlChange Third
        {
            get { return new ControlChange(channel, ControlFunction.DataEntryCourse, valueCourse); }
        }

        internal ControlChange Fourth
        {
            get { return new ControlChange(channel, ControlFunction.DataEntryFine, valueFine); }
        }

        /// <summary>
        /// Fifth and Sixth use the Null constant rather than stored bytes, so they are identical
        /// for every RPN on the same channel.
        /// </summary>
        internal ControlChange Fifth
        {
            get { return new ControlChange(channel, ControlFunction.RPN_MSB, Null); }
        }

        internal ControlChange Sixth
        {
            get { return new ControlChange(channel, ControlFunction.RPN_LSB, Null); }
        }

        public override bool Equals(object obj)
        {
            return obj is RPN && this.Equals((RPN)obj);
        }

        /// <summary>
        /// Null is a constant, not per-instance state, so only the five stored bytes take part in
        /// equality.
        /// </summary>
        public bool Equals(RPN other)
        {
            return
                channel == other.channel &&
                numberCourse == other.numberCourse &&
                valueCourse == other.valueCourse &&
                numberFine == other.numberFine &&
                valueFine == other.valueFine;
        }

        public IEnumerator<IMidiMessage> GetEnumerator()
        {
            return new MidiMessageEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MidiMessageEnumerator(this);
        }

        /// <summary>
        /// Channel sits in bits 0-3, then each 7-bit field at 7-bit steps up to bit 31; the fields
        /// never overlap, so distinct instances always hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return
                channel |
                (numberCourse << 4) |
                (valueCourse << 11) |
                (numberFine << 18) |
                (valueFine << 25);
        }

        /// <summary>
        /// Factories like this one cast the enum member to short and pass the value through, so the
        /// constructor's 14-bit masks apply.
        /// </summary>
        public static RPN PitchBendSensitivity(byte channel, short value)
        {
            return new RPN(channel, RegisteredParameterNumber.PitchBendSensitivity, value);
        }

        public static RPN ChannelFineTuning(byte channel, short value)
        {
            return new RPN(channel, RegisteredParameterNumber.ChannelFineTuning, value);
        }

        /// <summary>
        /// 0x2000 = 8192 is the midpoint of 0 to 16383 and splits into coarse 64 and fine 0.
        /// </summary>
        public static RPN ChannelFineTuningCentre(byte channel)
        {
            return ChannelFineTuning(channel, 0x2000);
        }

        /// <summary>
        /// Only the coarse half is set: value is masked to 7 bits and shifted up by 7, leaving fine
        /// at 0. Example: 64 gives 64 &lt;&lt; 7 = 8192, and 200 masks to 72, giving coarse 72.
        /// </summary>
        public static RPN ChannelCourseTuning(byte channel, byte value)
        {
            return new RPN(channel, RegisteredParameterNumber.ChannelCoarseTuning, (short)((value & 0x7F) << 7));
        }

        /// <summary>
        /// 0x40 produces the same 14-bit value, 8192, as ChannelFineTuningCentre, but under the
        /// ChannelCoarseTuning number.
        /// </summary>
        public static RPN ChannelCourseTuningCentre(byte channel)
        {
            return ChannelCourseTuning(channel, 0x40);
        }

        public static RPN TuningProgramChange(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.TuningProgramChange, value);
        }

        public static RPN TuningBankSelect(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.TuningBankSelect, value);
        }

        public static RPN ModulationDepthRange(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.ModulationDepthRange, value);
        }

        public static RPN AzimuthAngle(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.AzimuthAngle, value);
        }

        public static RPN ElevationAngle(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.ElevationAngle, value);
        }

        public static RPN Gain(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.Gain, value);
        }

        public static RPN DistanceRatio(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.DistanceRatio, value);
        }

        public static RPN MaximumDistance(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.MaximumDistance, value);
        }

        public static RPN GainAtMaximumDistance(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.GainAtMaximumDistance, value);
        }

        public static RPN ReferenceDistanceRatio(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.ReferenceDistanceRatio, value);
        }

        public static RPN PanSpreadAngle(Byte channel, Int16 value)
        {
            return new RPN(channel, RegisteredParameterNumber.PanSpreadAngle, value);
        }

        public static RPN RollAngle(Byte channel, Int16 value)
        {
            // Like the other pass-through factories, a value above 16383 keeps only its low 14
            // bits.
            return new RPN(channel, RegisteredParameterNumber.RollAngle, value);
        }
    }
}

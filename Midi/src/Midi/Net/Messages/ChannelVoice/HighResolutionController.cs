/*
 * Represents one 14-bit controller value carried as a pair of 7-bit control change messages: a
 * coarse (high) half and a fine (low) half, each sent to its own controller number. The byte
 * constructor masks every input into MIDI range and splits the value; the enum constructor and the
 * named factories only choose the controller pair and delegate to it. First and Second rebuild the
 * two ControlChange messages from the stored bytes, and enumeration hands the struct to
 * MidiMessageEnumerator. Equality and hashing use all five stored bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// Provides a high resolution message for a controller function, spanning multiple standard messages.
    /// </summary>
    public struct HighResolutionController :
        IEnumerable<IMidiMessage>, IEnumerable, IEquatable<HighResolutionController>
    {
        /// <summary>
        /// Holds 0 to 15 after masking; the four controller bytes below each hold 0 to 127.
        /// </summary>
        private byte channel;
        private byte controllerNumberCourse;
        private byte controllerValueCourse;
        private byte controllerNumberFine;
        private byte controllerValueFine;

        /// <summary>
        /// Create a new high-resolution controller instance.
        /// </summary>
        /// <param name="channel">The channel of the message.</param>
        /// <param name="controlFunctionCourse">The course control function to use.</param>
        /// <param name="controlFunctionFine">The fine control function to use.</param>
        /// <param name="controllerValue">A 14-bit value for the controller.</param>
        public HighResolutionController(
            byte channel, ControlFunction controlFunctionCourse,
            ControlFunction controlFunctionFine, short controllerValue)
            : this(
            channel, (byte)controlFunctionCourse, (byte)controlFunctionFine, controllerValue)
        {
        }

        /// <summary>
        /// Create a new high-resolution controller instance.
        /// </summary>
        /// <param name="channel">The channel of the message.</param>
        /// <param name="controllerNumberCourse">The controller number of course values.</param>
        /// <param name="controllerNumberFine">The controller number of fine values.</param>
        /// <param name="controllerValue">A 14-bit value for the controller.</param>
        public HighResolutionController(
            byte channel, byte controllerNumberCourse, byte controllerNumberFine, short controllerValue)
        {
            // Keeps the low four bits, so channel 17 (0x11) becomes 1.
            this.channel = (byte)(channel & 0x0F);
            // Controller numbers are 7-bit; a number with the top bit set, such as 0x87, becomes
            // 7.
            this.controllerNumberCourse = (byte)(controllerNumberCourse & 0x7F);
            this.controllerNumberFine = (byte)(controllerNumberFine & 0x7F);
            // Masks to 14 bits, so out-of-range inputs wrap instead of failing: -1 (0xFFFF)
            // becomes 16383 and 16384 becomes 0.
            controllerValue = (short)(controllerValue & 0x3FFF);
            // Split example: 1000 (0x3E8) gives fine 1000 & 0x7F = 104 and coarse 1000 >> 7 = 7.
            this.controllerValueFine = (byte)(controllerValue & 0x7F);
            this.controllerValueCourse = (byte)((controllerValue >> 7) & 0x7F);
        }

        /// <summary>
        /// Compares the same five fields as Equals(HighResolutionController); the two must be kept
        /// in step.
        /// </summary>
        public static bool operator ==(HighResolutionController first, HighResolutionController other)
        {
            return
                first.channel == other.channel &&
                first.controllerNumberCourse == other.controllerNumberCourse &&
                first.controllerValueCourse == other.controllerValueCourse &&
                first.controllerNumberFine == other.controllerNumberFine &&
                first.controllerValueFine == other.controllerValueFine;
        }

        public static bool operator !=(HighResolutionController first, HighResolutionController other)
        {
            // Defined through == so the two operators cannot disagree.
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
        /// The controller function of the controller number of fine values.
        /// </summary>
        public ControlFunction ControlFunctionFine
        {
            // The cast succeeds even when the stored number matches no named ControlFunction
            // member, giving an unnamed enum value.
            get { return (ControlFunction)controllerNumberFine; }
        }

        /// <summary>
        /// The controller function of the controller number of course values.
        /// </summary>
        public ControlFunction ControlFunctionCourse
        {
            get { return (ControlFunction)controllerNumberCourse; }
        }

        /// <summary>
        /// The controller number of the controller number of fine values.
        /// </summary>
        public byte ControllerNumberFine
        {
            get { return controllerNumberFine; }
        }

        /// <summary>
        /// The controller number of the controller number of course values.
        /// </summary>
        public byte ControllerNumberCourse
        {
            get { return controllerNumberCourse; }
        }

        /// <summary>
        /// The controller value of the high-resolution controller, using a 14-bit value.
        /// </summary>
        public short ControllerValue
        {
            // Reverses the split: 104 | (7 << 7) = 104 + 896 = 1000. The largest result, 16383,
            // fits in a short, so the value is never negative.
            get { return (short)(controllerValueFine | (controllerValueCourse << 7)); }
        }

        /// <summary>
        /// Coarse controller number paired with the coarse half of the value.
        /// </summary>
        internal ControlChange First
        {
            get { return new ControlChange(channel, controllerNumberCourse, controllerValueCourse); }
        }

        /// <summary>
        /// Fine controller number paired with the fine half of the value.
        /// </summary>
        internal ControlChange Second
        {
            get { return new ControlChange(channel, controllerNumberFine, controllerValueFine); }
        }

        public override bool Equals(object obj)
        {
            // The type test runs before unboxing, so null or a different type returns false
            // instead of throwing.
            return obj is HighResolutionController && this.Equals((HighResolutionController)obj);
        }

        public bool Equals(HighResolutionController other)
        {
            return
                channel == other.channel &&
                controllerNumberCourse == other.controllerNumberCourse &&
                controllerValueCourse == other.controllerValueCourse &&
                controllerNumberFine == other.controllerNumberFine &&
                controllerValueFine == other.controllerValueFine;
        }

        /// <summary>
        /// Both enumerator overloads build the same MidiMessageEnumerator over this value.
        /// </summary>
        public IEnumerator<IMidiMessage> GetEnumerator()
        {
            return new MidiMessageEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MidiMessageEnumerator(this);
        }

        /// <summary>
        /// Packs the fields into disjoint bits: channel 0-3, coarse number 4-10, coarse value
        /// 11-17, fine number 18-24, fine value 25-31. Because masking bounds every field,
        /// different instances always get different hashes. A fine value of 64 or more sets bit 31
        /// and makes the hash negative.
        /// </summary>
        public override int GetHashCode()
        {
            return
                channel |
                (controllerNumberCourse << 4) |
                (controllerValueCourse << 11) |
                (controllerNumberFine << 18) |
                (controllerValueFine << 25);
        }

        /// <summary>
        /// Each factory picks a coarse/fine ControlFunction pair and passes channel and value
        /// through unchanged, so all masking happens in the byte constructor.
        /// </summary>
        public static HighResolutionController BankSelect(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.BankSelectCourse, ControlFunction.BankSelectFine, value);
        }

        public static HighResolutionController Modulation(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.ModulationCourse, ControlFunction.ModulationFine, value);
        }

        public static HighResolutionController Breath(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.BreathCourse, ControlFunction.BreathFine, value);
        }

        public static HighResolutionController Foot(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.FootControllerCourse, ControlFunction.FootControllerFine, value);
        }

        public static HighResolutionController PortamentoTime(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.PortamentoTimeCourse, ControlFunction.PortamentoTimeFine, value);
        }

        public static HighResolutionController DataEntry(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.DataEntryCourse, ControlFunction.DataEntryFine, value);
        }

        /// <summary>
        /// Example: Volume(3, 1000) stores coarse value 7 and fine value 104 on channel 3.
        /// </summary>
        public static HighResolutionController Volume(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.VolumeCourse, ControlFunction.VolumeFine, value);
        }

        public static HighResolutionController Balance(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.BalanceCourse, ControlFunction.BalanceFine, value);
        }

        public static HighResolutionController Pan(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.PanCourse, ControlFunction.PanFine, value);
        }

        public static HighResolutionController Expression(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.ExpressionCourse, ControlFunction.ExpressionFine, value);
        }

        public static HighResolutionController Effect1(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.Effect1Course, ControlFunction.Effect1Fine, value);
        }

        public static HighResolutionController Effect2(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.Effect2Course, ControlFunction.Effect2Fine, value);
        }

        public static HighResolutionController GeneralPurpose1(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.GeneralPurpose1Course, ControlFunction.GeneralPurpose1Fine, value);
        }

        public static HighResolutionController GeneralPurpose2(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.GeneralPurpose2Course, ControlFunction.GeneralPurpose2Fine, value);
        }

        public static HighResolutionController GeneralPurpose3(byte channel, short value)
        {
            return new HighResolutionController(channel, ControlFunction.GeneralPurpose3Course, ControlFunction.GeneralPurpose3Fine, value);
        }

        public static HighResolutionController GeneralPurpose4(byte channel, short value)
        {
            // As with every factory here, a value outside 0 to 16383 keeps only its low 14 bits.
            return new HighResolutionController(channel, ControlFunction.GeneralPurpose4Course, ControlFunction.GeneralPurpose4Fine, value);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// Provides a non-registered parameter number message, spanning multiple standard messages.
    /// </summary>
    public struct NRPN :
        IEnumerable<IMidiMessage>, IEnumerable, IEquatable<NRPN>
    {
        private byte channel;
        private byte numberCourse;
        private byte numberFine;
        private byte valueCourse;
        private byte valueFine;

        /// <summary>
        /// Create a new NRPN instance.
        /// </summary>
        /// <param name="channel">The channel of the message.</param>
        /// <param name="number">A 14-bit non-registered parameter number value.</param>
        /// <param name="value">A 14-bit value for the NRPN.</param>
        public NRPN(byte channel, short number, short value)
        {
            // The masking and splitting are the same as in RPN. No null messages follow, so the
            // parameter stays selected after the four messages.
            this.channel = (byte)(channel & 0x0F);
            number = (short)(number & 0x3FFF);
            this.numberFine = (byte)(number & 0x7F);
            this.numberCourse = (byte)((number >> 7) & 0x7F);
            value = (short)(value & 0x3FFF);
            this.valueFine = (byte)(value & 0x7F);
            this.valueCourse = (byte)((value >> 7) & 0x7F);
        }

        public static bool operator ==(NRPN first, NRPN other)
        {
            return
                first.channel == other.channel &&
                first.numberCourse == other.numberCourse &&
                first.valueCourse == other.valueCourse &&
                first.numberFine == other.numberFine &&
                first.valueFine == other.valueFine;
        }

        public static bool operator !=(NRPN first, NRPN other)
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
        /// The number of the non-registered parameter number.
        /// </summary>
        public Int16 Number
        {
            get { return (short)(numberFine | (numberCourse << 7)); }
        }

        /// <summary>
        /// The fine number of the non-registered parameter number.
        /// </summary>
        public Byte NumberFine
        {
            get { return numberFine; }
        }

        /// <summary>
        /// The course number of the non-registered parameter number.
        /// </summary>
        public Byte NumberCourse
        {
            get { return numberCourse; }
        }

        /// <summary>
        /// The value of the NRPN, using a 14-bit value.
        /// </summary>
        public Int16 Value
        {
            get { return (short)(valueFine | (valueCourse << 7)); }
        }

        /// <summary>
        /// The fine value of the NRPN.
        /// </summary>
        public Byte ValueFine
        {
            get { return valueFine; }
        }

        /// <summary>
        /// The course value of the NRPN.
        /// </summary>
        public Byte ValueCourse
        {
            get { return valueCourse; }
        }

        // Useful for getting our message for user edification.
        internal ControlChange First
        {
            // The order is number MSB, number LSB, data entry coarse, and data entry fine.
            get { return new ControlChange(channel, ControlFunction.NRPN_MSB, numberCourse); }
        }

        internal ControlChange Second
        {
            get { return new ControlChange(channel, ControlFunction.NRPN_LSB, numberFine); }
        }

        internal ControlChange Third
        {
            get { return new ControlChange(channel, ControlFunction.DataEntryCourse, valueCourse); }
        }

        internal ControlChange Fourth
        {
            get { return new ControlChange(channel, ControlFunction.DataEntryFine, valueFine); }
        }

        public override bool Equals(object obj)
        {
            return obj is NRPN && this.Equals((NRPN)obj);
        }

        public bool Equals(NRPN other)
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

        public override int GetHashCode()
        {
            // The hash has the same packing as RPN, so an NRPN and an RPN with equal fields hash
            // alike.
            return
                channel |
                (numberCourse << 4) |
                (valueCourse << 11) |
                (numberFine << 18) |
                (valueFine << 25);
        }
    }
}

/*
 * Represents the continue real-time message, the single status byte 0xFB with no data. Because the
 * struct has no fields, all its values are equal: == is always true, != always false, and
 * GetHashCode returns 0xFB for each.
 */
using Midi.Net.Interop;

namespace Midi.Net.Messages.SystemRealTime
{
    public struct ContinueSequence
        : ISystemRealTime
    {
        internal const byte StatusValue = 0xFB;

        /// <summary>
        /// The value ToShortMessage returns for 0xFB; a default-constructed one is identical.
        /// </summary>
        public static readonly ContinueSequence Instance = default(ContinueSequence);

        public static bool operator ==(ContinueSequence first, ContinueSequence other)
        {
            return true;
        }

        public static bool operator !=(ContinueSequence first, ContinueSequence other)
        {
            return (first == other) == false;
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get
            {
                return MidiShortMessageType.ContinueSequence;
            }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get
            {
                return MidiMessageGroupType.SystemRealTime;
            }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get
            {
                return MidiMessageType.ShortMessage;
            }
        }

        public override bool Equals(object obj)
        {
            // Any boxed ContinueSequence counts as equal; null or another message type does not.
            return (obj is ContinueSequence);
        }

        public override int GetHashCode()
        {
            return ((IShortMessage) this).ToInt32();
        }

        byte[] IMidiMessage.ToByteArray()
        {
            byte[] data = new byte[1];

            data[0] = StatusValue;

            return data;
        }

        int IShortMessage.ToInt32()
        {
            // The packed form is just the status byte, with no data bits set.
            return StatusValue;
        }

        public override string ToString()
        {
            return "Continue";
        }
    }
}

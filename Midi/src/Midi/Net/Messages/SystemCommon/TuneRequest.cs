/*
 * Status-only MIDI Tune Request with no data. Every instance is equal to every other, and both its
 * hash and its packed form are the status byte alone.
 */
using Midi.Net.Messages.ChannelVoice;

namespace Midi.Net.Messages.SystemCommon
{
    public struct TuneRequest : IMidiMessage, IShortMessage, ISystemCommon
    {
        internal const byte StatusValue = 0xF6;

        public static bool operator ==(TuneRequest first, TuneRequest other)
        {
            return true; // tune requests always equal each other
        }

        public static bool operator !=(TuneRequest first, TuneRequest other)
        {
            return !(first == other);
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.TuneRequest; }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get { return MidiMessageGroupType.SystemCommon; }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get { return MidiMessageType.ShortMessage; }
        }

        /// <summary>
        /// True for any boxed TuneRequest, since there is no data to compare.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TuneRequest;
        }

        public override int GetHashCode()
        {
            return ((IShortMessage)this).ToInt32();
        }

        byte[] IMidiMessage.ToByteArray()
        {
            // A one-byte message with no data bytes.
            return new[] { StatusValue };
        }

        int IShortMessage.ToInt32()
        {
            return StatusValue;
        }

        public override string ToString()
        {
            return "Tune Request";
        }
    }
}

/*
 * Shared message interfaces and limits. IMidiMessage gives a message's wire bytes and its
 * category, and IShortMessage adds the packed int form for messages of up to three bytes. The
 * constants bound channel numbers (zero-based) and 7-bit or 14-bit data values.
 */
namespace Midi.Net.Messages
{
    public interface IMidiMessage
    {
        MidiMessageGroupType MidiMessageGroupType { get; }
        MidiMessageType MidiMessageType { get; }
        byte[] ToByteArray();
    }

    public interface IShortMessage : IMidiMessage
    {
        MidiShortMessageType ShortMessageType { get; }
        int ToInt32();
    }

    public static class MidiMessageConstants
    {
        /// <summary>
        /// Zero-based, so this is the channel that devices counting from 1 call channel 10.
        /// </summary>
        public const byte DefaultPercussionChannel = 9;

        //Note: MIDI channels are numbered in the range [0-15].
        public const byte MaxChannel = 15;

        public const byte MinChannel = 0;

        //Note: MIDI external messages are encoded inside the [0-127] range for parameters.
        public const byte MaxData = 127;

        public const byte MiddleC = 60;

        public const byte MinData = 0;

        /// <summary>
        /// Two 7-bit data bytes combined: 127 * 128 + 127.
        /// </summary>
        public const short MaxDataHighRes = 16383;
        
        public const short MinDataHighRes = 0;
    }

    public enum MidiMessageGroupType
    {
        ChannelVoice,
        SystemCommon,
        SystemRealTime
    }

    //https://www.midi.org/specifications/item/table-1-summary-of-midi-message
    //https://www.midi.org/specifications/item/table-2-expanded-messages-list-status-bytes
    public enum MidiMessageType
    {
        ShortMessage,

        SystemExclusive
    //https://www.midi.org/specifications/item/table-4-universal-system-exclusive-messages
    }

    /// <summary>
    /// Channel message codes up to 0xE0 leave the low nibble free for the channel number; codes
    /// from 0xF1 up carry no channel.
    /// </summary>
    public enum MidiShortMessageType
    {
        None = 0,
        NoteOff = 0x80,
        NoteOn = 0x90,
        PolyphonicKeyPressure = 0xA0,
        ControlChange = 0xB0,
        ProgramChange = 0xC0,
        ChannelPressure = 0xD0,
        PitchBend = 0xE0,
        MidiTimeCodeQuarterFrame = 0xF1,
        SongPositionPointer = 0xF2,
        SongSelect = 0xF3,
        TuneRequest = 0xF6,
        TimingClock = 0xF8,
        StartSequence = 0xFA,
        ContinueSequence = 0xFB,
        StopSequence = 0xFC,
        ActiveSensing = 0xFE,
        Reset = 0xFF
    }
}

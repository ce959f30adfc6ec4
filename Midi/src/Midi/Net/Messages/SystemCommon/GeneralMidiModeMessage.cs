namespace Midi.Net.Messages.SystemCommon
{
    /// <summary>
    /// The sub-ID that follows the General MIDI sub-ID in a universal non-real-time system
    /// exclusive message.
    /// </summary>
    public enum GeneralMidiModeMessage
    {
        GeneralMidiOn = 1,
        GeneralMidiOff = 2,
        GeneralMidi2On = 3
    }
}

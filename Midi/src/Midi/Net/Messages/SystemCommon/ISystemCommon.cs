namespace Midi.Net.Messages.SystemCommon
{
    /// <summary>
    /// A system common message: addressed to every channel, either system exclusive or short.
    /// </summary>
    public interface ISystemCommon : IMidiMessage
    {
    }
}

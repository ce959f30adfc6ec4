namespace Midi.Net.Messages.SystemRealTime
{
    /// <summary>
    /// A one-byte system real-time message, used to keep devices in step.
    /// </summary>
    public interface ISystemRealTime : IShortMessage
    {
    }
}

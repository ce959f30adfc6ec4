/*
 * A short message sent on one channel; ControlChange and PitchBend keep that channel between 0 and
 * 15.
 */
namespace Midi.Net.Messages.ChannelVoice
{
    public interface IChannelVoice : IShortMessage
    {
        byte Channel { get; }
    }
}

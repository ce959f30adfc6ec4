/*
 * Frame rates numbered 0 to 3, in the order that MIDI time code uses for its rate code.
 */
namespace Midi.Net
{
    public enum SmpteRate
    {
        FramesPerSecond24 = 0,
        FramesPerSecond25 = 1,
        FramesPerSecond30DropFrame = 2,
        FramesPerSecond30 = 3
    }
}

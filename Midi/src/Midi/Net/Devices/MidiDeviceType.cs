/*
 * Tells input devices apart from output devices.
 */
namespace Midi.Net.Devices
{
    public enum MidiDeviceType
    {
        Input = 0,
        Output = 1
    }
}

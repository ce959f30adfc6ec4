using System;
using Midi.Net.Interop;

namespace Midi.Net.Devices
{
    // bit flags that specify the optional functionality supported by an output device
    [Flags]
    public enum MidiOutputSupport
    {
        //no support
        None = 0,
        //supports volume control
        Volume = NativeMethods.MIDICAPS_VOLUME,
        //supports separate left and right volume control
        StereoVolume = NativeMethods.MIDICAPS_LRVOLUME,
        //supports patch caching
        PatchCaching = NativeMethods.MIDICAPS_CACHE,
        //supports midiStreamOut function
        StreamOut = NativeMethods.MIDICAPS_STREAM
    }
}

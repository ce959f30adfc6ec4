using Midi.Net.Interop;

namespace Midi.Net.Devices
{
    // type codes for MIDI output devices
    public enum MidiOutputTechnology
    {
        //unknown output technology
        Undefined = 0,
        //MIDI hardware port
        Port = NativeMethods.MOD_MIDIPORT,
        //generic internal synth
        Synthesizer = NativeMethods.MOD_SYNTH,
        //square wave internal synth
        SquareWaveSynthesizer = NativeMethods.MOD_SQSYNTH,
        //FM internal synth
        FMSynthesizer = NativeMethods.MOD_FMSYNTH,
        //MIDI mapper
        MidiMapper = NativeMethods.MOD_MAPPER,
        //hardware wavetable synth
        WavetableSynthesizer = NativeMethods.MOD_WAVETABLE,
        //software synth
        SoftwareSynthesizer = NativeMethods.MOD_SWSYNTH
    }
}

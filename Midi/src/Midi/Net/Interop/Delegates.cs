/*
 * Managed signatures for the winmm MIDI callbacks that midiInOpen and midiOutOpen call with MIM_
 * or MOM_ messages.
 */
using System;

namespace Midi.Net.Interop
{
    internal delegate void MidiInProc(IntPtr hMidiIn,
        int wMsg,
        IntPtr dwInstance,
        IntPtr dwParam1,
        IntPtr dwParam2);

    internal delegate void MidiOutProc(IntPtr hmo,
        int wMsg,
        IntPtr dwInstance,
        IntPtr dwParam1,
        IntPtr dwParam2);
}

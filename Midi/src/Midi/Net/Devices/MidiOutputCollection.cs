/*
 * Builds the list of MIDI outputs once, at construction: it asks winmm how many output devices
 * exist and makes one MidiOutput per device index. The list then stays fixed, so devices added
 * later are not seen.
 */
using System.Collections.Generic;
using System.Globalization;
using GalsaVio.Collections.Generic;
using Midi.Net.Interop;

namespace Midi.Net.Devices
{
    public sealed class MidiOutputCollection : SimpleReadOnlyCollection<MidiOutput>
    {
        internal MidiOutputCollection()
            : base(Initialize())
        {
        }

        private static IEnumerable<MidiOutput> Initialize()
        {
            // One MidiOutput per index from 0 to count minus 1. Each constructor reads its device
            // capabilities.
            var count = NativeMethods.midiOutGetNumDevs();
            var result = new List<MidiOutput>(count);
            for (var i = 0; i < count; i++)
            {
                result.Add(new MidiOutput(i));
            }
            return result;
        }

        public override string ToString()
        {
            // A count of 1 reads "1 MIDI Output"; any other count, 0 included, is plural, e.g. "2
            // MIDI Outputs".
            return string.Format(CultureInfo.InvariantCulture, (Count == 1) ? "{0} MIDI Output" : "{0} MIDI Outputs", Count);
        }
    }
}

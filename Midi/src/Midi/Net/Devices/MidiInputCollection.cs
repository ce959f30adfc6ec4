/*
 * Builds a read-only list with one MidiInput per device index reported by midiInGetNumDevs, at the
 * time the collection is constructed.
 */
using System.Collections.Generic;
using System.Globalization;
using GalsaVio.Collections.Generic;
using Midi.Net.Interop;

namespace Midi.Net.Devices
{
    public sealed class MidiInputCollection : SimpleReadOnlyCollection<MidiInput>
    {
        internal MidiInputCollection()
            : base(Initialize())
        {
        }

        /// <summary>
        /// Indices run from 0 to count - 1. A count of zero gives an empty list.
        /// </summary>
        private static IEnumerable<MidiInput> Initialize()
        {
            var count = NativeMethods.midiInGetNumDevs();
            var result = new List<MidiInput>(count);
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    result.Add(new MidiInput(i));
                }
            }
            return result;
        }

        public override string ToString()
        {
            // For example, "1 MIDI Input" for one device and "3 MIDI Inputs" for three.
            return string.Format(CultureInfo.InvariantCulture, (Count == 1) ? "{0} MIDI Input" : "{0} MIDI Inputs", Count);
        }
    }
}

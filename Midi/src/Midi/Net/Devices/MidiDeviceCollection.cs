/*
 * Builds a read-only collection of every device the shared MidiDeviceManager reports, inputs first
 * and then outputs, with its membership fixed when it is constructed.
 */
using GalsaVio.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Midi.Net.Devices
{
    public sealed class MidiDeviceCollection
        : SimpleReadOnlyCollection<IMidiDevice>
    {
        internal MidiDeviceCollection()
            : base(Initialize())
        {
        }

        private static IEnumerable<IMidiDevice> Initialize()
        {
            // Sized to the sum of both counts so the two loops fill it without regrowing.
            List<IMidiDevice> list = new List<IMidiDevice>(
                MidiDeviceManager.Manager.Inputs.Count +
                MidiDeviceManager.Manager.Outputs.Count);

            foreach (IMidiDevice device in MidiDeviceManager.Manager.Inputs)
            {
                list.Add(device);
            }

            foreach (IMidiDevice device in MidiDeviceManager.Manager.Outputs)
            {
                list.Add(device);
            }

            return list;
        }

        public override string ToString()
        {
            // Picks the singular label only for exactly one device, so an empty collection prints
            // "0 MIDI Devices".
            return string.Format(
                CultureInfo.InvariantCulture,
                Count != 1 ? "{0} MIDI Devices" : "{0} MIDI Device",
                Count);
        }
    }
}

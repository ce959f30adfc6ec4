/*
 * Mirrors a native MIDI output capability record for marshaling and exposes its raw fields,
 * turning the technology and support codes into enums and the driver version into a Version. The
 * private fields must stay in this order and at these sizes, because both Marshal.SizeOf and
 * marshaling follow the declared sequential layout.
 */
using Midi.Net.Devices;
using System;
using System.Runtime.InteropServices;

namespace Midi.Net.Interop.Structures
{
    internal struct MIDIOUTCAPS
    {
        private short wMid;
        private short wPid;
        private int vDriverVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeMethods.MAXPNAMELEN)]
        private string szPname;
        private short wTechnology;
        private short wVoices;
        private short wNotes;
        private short wChannelMask;
        private int dwSupport;

        public int ManufacturerId
        {
            get
            {
                return wMid;
            }
        }

        public int ProductId
        {
            get
            {
                return wPid;
            }
        }

        public static readonly int Size = Marshal.SizeOf(typeof(MIDIOUTCAPS));

        public Version DriverVersion
        {
            get
            {
                return new Version(
                    vDriverVersion >> 8 & 0xFF,
                    vDriverVersion & 0xFF,
                    0,
                    0);
            }
        }

        public string Name
        {
            get
            {
                return szPname;
            }
        }

        public MidiOutputTechnology Technology
        {
            get
            {
                // The raw code is cast directly, so a value with no named member comes through as
                // an unnamed enum value.
                return (MidiOutputTechnology) wTechnology;
            }
        }

        public int Voices
        {
            get
            {
                return wVoices;
            }
        }

        public int Notes
        {
            get
            {
                return wNotes;
            }
        }

        public int ChannelMask
        {
            get
            {
                // The mask stops sign extension of the 16-bit field: a raw -1, with all 16 channel
                // bits set, reads as 65535 rather than -1.
                return wChannelMask & 0xFFFF;
            }
        }

        public MidiOutputSupport Support
        {
            get
            {
                // Cast the same way as Technology, so flag combinations and unknown bits pass
                // through unchanged.
                return (MidiOutputSupport) dwSupport;
            }
        }
    }
}

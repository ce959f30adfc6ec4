/*
 * Mirrors a native MIDI input capability record so it can be marshaled, and exposes its raw fields
 * through read-only properties. The fields must keep this order and these sizes because the struct
 * uses the default sequential layout.
 */
using System;
using System.Runtime.InteropServices;

namespace Midi.Net.Interop.Structures
{
    internal struct MIDIINCAPS
    {
        private short wMid;
        private short wPid;
        private int vDriverVersion;
        /// <summary>
        /// The name is marshaled from a fixed-length inline character buffer of MAXPNAMELEN
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=NativeMethods.MAXPNAMELEN)]
        private string szPname;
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

        public static readonly int Size = Marshal.SizeOf(typeof(MIDIINCAPS));

        /// <summary>
        /// Major comes from bits 8-15 and minor from bits 0-7, so a raw 0x0105 yields 1.5.0.0.
        /// </summary>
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
    }
}

using System;
using System.Runtime.InteropServices;

namespace Midi.Net.Interop.Structures
{
    /// <summary>
    /// The header of a system exclusive buffer. The field order and types must match the native
    /// layout; the pointer-sized fields are IntPtr so Size is right on 32 and 64 bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIDIHDR
    {
        public IntPtr lpData;
        public int dwBufferLength;
        public int dwBytesRecorded;
        public IntPtr dwUser;
        public int dwFlags;
        public IntPtr lpNext;
        public IntPtr reserved;
        public int dwOffset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public IntPtr[] dwReserved;

        public static readonly int Size = Marshal.SizeOf(typeof(MIDIHDR));
    }
}

/*
 * The sequential layout mirrors the native TIMECAPS record so timeGetDevCaps can fill it, and Size
 * supplies the byte count that call expects.
 */
using System;
using System.Runtime.InteropServices;

namespace GalsaVio.Interop.Structures
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct TIMECAPS
    {
        private Int32 wPeriodMin;
        private Int32 wPeriodMax;

        public Int32 MinimumPeriod
        {
            get { return wPeriodMin; }
        }

        public Int32 MaximumPeriod
        {
            get { return wPeriodMax; }
        }

        public static readonly Int32 Size = Marshal.SizeOf(typeof(TIMECAPS));
    }
}

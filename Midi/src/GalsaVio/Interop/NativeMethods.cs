/*
 * Declares platform-invoke entry points into the Windows multimedia timer API in Winmm.dll and the
 * timer-queue API in Kernel32.dll, plus the flag and status constants their callers pass and
 * compare against. The Winmm functions report failure through their return value rather than by
 * throwing, so each result must be compared with MMSYSERR_NOERROR. Every import sets SetLastError,
 * so Marshal.GetLastWin32Error can read the Win32 error right after a failed call. Native code
 * keeps invoking the TimeProc or WaitOrTimerCallback delegate it is given, so the caller must hold
 * a reference to that delegate for as long as the timer exists.
 */
using System;
using System.Runtime.InteropServices;

namespace GalsaVio.Interop
{
    internal static class NativeMethods
    {
        // Winmm
        public const Int32 MMSYSERR_NOERROR = 0;
        /// <summary>
        /// Passed to timeSetEvent so the event repeats every uDelay milliseconds instead of firing
        /// once.
        /// </summary>
        public const Int32 TIME_PERIODIC = 1;
        /// <summary>
        /// Zero, so OR-ing it into the flags adds no bits; it states that lpTimeProc is a function
        /// to call.
        /// </summary>
        public const Int32 TIME_CALLBACK_FUNCTION = 0x00;
        /// <summary>
        /// With this flag, the callback is not invoked after timeKillEvent has been called for the
        /// event.
        /// </summary>
        public const Int32 TIME_KILL_SYNCHRONOUS = 0x100;
        /// <summary>
        /// Default flags for CreateTimerQueueTimer, under which callbacks run on a pool worker
        /// thread.
        /// </summary>
        public const Int32 WT_EXECUTEDEFAULT = 0x00;

        /// <summary>
        /// Win32's INVALID_HANDLE_VALUE; as a completion event it makes a timer-queue delete wait
        /// for a running callback.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        #region Winmm

        // http://msdn.microsoft.com/en-us/library/dd743615%28VS.85%29.aspx
        [DllImport("Winmm.dll", SetLastError = true)]
        public extern static Int32 timeBeginPeriod(Int32 uPeriod);

        // http://msdn.microsoft.com/en-us/library/dd743616%28VS.85%29.aspx
        [DllImport("Winmm.dll", SetLastError = true)]
        public extern static Int32 timeEndPeriod(Int32 uPeriod);

        // http://msdn.microsoft.com/en-us/library/dd743617%28VS.85%29.aspx
        [DllImport("Winmm.dll", SetLastError = true)]
        public extern static Int32 timeGetDevCaps(out Structures.TIMECAPS ptc, Int32 cbtc);

        // http://msdn.microsoft.com/en-us/library/dd743618%28VS.85%29.aspx
        [DllImport("Winmm.dll", SetLastError = true)]
        public extern static Int32 timeKillEvent(Int32 uTimerID);

        // http://msdn.microsoft.com/en-us/library/dd743621%28VS.85%29.aspx
        [DllImport("Winmm.dll", SetLastError = true)]
        public extern static Int32 timeSetEvent(Int32 uDelay, Int32 uResolution, TimeProc lpTimeProc, IntPtr dwUSer,
                                                Int32 fuEvent);

        #endregion

        #region Kernel32

        // http://msdn.microsoft.com/en-us/library/ms682824%28VS.85%29.aspx
        [DllImport("Kernel32.dll", SetLastError = true)]
        public extern static IntPtr CreateTimerQueue();

        // http://msdn.microsoft.com/en-us/library/ms682825%28VS.85%29.aspx
        [DllImport("Kernel32.dll", SetLastError = true)]
        public extern static Int32 CreateTimerQueueTimer(out IntPtr phNewTimer, IntPtr TimerQueue,
                                                         WaitOrTimerCallback Callback, IntPtr Parameter, Int32 DueTime,
                                                         Int32 Period, Int32 Flags);

        // http://msdn.microsoft.com/en-us/library/ms682933%28VS.85%29.aspx
        [DllImport("Kernel32.dll", SetLastError = true)]
        public extern static Int32 DeleteTimerQueueEx(IntPtr TimerQueue, IntPtr CompletionEvent);

        //http://msdn.microsoft.com/en-us/library/ms682934%28VS.85%29.aspx
        [DllImport("Kernel32.dll", SetLastError = true)]
        public extern static Int32 DeleteTimerQueueTimer(IntPtr TimerQueue, IntPtr Timer, IntPtr CompletionEvent);

        #endregion
    }
}

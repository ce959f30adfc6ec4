/*
 * Managed callback signatures that match the Win32 multimedia timer and timer-queue callback
 * functions.
 */
using System;

namespace GalsaVio.Interop
{
    internal delegate void TimeProc(int uTimerID, int uMsg, IntPtr dwUser, IntPtr dw1, IntPtr dw2);

    internal delegate void WaitOrTimerCallback(IntPtr lpParameter, bool TimerOrWaitFired);
}

/*
 * Produces periodic ticks from a Win32 timer queue. InternalStart creates a private queue and one
 * periodic timer on it, and that timer's native callback raises OnTick. InternalStop deletes the
 * timer first and then the queue. Whether the timer is running depends only on whether a timer
 * handle is held.
 */
using System;
using GalsaVio.Interop;

namespace GalsaVio.Timers
{
    public sealed class TimerQueueTimer : HighResolutionTimer
    {
        #region Fields

        /// <summary>
        /// Held in a field so the delegate given to native code stays reachable, and is not garbage
        /// collected, while the timer can still call it.
        /// </summary>
        private readonly WaitOrTimerCallback callback;
        private IntPtr queueHandle;
        private IntPtr timerHandle;

        #endregion

        public TimerQueueTimer()
        {
            this.callback = this.Callback;
        }

        protected override bool InternalIsRunning
        {
            get { return this.timerHandle != IntPtr.Zero; }
        }

        private void Callback(IntPtr lpParameter, bool TimerOrWaitFired)
        {
            this.OnTick(EventArgs.Empty);
        }

        protected override void InternalStart()
        {
            this.queueHandle = NativeMethods.CreateTimerQueue();
            if (this.queueHandle != IntPtr.Zero)
            {
                // Period is used as both the due time and the repeat interval, so the first tick
                // comes one period after start.
                if (NativeMethods.CreateTimerQueueTimer(out this.timerHandle, this.queueHandle, this.callback, IntPtr.Zero, this.Period,
                    this.Period, NativeMethods.WT_EXECUTEDEFAULT) == 0)
                {
                    NativeMethods.DeleteTimerQueueEx(this.queueHandle, NativeMethods.INVALID_HANDLE_VALUE);
                }
            }
        }

        protected override void InternalStop()
        {
            // Passing INVALID_HANDLE_VALUE makes the delete wait for any callback already running,
            // so an OnTick in progress finishes before the handles are cleared.
            if (NativeMethods.DeleteTimerQueueTimer(this.queueHandle, this.timerHandle, NativeMethods.INVALID_HANDLE_VALUE) != 0)
            {
                this.timerHandle = IntPtr.Zero;
                if (this.queueHandle != IntPtr.Zero)
                {
                    if (NativeMethods.DeleteTimerQueueEx(this.queueHandle, NativeMethods.INVALID_HANDLE_VALUE) != 0)
                    {
                        this.queueHandle = IntPtr.Zero;
                    }
                }
            }
        }
    }
}

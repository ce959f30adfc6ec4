using System;
using GalsaVio.Interop;

namespace GalsaVio.Timers
{
    /// <summary>
    /// High-resolution timer class that, by using multimedia timer functions, allows callbacks to be periodically executed.
    /// </summary>
    public sealed class MultimediaTimer :
        HighResolutionTimer
    {
        /// <summary>
        /// The best possible resolution is used.
        /// </summary>
        public const Int32 BestResolution = 0;
        /// <summary>
        /// The delegate is stored in a field so it stays alive while native code holds the pointer;
        /// a temporary delegate could be collected while ticks still arrive.
        /// </summary>
        private TimeProc callback;
        private Int32 id;
        private Int32 resolution;

        /// <summary>
        /// Initializes a new MultimediaTimer class.
        /// </summary>
        public MultimediaTimer()
        {
            callback = Callback;
            resolution = BestResolution;
        }

        /// <summary>
        /// When implemented by a derived class, indicates whether the timer is running.
        /// </summary>
        protected override Boolean InternalIsRunning
        {
            // timeSetEvent returns 0 on failure, so an id of 0 means both "never started" and
            // "failed to start".
            get { return id != 0; }
        }

        /// <summary>
        /// The resolution, in milliseconds, used by the timer.
        /// </summary>
        public Int32 Resolution
        {
            get { return resolution; }
            set
            {
                if (!IsRunning)
                {
                    // Negative values become 0, which is BestResolution.
                    if (value < 0)
                    {
                        value = 0;
                    }

                    resolution = value;
                }
            }
        }

        /// <summary>
        /// Method that will be registered with the multimedia timer, and invokes the OnTick method.
        /// </summary>
        private void Callback(Int32 uTimerID, Int32 uMsg, IntPtr dwUser, IntPtr dw1, IntPtr dw2)
        {
            // This runs on a multimedia timer thread, not the caller's thread, so Tick handlers
            // must handle their own synchronization.
            OnTick(EventArgs.Empty);
        }

        /// <summary>
        /// Starts invocation of user code.
        /// </summary>
        protected override void InternalStart()
        {
            // Period and resolution are read here, which is why both setters refuse changes while
            // the timer runs.
            id = NativeMethods.timeSetEvent(
                Period, resolution, callback, IntPtr.Zero, NativeMethods.TIME_PERIODIC | NativeMethods.TIME_CALLBACK_FUNCTION | NativeMethods.TIME_KILL_SYNCHRONOUS);
        }

        /// <summary>
        /// Stops invocation of user code.
        /// </summary>
        protected override void InternalStop()
        {
            if (NativeMethods.timeKillEvent(id) == NativeMethods.MMSYSERR_NOERROR)
            {
                // The id is cleared only on success, so a failed kill leaves the timer reporting
                // that it is running.
                id = 0;
            }
        }
    }
}

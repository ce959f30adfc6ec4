using System;
using System.Threading;
using GalsaVio.Interop;
using GalsaVio.Interop.Structures;

namespace GalsaVio.Timers
{
    /// <summary>
    /// High-resolution timer class that allows callbacks to be periodically executed with minimal error.
    /// </summary>
    public abstract class HighResolutionTimer :
        IDisposable
    {
        /// <summary>
        /// These fallbacks are used only when timeGetDevCaps fails.
        /// </summary>
        private const Int32 DefaultMaximumPeriod = 1000000;
        private const Int32 DefaultMinimumPeriod = 1;
        private readonly object locker = new object();
        private EventHandler tick;
        private Int32 maximumPeriod;
        private Int32 minimumPeriod;
        private Int32 period;
        private Boolean registeredForFinalize;

        /// <summary>
        /// When implemented by a derived class, indicates whether the timer is running.
        /// </summary>
        protected abstract Boolean InternalIsRunning { get; }

        /// <summary>
        /// Initializes a new HighResolutionTimer class.
        /// </summary>
        protected HighResolutionTimer()
        {
            // The device capabilities bound Period; the minimum is also the value passed to
            // timeBeginPeriod and timeEndPeriod.
            TIMECAPS timeCapabilities;
            if (NativeMethods.timeGetDevCaps(out timeCapabilities, TIMECAPS.Size) ==
                NativeMethods.MMSYSERR_NOERROR)
            {
                maximumPeriod = timeCapabilities.MaximumPeriod;
                minimumPeriod = timeCapabilities.MinimumPeriod;
            }
            else
            {
                maximumPeriod = DefaultMaximumPeriod;
                minimumPeriod = DefaultMinimumPeriod;
            }

            // The timer starts at the finest period the device supports.
            period = MinimumPeriod;
            // Finalization stays registered until Dispose suppresses it; Start re-registers it
            // after that.
            registeredForFinalize = true;
        }

        /// <summary>
        /// Destructor, implemented for use by finalization, in case the timer has not been disposed.
        /// </summary>
        ~HighResolutionTimer()
        {
            // Passing false means only the native timer is stopped from the finalizer thread; no
            // managed state is touched.
            Dispose(false);
        }

        /// <summary>
        /// The period of time between invocations of the Tick event.
        /// </summary>
        /// <remarks>This value is in milliseconds.</remarks>
        public Int32 Period
        {
            get { return period; }
            set
            {
                // A new value is silently ignored while the timer runs; it applies at the next
                // Start, and out-of-range values are clamped.
                lock (locker)
                {
                    if (!InternalIsRunning)
                    {
                        if (value < MinimumPeriod)
                        {
                            value = MinimumPeriod;
                        }

                        if (value > MaximumPeriod)
                        {
                            value = MaximumPeriod;
                        }

                        period = value;
                    }
                }
            }
        }

        /// <summary>
        /// The maximum supported time period for the timer.
        /// </summary>
        public Int32 MaximumPeriod
        {
            get { return maximumPeriod; }
        }

        /// <summary>
        /// The minimum supported time period for the timer.
        /// </summary>
        public Int32 MinimumPeriod
        {
            get { return minimumPeriod; }
        }

        /// <summary>
        /// Releases the resources used by the timer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The flag is cleared after suppressing finalization so that Start knows to
            // re-register it.
            GC.SuppressFinalize(this);
            registeredForFinalize = false;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the timer, and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(Boolean disposing)
        {
            // Stop also calls timeEndPeriod when the timer was running.
            lock (locker)
            {
                Stop();
            }
        }

        /// <summary>
        /// Determines whether the timer is running.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the timer is running; <c>false</c> otherwise.
        /// </returns>
        public Boolean IsRunning
        {
            get { lock (locker) return InternalIsRunning; }
        }

        /// <summary>
        /// Raises the <see cref="Tick"/> event.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected virtual void OnTick(EventArgs e)
        {
            // A local copy is taken so a concurrent unsubscribe cannot null the field between the
            // check and the call.
            EventHandler handler = tick;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// When implemented by a derived class, starts invocation of user code.
        /// </summary>
        protected abstract void InternalStart();

        /// <summary>
        /// Attempts to start invocation of user code.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the timer is running; <c>false</c> otherwise.
        /// </returns>
        /// <remarks>
        /// This will return false if the timer's inbuilt capabilities are exceeded,
        /// such as trying to run on an operating system that doesn't allow it.
        /// </remarks>
        public Boolean Start()
        {
            lock (locker)
            {
                // Restore for finalization if applicable.
                if (!registeredForFinalize)
                {
                    // A timer that was disposed and then started again needs finalization so the
                    // native event is still killed if it leaks.
                    GC.ReRegisterForFinalize(this);
                    registeredForFinalize = true;
                }

                // If we're not already started, attempt to start multimedia timer functions.
                if (!InternalIsRunning &&
                    NativeMethods.timeBeginPeriod(MinimumPeriod) == NativeMethods.MMSYSERR_NOERROR)
                {
                    InternalStart();
                    // A timer that failed to start releases the period it just raised.
                    if (!InternalIsRunning)
                    {
                        NativeMethods.timeEndPeriod(MinimumPeriod);
                    }
                }

                // The return value reflects the actual state, so it is true both when the timer
                // was already running and when it just started.
                return InternalIsRunning;
            }
        }

        /// <summary>
        /// When implemented by a derived class, stops invocation of user code.
        /// </summary>
        protected abstract void InternalStop();

        /// <summary>
        /// Attempts to stop invocation of user code.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the timer is stopped; <c>false</c> otherwise.
        /// </returns>
        public Boolean Stop()
        {
            lock (locker)
            {
                if (InternalIsRunning)
                {
                    // If timeKillEvent fails, the id is kept and the timer still reports running,
                    // yet timeEndPeriod still runs.
                    InternalStop();
                    // Record that the timer is stopped, freeing our period.
                    NativeMethods.timeEndPeriod(MinimumPeriod);
                }

                return !InternalIsRunning;
            }
        }

        /// <summary>
        /// Occurs when a set duration of time passes.
        /// </summary>
        public event EventHandler Tick
        {
            add
            {
                // This lock-free compare-and-swap loop retries whenever another thread changed the
                // delegate between the read and the exchange.
                EventHandler initialHandler = tick;
                EventHandler comparandHandler;

                do
                {
                    comparandHandler = initialHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(comparandHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref tick, combinedHandler, comparandHandler);
                } while (initialHandler != comparandHandler);
            }
            remove
            {
                // This uses the same retry loop as add, with Delegate.Remove; removing a handler
                // that is not subscribed leaves the list unchanged.
                EventHandler initialHandler = tick;
                EventHandler comparandHandler;

                do
                {
                    comparandHandler = initialHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(comparandHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref tick, removedHandler, comparandHandler);
                } while (initialHandler != comparandHandler);
            }
        }
    }
}

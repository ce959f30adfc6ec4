/*
 * Runs the DoWork handlers on a thread-pool thread and raises Completed on the synchronization
 * context that was current when StartAsync was called. StartAsync sets isBusy, captures an
 * AsyncOperation and invokes StartThread asynchronously. StartThread runs the handlers, captures
 * any exception, and posts OperationCompleted through that operation; OperationCompleted clears
 * isBusy and raises Completed. isBusy and asyncOperation are shared by the calling thread, the
 * worker and the posted callback. Both events store their handlers through lock-free
 * compare-and-swap loops.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace GalsaVio.Threading
{
    /// <summary>
    /// Provides a class for easing asynchronous programming.
    /// </summary>
    public sealed class SimpleBackgroundWorker
    {
        /// <summary>
        /// A new operation is captured for each run, because the post in StartThread completes it
        /// and it cannot be used again.
        /// </summary>
        private AsyncOperation asyncOperation;
        private Boolean isBusy;
        private SendOrPostCallback operationCompleted;
        private ThreadStart threadStart;
        private EventHandler doWork;
        private EventHandler<SimpleBackgroundWorkerCompletedEventArgs> completed;

        /// <summary>
        /// Initializes a new SimpleBackgroundWorker instance.
        /// </summary>
        public SimpleBackgroundWorker()
        {
            operationCompleted = OperationCompleted;
            threadStart = StartThread;
        }

        /// <summary>
        /// Indicates whether the SimpleBackgroundWorker is running asynchronously
        /// </summary>
        public Boolean IsBusy
        {
            get { return isBusy; }
        }

        /// <summary>
        /// Raises the DoWork event.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        private void OnDoWork(EventArgs e)
        {
            // Copying the field first means a handler removed on another thread between the check
            // and the call cannot leave a null to invoke.
            EventHandler handler = doWork;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the Completed event.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        private void OnCompleted(SimpleBackgroundWorkerCompletedEventArgs e)
        {
            EventHandler<SimpleBackgroundWorkerCompletedEventArgs> handler = completed;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Runs on the captured context. isBusy is cleared before Completed fires, so a Completed
        /// handler may call StartAsync again and succeed.
        /// </summary>
        private void OperationCompleted(Object state)
        {
            isBusy = false;
            OnCompleted(state as SimpleBackgroundWorkerCompletedEventArgs);
        }

        /// <summary>
        /// Begins running an operation asynchronously.
        /// </summary>
        public Boolean StartAsync()
        {
            var ret = false;
            if (!isBusy)
            {
                isBusy = true;
                // Must be set before the worker starts, because StartThread posts through it when
                // it finishes; with no current context the post goes to the thread pool.
                asyncOperation = AsyncOperationManager.CreateOperation(null);
                threadStart.BeginInvoke(null, null);
                ret = true;
            }
            // False when a run is already in progress; in that case nothing starts and the earlier
            // run is unaffected.
            return ret;
        }

        private void StartThread()
        {
            // Stays null when every handler returns normally, which makes HasError false.
            Exception e = null;
            try
            {
                OnDoWork(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Caught rather than rethrown so Completed still fires; handlers after the one
                // that threw do not run.
                e = ex;
            }
            var completedArgs = new SimpleBackgroundWorkerCompletedEventArgs(e);
            asyncOperation.PostOperationCompleted(operationCompleted, completedArgs);
        }

        /// <summary>
        /// Occurs when an operation is completed.
        /// </summary>
        public event EventHandler<SimpleBackgroundWorkerCompletedEventArgs> Completed
        {
            add
            {
                // Reads the list, builds a combined one, and installs it only if the field still
                // holds what was read. If another thread changed it meanwhile, CompareExchange
                // returns the newer list and the loop retries on it, so concurrent subscriptions
                // are not lost.
                EventHandler<SimpleBackgroundWorkerCompletedEventArgs> initialHandler = completed;
                EventHandler<SimpleBackgroundWorkerCompletedEventArgs> comparandHandler;

                do
                {
                    comparandHandler = initialHandler;
                    EventHandler<SimpleBackgroundWorkerCompletedEventArgs> combinedHandler = (EventHandler<SimpleBackgroundWorkerCompletedEventArgs>)Delegate.Combine(comparandHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref completed, combinedHandler, comparandHandler);
                } while (initialHandler != comparandHandler);
            }
            remove
            {
                // Same retry loop using Delegate.Remove; removing a handler that was never added
                // leaves the list unchanged.
                EventHandler<SimpleBackgroundWorkerCompletedEventArgs> initialHandler = completed;
                EventHandler<SimpleBackgroundWorkerCompletedEventArgs> comparandHandler;

                do
                {
                    comparandHandler = initialHandler;
                    EventHandler<SimpleBackgroundWorkerCompletedEventArgs> removedHandler = (EventHandler<SimpleBackgroundWorkerCompletedEventArgs>)Delegate.Remove(comparandHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref completed, removedHandler, comparandHandler);
                } while (initialHandler != comparandHandler);
            }
        }

        /// <summary>
        /// Occurs when StartAsync is called.
        /// </summary>
        public event EventHandler DoWork
        {
            add
            {
                EventHandler initialHandler = doWork;
                EventHandler comparandHandler;

                do
                {
                    comparandHandler = initialHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(comparandHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref doWork, combinedHandler, comparandHandler);
                } while (initialHandler != comparandHandler);
            }
            remove
            {
                EventHandler initialHandler = doWork;
                EventHandler comparandHandler;

                do
                {
                    comparandHandler = initialHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(comparandHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref doWork, removedHandler, comparandHandler);
                } while (initialHandler != comparandHandler);
            }
        }
    }
}

using System;

namespace GalsaVio.Threading
{
    /// <summary>
    /// Contains information about an asynchronous task that has completed.
    /// </summary>
    public sealed class SimpleBackgroundWorkerCompletedEventArgs :
        EventArgs
    {
        private Exception error;

        /// <summary>
        /// Null means the work finished without throwing.
        /// </summary>
        internal SimpleBackgroundWorkerCompletedEventArgs(Exception error)
        {
            this.error = error;
        }

        /// <summary>
        /// The exception that was generated, if any.
        /// </summary>
        public Exception Error
        {
            get { return error; }
        }

        /// <summary>
        /// Indicates whether an exception was generated.
        /// </summary>
        public Boolean HasError
        {
            get { return error != null; }
        }
    }
}

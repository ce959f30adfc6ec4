/*
 * Keeps one shared manager that builds the device collections once, either on the calling thread
 * through Load or on a background worker through LoadAsync. The state field moves from NotLoaded
 * to Loading to Loaded under loadLock. A Load call made while the worker is still running blocks
 * on that lock's monitor until the worker's finally block marks the load done and wakes it. The
 * Loaded event is raised once, and its subscribers are then dropped. Each collection getter calls
 * Load when its collection is still null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using GalsaVio.Collections.Generic;
using GalsaVio.Threading;
using Midi.Net.Interop;

namespace Midi.Net.Devices
{
    public sealed class MidiDeviceManager
    {
        /// <summary>
        /// Also returned by MidiInput.GetErrorText when the native lookup of an error message
        /// fails.
        /// </summary>
        internal const string ErrorGettingErrorText = "Ironically, there was an error getting the error message!";

        /// <summary>
        /// Guards loadedState and asyncLoader. It is also the monitor that Load waits on and that
        /// the worker pulses.
        /// </summary>
        private readonly object loadLock = new object();
        /// <summary>
        /// Set only while an asynchronous load is pending; OnLoaded clears it. Load's wait loop
        /// keys off it, so a synchronous load never waits.
        /// </summary>
        private SimpleBackgroundWorker asyncLoader;
        private MidiDeviceManager.LoadedState loadedState;
        private MidiDeviceCollection devices;
        private MidiInputCollection inputs;
        private MidiOutputCollection outputs;

        /// <summary>
        /// Raised at most once per manager, because OnLoaded drops every subscriber after raising
        /// it. A handler added after loading never runs.
        /// </summary>
        public event EventHandler Loaded;

        private MidiDeviceManager()
        {
        }

        public MidiDeviceCollection Devices
        {
            get
            {
                // Each collection loads on first access. A read during an async load waits for
                // that load to finish.
                if (devices == null)
                {
                    Load();
                }
                return devices;
            }
        }

        /// <summary>
        /// The one instance, created by the nested holder class the first time this property is
        /// read.
        /// </summary>
        public static MidiDeviceManager Manager
        {
            get { return InstanceHolder.Instance; }
        }

        public MidiInputCollection Inputs
        {
            get
            {
                if (inputs == null)
                {
                    Load();
                }
                return inputs;
            }
        }

        public MidiOutputCollection Outputs
        {
            get
            {
                if (outputs == null)
                {
                    Load();
                }
                return outputs;
            }
        }

        /// <summary>
        /// Runs when the worker completes and raises Loaded with the worker's completion arguments
        /// in place of EventArgs.Empty.
        /// </summary>
        private void AsyncLoaderCompleted(object sender, SimpleBackgroundWorkerCompletedEventArgs e)
        {
            this.OnLoaded(e);
        }

        /// <summary>
        /// Runs on the worker. The finally block sets Loaded and wakes every waiter even if DoLoad
        /// throws, so a blocked Load call is always released.
        /// </summary>
        private void AsyncLoaderDoWork(object sender, EventArgs e)
        {
            try
            {
                this.DoLoad();
            }
            finally
            {
                lock (loadLock)
                {
                    this.loadedState = LoadedState.Loaded;
                    Monitor.PulseAll(loadLock);
                }
            }
        }

        /// <summary>
        /// Closes nothing and triggers no load if the collections were never built; otherwise calls
        /// Close on every device in the combined collection.
        /// </summary>
        public void CloseAll()
        {
            if (devices != null)
            {
                foreach (IMidiDevice device in devices)
                {
                    device.Close();
                }
            }
        }

        /// <summary>
        /// Replaces all three collections. Constructing a collection enumerates the installed
        /// drivers, as MidiInputCollection shows.
        /// </summary>
        private void DoLoad()
        {
            inputs = new MidiInputCollection();
            outputs = new MidiOutputCollection();
            devices = new MidiDeviceCollection();
        }

        /// <summary>
        /// The first caller loads synchronously and raises Loaded on its own thread while still
        /// holding loadLock. A caller arriving during an async load waits for it. Once the state is
        /// Loaded, the call returns at once.
        /// </summary>
        public void Load()
        {
            lock (loadLock)
            {
                if (loadedState == LoadedState.NotLoaded)
                {
                    this.loadedState = LoadedState.Loading;
                    DoLoad();
                    OnLoaded(EventArgs.Empty);
                }
                // Monitor.Wait releases loadLock so the worker's finally block can take it. The
                // loop re-checks the state after every wake-up.
                while (loadedState == LoadedState.Loading && asyncLoader != null)
                {
                    Monitor.Wait(loadLock);
                }
            }
        }

        /// <summary>
        /// Does nothing if a load is already running or finished, so repeated calls start at most
        /// one worker.
        /// </summary>
        public void LoadAsync()
        {
            lock (loadLock)
            {
                if (loadedState == LoadedState.NotLoaded)
                {
                    this.loadedState = LoadedState.Loading;
                    this.asyncLoader = new SimpleBackgroundWorker();
                    // Both handlers are attached before StartAsync, so the worker cannot finish
                    // before they are in place.
                    this.asyncLoader.Completed += new EventHandler<SimpleBackgroundWorkerCompletedEventArgs>(this.AsyncLoaderCompleted);
                    this.asyncLoader.DoWork += new EventHandler(this.AsyncLoaderDoWork);
                    this.asyncLoader.StartAsync();
                }
            }
        }

        /// <summary>
        /// Returns the shared instance only after its collections are loaded, blocking if an async
        /// load is in progress.
        /// </summary>
        public static MidiDeviceManager LoadManager()
        {
            var manager = Manager;
            manager.Load();
            return manager;
        }

        /// <summary>
        /// Marks the load finished, raises Loaded from a snapshot of the handler, then detaches all
        /// subscribers and drops the worker reference.
        /// </summary>
        private void OnLoaded(EventArgs e)
        {
            this.loadedState = MidiDeviceManager.LoadedState.Loaded;
            var handler = Loaded;
            if (handler != null)
            {
                handler(this, e);
            }
            this.Loaded = null;
            if (this.asyncLoader != null)
            {
                this.asyncLoader = null;
            }
        }

        private enum LoadedState
        {
            NotLoaded,
            Loading,
            Loaded,
        }

        /// <summary>
        /// The empty static constructor makes the runtime initialize instance on first use of this
        /// class rather than at an earlier point of its choosing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        private class InstanceHolder
        {
            internal static readonly MidiDeviceManager instance = new MidiDeviceManager();

            static InstanceHolder()
            {
            }

            [SuppressMessage("Microsoft.Security", "CA1801:ReviewUnusedParameters")]
            private InstanceHolder()
            {
            }

            public static MidiDeviceManager Instance
            {
                get { return InstanceHolder.instance; }
            }
        }
    }
}

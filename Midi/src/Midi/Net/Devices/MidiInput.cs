/*
 * Wraps one Windows multimedia MIDI input device, chosen by its index, around the midiIn API. Open
 * obtains a handle bound to Callback. Record starts input and queues prepared buffers for system
 * exclusive data. The driver then calls Callback with short messages, which become events, and
 * with filled buffers, which are collected into SysEx messages and replaced by fresh ones. Stop
 * and Close reset the device; the reset makes the driver hand every queued buffer back. When Close
 * meets buffers still queued, the actual close waits until the last one returns. handleLock is
 * always taken before recordingLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Permissions;
using System.Text;
using Midi.Net.Interop;
using Midi.Net.Interop.Structures;
using Midi.Net.Messages;
using Midi.Net.Messages.SystemCommon;

namespace Midi.Net.Devices
{
    public sealed class MidiInput : IComparable, IComparable<MidiInput>, IDisposable, IEquatable<MidiInput>, IMidiDevice
    {
        /// <summary>
        /// Size in bytes of each SysEx buffer, and the starting capacity of the SysEx cache.
        /// </summary>
        private const int BufferSize = 1024;
        /// <summary>
        /// Number of buffers queued by Record. Each buffer returned while recording is replaced, so
        /// up to this many stay with the driver.
        /// </summary>
        private const int NumberOfBuffers = 8;
        /// <summary>
        /// The flags passed to midiInOpen: call the callback delegate, and also send MIM_MOREDATA.
        /// </summary>
        private const int OpenFlags = NativeMethods.CALLBACK_FUNCTION | NativeMethods.MIDI_IO_STATUS;

        /// <summary>
        /// Guards handle, the buffers list and the callback's buffer handling. Dispose, Record and
        /// Stop all take it before recordingLock.
        /// </summary>
        private readonly object handleLock = new object();
        private readonly object recordingLock = new object();
        
        /// <summary>
        /// Buffers currently prepared and handed to the driver. One leaves the list only when the
        /// driver returns it and unpreparing succeeds.
        /// </summary>
        private List<MidiBuffer> buffers;
        /// <summary>
        /// Collects bytes from consecutive long-data buffers until they end in EndOfExclusive.
        /// </summary>
        private List<byte> cachedSysEx;
        /// <summary>
        /// Holds the delegate passed to midiInOpen. The field keeps it reachable, so the garbage
        /// collector cannot reclaim it while native code may still call it.
        /// </summary>
        private MidiInProc callback;
        /// <summary>
        /// Set when a close is requested while buffers are still queued; the callback then closes
        /// the device once the last buffer comes back.
        /// </summary>
        private bool closeOnNoBuffer;
        private Version driverVersion;
        private IntPtr handle;
        private int id;
        private bool isRecording;
        /// <summary>
        /// True from a reset until every buffer has come back; while set, returned buffers are not
        /// replaced.
        /// </summary>
        private bool isResetting;
        private int manufacturerId;
        private string name;
        private int productId;
        /// <summary>
        /// Tracks whether the finalizer is active. Dispose turns it off, and InternalOpen turns it
        /// back on so a reopened device is finalized again.
        /// </summary>
        private bool registeredForFinalize;

        public event EventHandler Closed;
        public event EventHandler<MidiMessageReceivedEventArgs> MidiMessageReceived;
        public event EventHandler Opened;
        public event EventHandler Stopped;
        public event EventHandler Recording;

        /// <summary>
        /// Only reads the device capabilities and does not open the device. If the query fails,
        /// Name and DriverVersion stay null and the ids stay zero.
        /// </summary>
        internal MidiInput(int id)
        {
            MIDIINCAPS caps;
            var result = NativeMethods.midiInGetDevCaps(id, out caps, MIDIINCAPS.Size);
            if (result == NativeMethods.MMSYSERR_NOERROR)
            {
                driverVersion = caps.DriverVersion;
                manufacturerId = caps.ManufacturerId;
                name = caps.Name;
                productId = caps.ProductId;
            }
            buffers = new List<MidiBuffer>(NumberOfBuffers);
            cachedSysEx = new List<byte>(BufferSize);
            callback = Callback;
            this.id = id;
            registeredForFinalize = true;
        }

        ~MidiInput()
        {
            Dispose(false);
        }

        /// <summary>
        /// Equal means same device index, so two instances for one index compare equal. Null equals
        /// only null.
        /// </summary>
        public static bool operator ==(MidiInput first, MidiInput other)
        {
            if (ReferenceEquals(first, other))
            {
                return true;
            }
            if (ReferenceEquals(null, first) || ReferenceEquals(null, other))
            {
                return false;
            }

            return first.id == other.id;
        }

        public static bool operator !=(MidiInput first, MidiInput other)
        {
            return !(first == other);
        }

        /// <summary>
        /// Null sorts before any instance. Ids compare as unsigned, so a negative id sorts after
        /// every non-negative one; for example, -1 acts as 4294967295.
        /// </summary>
        public static bool operator <(MidiInput first, MidiInput other)
        {
            if (ReferenceEquals(first, other))
            {
                return false;
            }
            if (ReferenceEquals(null, first))
            {
                return true;
            }
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return (uint)first.id < (uint)other.id;
        }

        public static bool operator >(MidiInput first, MidiInput other)
        {
            if (ReferenceEquals(first, other))
            {
                return false;
            }
            if (ReferenceEquals(null, first))
            {
                return false;
            }
            if (ReferenceEquals(null, other))
            {
                return true;
            }

            return (uint)first.id > (uint)other.id;
        }

        /// <summary>
        /// The &lt;= and &gt;= operators use the same null and unsigned rules as &lt; and &gt;, and
        /// are true for the same reference.
        /// </summary>
        public static bool operator <=(MidiInput first, MidiInput other)
        {
            if (ReferenceEquals(first, other))
            {
                return true;
            }
            if (ReferenceEquals(null, first))
            {
                return true;
            }
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return (uint)first.id <= (uint)other.id;
        }

        public static bool operator >=(MidiInput first, MidiInput other)
        {
            if (ReferenceEquals(first, other))
            {
                return true;
            }
            if (ReferenceEquals(null, first))
            {
                return false;
            }
            if (ReferenceEquals(null, other))
            {
                return true;
            }

            return (uint)first.id >= (uint)other.id;
        }

        MidiDeviceType IMidiDevice.DeviceType
        {
            get { return MidiDeviceType.Input; }
        }

        public Version DriverVersion
        {
            get { return driverVersion; }
        }

        public int Id
        {
            get { return id; }
        }

        public bool IsOpen
        {
            // Reads the handle under handleLock, so it cannot see a close or open halfway through.
            get { lock (handleLock) { return InternalGetIsOpen(); } }
        }

        public bool IsRecording
        {
            get { return isRecording; }
        }

        public int ManufacturerId
        {
            get { return manufacturerId; }
        }

        public string Name
        {
            get { return name; }
        }

        public int ProductId
        {
            get { return productId; }
        }

        /// <summary>
        /// Called by the driver, possibly on another thread. Short messages are raised without
        /// taking any lock, and only while recording. Buffer messages are handled under handleLock.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        private void Callback(IntPtr hMidiIn, int wMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2)
        {
            switch (wMsg)
            {
                case NativeMethods.MIM_CLOSE:
                    break;

                case NativeMethods.MIM_DATA:
                    if (isRecording)
                    {
                        // The packed message goes on to ToShortMessage, and the driver's dwParam2
                        // value is passed unchanged into the event arguments.
                        var message = (int)dwParam1;
                        // The status, the low byte of the packed message, is checked against
                        // IgnoredStatus. Any value found there drops the message before an event
                        // is raised.
                        if (!MidiMessageHelpers.IgnoredStatus.Contains((byte)(message & 0xFF)))
                        {
                            OnMidiMessageReceived(new MidiMessageReceivedEventArgs(
                                                                 MidiMessageHelpers.ToShortMessage(message), (int)dwParam2));
                        }
                    }
                    break;

                case NativeMethods.MIM_ERROR:
                    break;

                case NativeMethods.MIM_LONGDATA:
                case NativeMethods.MIM_LONGERROR:
                    // Record and Dispose change the buffers under handleLock too.
                    lock (handleLock)
                    {
                        // Finds the list entry that matches the header pointer in dwParam1. If
                        // none matches, nothing is unprepared or freed.
                        MidiBuffer buffer = null;
                        foreach (var x in buffers)
                        {
                            if (x == dwParam1)
                            {
                                buffer = x;
                            }
                        }
                        if (buffer != null)
                        {
                            // A buffer returned with MIM_LONGERROR is released without reading its
                            // bytes.
                            if (wMsg == NativeMethods.MIM_LONGDATA)
                            {
                                var data = buffer.GetData();
                                if (data.Length > 0)
                                {
                                    cachedSysEx.AddRange(data);
                                    // A message is raised only when more than two bytes are cached
                                    // and the last one is EndOfExclusive. For example, 1024 bytes
                                    // without the terminator followed by a 10-byte buffer ending
                                    // in it yield one 1034-byte message.
                                    if (cachedSysEx.Count > 2 && cachedSysEx[cachedSysEx.Count - 1] == SystemExclusive.EndOfExclusive)
                                    {
                                        OnMidiMessageReceived(new MidiMessageReceivedEventArgs(new SystemExclusive(cachedSysEx.ToArray()), (int)dwParam2));
                                        cachedSysEx = new List<byte>(BufferSize);
                                    }
                                }
                            }
                            // The buffer is removed and freed only if unpreparing succeeds;
                            // otherwise it stays in the list.
                            var result = NativeMethods.midiInUnprepareHeader(handle, dwParam1, MIDIHDR.Size);
                            if (result == NativeMethods.MMSYSERR_NOERROR)
                            {
                                buffers.Remove(buffer);
                                buffer.Free();
                            }
                        }

                        // No replacement is queued while closing or resetting, so the list drains
                        // to zero. If preparing or queuing the replacement fails, its memory is
                        // freed and one fewer buffer stays queued.
                        if (!(closeOnNoBuffer || isResetting))
                        {
                            var replacement = new MidiBuffer(BufferSize);
                            var address = replacement.Address;
                            if (NativeMethods.midiInPrepareHeader(handle, address, MIDIHDR.Size) == NativeMethods.MMSYSERR_NOERROR)
                            {
                                if (NativeMethods.midiInAddBuffer(handle, address, MIDIHDR.Size) == NativeMethods.MMSYSERR_NOERROR)
                                {
                                    buffers.Add(replacement);
                                }
                                else
                                {
                                    replacement.Free();
                                }
                            }
                            else
                            {
                                replacement.Free();
                            }
                        }

                        // Once every buffer is back, the reset counts as done, any partial SysEx
                        // is discarded, and a deferred close is carried out.
                        if (buffers.Count == 0)
                        {
                            isResetting = false;
                            if (cachedSysEx.Count > 0)
                            {
                                cachedSysEx = new List<byte>(BufferSize);
                            }
                            if (closeOnNoBuffer)
                            {
                                InternalClose();
                            }
                        }
                    }

                    break;

                case NativeMethods.MIM_MOREDATA:
                    break;

                case NativeMethods.MIM_OPEN:
                    break;
            }
        }

        /// <summary>
        /// The instance is not finished with: Open can reopen the device later and re-registers the
        /// finalizer.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as MidiInput);
        }

        /// <summary>
        /// Uses the same unsigned id order as the operators, and null sorts first.
        /// </summary>
        public int CompareTo(MidiInput other)
        {
            if (ReferenceEquals(null, other))
            {
                return 1; // This is greater than null.
            }

            return ((uint)id).CompareTo((uint)other.id);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // Cleared so that a later InternalOpen knows to re-register the finalizer.
            registeredForFinalize = false;
        }

        /// <summary>
        /// The finalizer and Dispose take this same path. If the device is closed, nothing happens.
        /// If it is open but not recording, it closes at once. If it is recording with buffers
        /// queued, it resets and leaves the close to the callback. If it is recording with no
        /// buffers, it closes only if the reset succeeds.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (handleLock)
            {
                if (InternalGetIsOpen())
                {
                    lock (recordingLock)
                    {
                        if (isRecording)
                        {
                            if (buffers.Count != 0)
                            {
                                closeOnNoBuffer = true;
                                InternalReset();
                            }
                            else if (InternalReset())
                            {
                                InternalClose();
                            }
                        }
                        else
                        {
                            InternalClose();
                        }
                    }
                }
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MidiInput);
        }

        public bool Equals(MidiInput other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return id.Equals(other.id);
        }

        /// <summary>
        /// Static and needs no open device. It returns the driver's text for a native result code,
        /// or the manager's fallback message if that lookup fails.
        /// </summary>
        public static string GetErrorText(int nativeResult)
        {
            var sb = new StringBuilder(NativeMethods.MAXERRORLENGTH);
            if (NativeMethods.midiInGetErrorText(nativeResult, sb, NativeMethods.MAXERRORLENGTH) == NativeMethods.MMSYSERR_NOERROR)
            {
                return sb.ToString();
            }
            return MidiDeviceManager.ErrorGettingErrorText;
        }

        /// <summary>
        /// The device index, so instances that are equal always hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return id;
        }

        /// <summary>
        /// Callers hold handleLock. The handle is cleared and Closed is raised only if midiInClose
        /// succeeds; after a failure the device still counts as open.
        /// </summary>
        private void InternalClose()
        {
            var result = NativeMethods.midiInClose(handle);
            if (result == NativeMethods.MMSYSERR_NOERROR)
            {
                handle = IntPtr.Zero;
                closeOnNoBuffer = false;
                OnClosed(EventArgs.Empty);
            }
        }

        private bool InternalGetIsOpen()
        {
            return handle != IntPtr.Zero;
        }

        /// <summary>
        /// Re-registers the finalizer before opening. It returns true if the device is already
        /// open, and midiInOpen writes the new handle straight into the field.
        /// </summary>
        private bool InternalOpen()
        {
            if (!registeredForFinalize)
            {
                GC.ReRegisterForFinalize(this);
                registeredForFinalize = true;
            }
            var result = false;
            if (!InternalGetIsOpen())
            {
                if (NativeMethods.midiInOpen(out handle, id, callback, IntPtr.Zero, OpenFlags) == NativeMethods.MMSYSERR_NOERROR)
                {
                    closeOnNoBuffer = false;
                    OnOpened(EventArgs.Empty);
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns true without calling the driver when not recording. isResetting is set before
        /// midiInReset so buffers returned during the reset are not requeued.
        /// </summary>
        private bool InternalReset()
        {
            var result = false;
            if (isRecording)
            {
                isResetting = true;
                var resetResult = NativeMethods.midiInReset(handle);
                if (resetResult == NativeMethods.MMSYSERR_NOERROR)
                {
                    isRecording = false;
                    OnStopped(EventArgs.Empty);
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        private void OnClosed(EventArgs e)
        {
            var temp = Closed;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        private void OnMidiMessageReceived(MidiMessageReceivedEventArgs e)
        {
            var temp = MidiMessageReceived;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        private void OnOpened(EventArgs e)
        {
            var temp = Opened;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        private void OnStopped(EventArgs e)
        {
            var temp = Stopped;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        private void OnRecording(EventArgs e)
        {
            var temp = Recording;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        public bool Open()
        {
            lock (handleLock)
            {
                return InternalOpen();
            }
        }

        /// <summary>
        /// Opens the device if needed, then starts input before queuing buffers. It returns true
        /// once input has started, however many buffers were queued; returns true at once if
        /// already recording.
        /// </summary>
        public bool Record()
        {
            var result = false;

            lock (handleLock)
            {
                if (InternalOpen())
                {
                    lock (recordingLock)
                    {
                        if (!isRecording)
                        {
                            var isStarted = NativeMethods.midiInStart(handle) == NativeMethods.MMSYSERR_NOERROR;
                            if (isStarted)
                            {
                                for (var i = 0; i < NumberOfBuffers; i++)
                                {
                                    var buffer = new MidiBuffer(BufferSize);
                                    var address = buffer.Address;
                                    var prepareResult = NativeMethods.midiInPrepareHeader(handle, address, MIDIHDR.Size);
                                    if (prepareResult == NativeMethods.MMSYSERR_NOERROR)
                                    {
                                        if (NativeMethods.midiInAddBuffer(handle, address, MIDIHDR.Size) ==
                                            NativeMethods.MMSYSERR_NOERROR)
                                        {
                                            buffers.Add(buffer);
                                        }
                                        else
                                        {
                                            buffer.Free();
                                        }
                                    }
                                    else
                                    {
                                        buffer.Free();
                                    }
                                }
                                closeOnNoBuffer = false;
                                // Short messages that arrive before this line are dropped, because
                                // the callback checks isRecording.
                                isRecording = true;
                                result = true;
                                OnRecording(EventArgs.Empty);
                            }
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true if the device is closed. Otherwise it resets without closing, and the
        /// queued buffers come back through the callback.
        /// </summary>
        public bool Stop()
        {
            var result = false;
            lock (handleLock)
            {
                if (InternalGetIsOpen())
                {
                    lock (recordingLock)
                    {
                        result = InternalReset();
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        public override string ToString()
        {
            // For example, "MIDI Input 0: " followed by the device name.
            return string.Format(CultureInfo.InvariantCulture, "MIDI Input {0}: {1}", id, name);
        }
    }
}

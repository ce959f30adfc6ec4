using System;
using System.Runtime.InteropServices;
using Midi.Net.Interop.Structures;
using Midi.Net.Messages.SystemCommon;

namespace Midi.Net.Devices
{
    /// <summary>
    /// One block of unmanaged memory holding a MIDIHDR followed by its data. The block must stay
    /// put while winmm holds the header, and must be freed once it has been unprepared.
    /// </summary>
    internal sealed class MidiBuffer
    {
        private IntPtr address;

        /// <summary>
        /// An empty buffer of size bytes, for an input to record into.
        /// </summary>
        internal MidiBuffer(int size)
        {
            address = Marshal.AllocHGlobal(MIDIHDR.Size + size);
            var header = new MIDIHDR
            {
                lpData = address + MIDIHDR.Size,
                dwBufferLength = size,
                dwReserved = new IntPtr[8]
            };
            Marshal.StructureToPtr(header, address, false);
        }

        /// <summary>
        /// A buffer holding the framed bytes of a system exclusive message, for an output to send.
        /// </summary>
        internal MidiBuffer(SystemExclusive message)
            : this(message.Count + 2)
        {
            var data = message.ToByteArray();
            Marshal.Copy(data, 0, address + MIDIHDR.Size, data.Length);
        }

        /// <summary>
        /// The address of the header, as handed to winmm and returned in its callbacks.
        /// </summary>
        internal IntPtr Address
        {
            get { return address; }
        }

        public static bool operator ==(MidiBuffer buffer, IntPtr header)
        {
            return buffer.address == header;
        }

        public static bool operator !=(MidiBuffer buffer, IntPtr header)
        {
            return !(buffer == header);
        }

        internal void Free()
        {
            Marshal.FreeHGlobal(address);
            address = IntPtr.Zero;
        }

        /// <summary>
        /// A copy of the bytes the driver recorded into the buffer.
        /// </summary>
        internal byte[] GetData()
        {
            var header = (MIDIHDR)Marshal.PtrToStructure(address, typeof(MIDIHDR));
            var data = new byte[header.dwBytesRecorded];
            Marshal.Copy(header.lpData, data, 0, data.Length);
            return data;
        }
    }
}

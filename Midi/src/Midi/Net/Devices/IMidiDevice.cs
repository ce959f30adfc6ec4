/*
 * Common contract for MIDI input and output devices. It covers identity and driver details, Open,
 * Close and Stop (Open and Stop return a bool), events named after those steps, ordering through
 * IComparable and cleanup through IDisposable.
 */
using System;

namespace Midi.Net.Devices
{
    public interface IMidiDevice : IComparable, IDisposable
    {
        event EventHandler Closed;

        event EventHandler Opened;

        event EventHandler Stopped;

        MidiDeviceType DeviceType { get; }

        Version DriverVersion { get; }

        int Id { get; }

        bool IsOpen { get; }

        int ManufacturerId { get; }

        string Name { get; }

        int ProductId { get; }

        void Close();

        bool Open();

        bool Stop();
    }
}

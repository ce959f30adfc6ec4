/*
 * Starts the MIDI test, waits for a key press, then closes every device the manager opened.
 */
using Midi.Net.Devices;

namespace Midi.Net.ConsoleTest
{
    class Program
    {
        static void Main(string[] args)
        {
            new Test().Run();
            System.Console.ReadKey();
            System.Console.Clear();
            System.Console.Write("Closing devices...");
            MidiDeviceManager.Manager.CloseAll();
        }
    }
}

/*
 * Loads MIDI devices asynchronously and, once the manager raises Loaded, starts recording on every
 * input and logs each message sent or received to the console. Run only subscribes and starts the
 * load, so all device work happens later inside the Loaded handler. That handler also sends a
 * General MIDI setup sequence to the second output when one exists. Each received message is
 * routed twice: once by its wire format (short or system exclusive) and once by its group (channel
 * voice, system common or real-time), each into its own handler.
 */
using System;
using Midi.Net.Devices;
using Midi.Net.Messages;
using Midi.Net.Messages.ChannelVoice;
using Midi.Net.Messages.SystemCommon;
using Midi.Net.Messages.SystemRealTime;

namespace Midi.Net.ConsoleTest
{
    class Test
    {
        public void Run()
        {
            System.Console.WriteLine("Loading MIDI devices...");
            // Subscribing before LoadAsync ensures the handler is attached before the load can
            // raise Loaded.
            MidiDeviceManager.Manager.Loaded += MidiDeviceManagerLoaded;
            MidiDeviceManager.Manager.LoadAsync();
        }

        private void MidiDeviceManagerLoaded(object sender, EventArgs e)
        {
            System.Console.WriteLine("MIDI devices loaded");
            foreach(MidiInput input in MidiDeviceManager.Manager.Inputs)
            {
                // The handler is attached before Record so the first incoming messages are not
                // missed.
                input.MidiMessageReceived += MidiMessageReceived;
                input.Record();
            }
            foreach (MidiOutput output in MidiDeviceManager.Manager.Outputs)
            {
                output.MidiMessageSent += MidiMessageSent;
            }

            // Index 1 selects the second output; the guard below skips the setup when fewer than
            // two outputs exist.
            int outputNumber = 1;

            if(MidiDeviceManager.Manager.Outputs.Count > outputNumber)
            {
                // General MIDI on, bank select and program change are sent in this order on
                // channel 0, since General MIDI on resets the program and a bank select takes
                // effect at the next program change; each send also raises MidiMessageSent and is
                // logged.
                MidiDeviceManager.Manager.Outputs[outputNumber].Send(SystemExclusive.GeneralMidiOn);
                MidiDeviceManager.Manager.Outputs[outputNumber].Send(HighResolutionController.BankSelect(0, 0));
                MidiDeviceManager.Manager.Outputs[outputNumber].Send(new ProgramChange(0, GeneralMidiLevel1Instrument.AcousticPiano));
            }
        }

        private void MidiMessageSent(object sender, MidiMessageSentEventArgs e)
        {
            // Arrow direction distinguishes sent (->) from received (<-) lines in the log.
            System.Console.WriteLine($"{sender} -> {e}");
        }

        private void MidiMessageReceived(object sender, MidiMessageReceivedEventArgs e)
        {
            System.Console.WriteLine($"{sender} <- {e}");
            
            IMidiMessage message = e.MidiMessage;

            // A null message is still logged above but is not routed to any handler.
            if (message != null)
            {
                switch (message.MidiMessageType)
                {
                    case MidiMessageType.ShortMessage:
                        // The cast relies on the type tag matching the object's interface; a
                        // mismatch would throw InvalidCastException.
                        ShortMessageReceived((IShortMessage)message);
                        break;
                    case MidiMessageType.SystemExclusive:
                        SystemExclusiveReceived((SystemExclusive)message);
                        break;
                }

                // This switch is independent of the first, so one message can reach two handlers,
                // such as a short message that is also channel voice.
                switch (message.MidiMessageGroupType)
                {
                    case MidiMessageGroupType.ChannelVoice:
                        ChannelVoiceReceived((IChannelVoice)message);
                        break;
                    case MidiMessageGroupType.SystemCommon:
                        SystemCommonReceived((ISystemCommon)message);
                        break;
                    case MidiMessageGroupType.SystemRealTime:
                        SystemRealTimeReceived((ISystemRealTime)message);
                        break;
                }
            }
        }

        private void ShortMessageReceived(IShortMessage message)
        {
            MidiShortMessageType type = message.ShortMessageType;

            // Only NoteOff has a case, and it takes no action; other types match nothing.
            switch(type)
            {
                case MidiShortMessageType.NoteOff:
                    break;
            }
        }

        private void SystemExclusiveReceived(SystemExclusive message)
        {

        }

        private void ChannelVoiceReceived(IChannelVoice message)
        {

        }

        private void SystemCommonReceived(ISystemCommon message)
        {

        }

        private void SystemRealTimeReceived(ISystemRealTime message)
        {

        }
    }
}

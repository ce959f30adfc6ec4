/*
 * Carries an IMidiMessage through its base class, adding no members of its own; its constructor is
 * internal, so only this assembly can create it.
 */
using Midi.Net.Messages;

namespace Midi.Net
{
    public sealed class MidiMessageSentEventArgs : MidiMessageEventArgs
    {
        internal MidiMessageSentEventArgs(IMidiMessage message)
            : base(message)
        {
        }
    }
}

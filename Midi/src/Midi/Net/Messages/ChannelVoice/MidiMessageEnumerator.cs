/*
 * Hands out, in order, the control changes read from a struct's First, Second and later
 * properties. Each internal constructor takes a different number of parts: two, two, six or four.
 * All of them funnel into the private params constructor, which stores the array.
 */
using System.Collections;
using System.Collections.Generic;

namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// Enumerates the control changes that make up a multi-message struct, First to last, from a
    /// copy taken when the enumerator is made.
    /// </summary>
    internal sealed class MidiMessageEnumerator : IEnumerator<IMidiMessage>
    {
        private readonly IMidiMessage[] messages;
        /// <summary>
        /// Starting at -1 places the enumerator before the first message, so Current is valid only
        /// after MoveNext returns true.
        /// </summary>
        private int index = -1;

        internal MidiMessageEnumerator(HighResolutionController controller)
            : this(controller.First, controller.Second)
        {
        }

        internal MidiMessageEnumerator(MidiMode mode)
            : this(mode.First, mode.Second)
        {
        }

        internal MidiMessageEnumerator(RPN rpn)
            : this(rpn.First, rpn.Second, rpn.Third, rpn.Fourth, rpn.Fifth, rpn.Sixth)
        {
        }

        internal MidiMessageEnumerator(NRPN nrpn)
            : this(nrpn.First, nrpn.Second, nrpn.Third, nrpn.Fourth)
        {
        }

        private MidiMessageEnumerator(params IMidiMessage[] messages)
        {
            this.messages = messages;
        }

        public IMidiMessage Current
        {
            get { return messages[index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            // index stops growing at Length. Repeated MoveNext calls after the end keep returning
            // false and never push index further.
            if (index < messages.Length)
            {
                index++;
            }
            return index < messages.Length;
        }

        public void Reset()
        {
            // Reset only moves index back. The array is unchanged, so a second pass yields the
            // same messages.
            index = -1;
        }
    }
}

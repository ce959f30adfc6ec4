/*
 * Holds a Note On as three masked fields and turns them into a three-byte array or a packed int:
 * status in byte 0, note in byte 1, velocity in byte 2. The internal constructor unpacks that int
 * again. Equality compares the three fields, and the hash is the packed int, so equal messages
 * hash alike. ToString names the note through MidiNote, or through GeneralMidiLevel1PercussionKey
 * on the percussion channel.
 */
using System;
using System.Globalization;
using Midi.Net.Devices;

namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// Note on message; a velocity of 0 releases the note, as a note off does. Channel is 0 to 15,
    /// note and velocity are 0 to 127, and out-of-range bits are masked off.
    /// </summary>
    public struct NoteOn : IChannelVoice, IShortMessage, IMidiMessage, IEquatable<NoteOn>
    {
        /// <summary>
        /// This is the status with the channel bits at zero. ORing in a channel 0 to 15 gives 0x90
        /// to 0x9F.
        /// </summary>
        internal const byte BaseValue = 0x90;

        private byte channel;
        private byte noteNumber;
        private byte velocity;

        /// <summary>
        /// The enum value becomes the note number and is masked like any other byte.
        /// </summary>
        public NoteOn(byte channel, MidiNote note, byte velocity)
            : this(channel, (byte)note, velocity)
        {

        }

        /// <summary>
        /// Percussion keys are note numbers 35 to 81, so the cast keeps their values unchanged.
        /// </summary>
        public NoteOn(byte channel, GeneralMidiLevel1PercussionKey percussionKey, byte velocity)
            : this(channel, (byte)percussionKey, velocity)
        {

        }

        public NoteOn(byte channel, byte noteNumber, byte velocity)
        {
            // The masks keep each field within its bits. Channel 17 (0x11) becomes 1, and note 200
            // (0xC8) becomes 72 (0x48).
            channel &= 0xF;
            noteNumber &= 0x7F;
            velocity &= 0x7F;
            this.channel = channel;
            this.noteNumber = noteNumber;
            this.velocity = velocity;
        }

        /// <summary>
        /// This reverses ToInt32. data &amp; 0xF takes the channel from byte 0 (0x92 gives 2), and
        /// bytes 1 and 2 give the note and the velocity. The upper four bits of byte 0 are dropped,
        /// so the caller must already know the data is a Note On.
        /// </summary>
        internal NoteOn(int data)
            : this((byte)(data & 0xF), (byte)((data >> 8) & 0x7F), (byte)((data >> 16) & 0x7F))
        {
        }

        public static bool operator ==(NoteOn first, NoteOn other)
        {
            return first.channel == other.channel && first.noteNumber == other.noteNumber && first.velocity == other.velocity;
        }

        public static bool operator !=(NoteOn first, NoteOn other)
        {
            return !(first == other);
        }

        public byte Channel
        {
            get { return this.channel; }
        }

        /// <summary>
        /// This reinterprets the same note number as a drum key. It names a member only for values
        /// 35 to 81.
        /// </summary>
        public GeneralMidiLevel1PercussionKey PercussionKey
        {
            get { return (GeneralMidiLevel1PercussionKey)this.noteNumber; }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get { return MidiMessageGroupType.ChannelVoice; }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get { return MidiMessageType.ShortMessage; }
        }

        public MidiNote Note
        {
            get { return (MidiNote)this.noteNumber; }
        }

        public byte NoteNumber
        {
            get { return this.noteNumber; }
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get { return MidiShortMessageType.NoteOn; }
        }

        public byte Velocity
        {
            get { return this.velocity; }
        }

        public override bool Equals(object obj)
        {
            return obj is NoteOn && Equals((NoteOn)obj);
        }

        public bool Equals(NoteOn other)
        {
            return this.channel == other.channel && this.noteNumber == other.noteNumber && this.velocity == other.velocity;
        }

        public override int GetHashCode()
        {
            // The packed int differs for every combination of channel, note and velocity, so two
            // unequal NoteOns never share a hash.
            return ((IShortMessage)this).ToInt32();
        }

        byte[] IMidiMessage.ToByteArray()
        {
            // The bytes come out in wire order: status with channel, then note, then velocity.
            return new[] { (byte)(BaseValue | this.channel), this.noteNumber, this.velocity };
        }

        int IShortMessage.ToInt32()
        {
            // For example, channel 2, note 60 and velocity 64 pack as 0x403C92.
            return BaseValue | this.channel | (this.noteNumber << 8) | (this.velocity << 16);
        }

        public override string ToString()
        {
            // Only the percussion channel shows the note as a drum key. Every other channel shows
            // it as a MidiNote.
            if (this.channel != MidiMessageConstants.DefaultPercussionChannel)
            {
                return string.Format(CultureInfo.InvariantCulture, "Note On - Channel: {0}, Note: {1}, Velocity: {2}", this.Channel, this.Note, this.Velocity);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "Note On - Channel: {0}, Key: {1}, Velocity: {2}", this.Channel, this.PercussionKey, this.Velocity);
            }
        }
    }
}

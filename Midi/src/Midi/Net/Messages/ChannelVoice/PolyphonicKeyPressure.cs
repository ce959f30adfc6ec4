/*
 * Represents a polyphonic key pressure message as a channel, a note number and a pressure, each
 * masked into range. It converts to three bytes, or to an int with the status in bits 0-7, the
 * note in bits 8-15 and the pressure in bits 16-23. The internal int constructor reverses that
 * packing for ToShortMessage. The same stored number can be read back either as a MidiNote or as a
 * percussion key, and ToString chooses between them by channel.
 */
using Midi.Net.Interop;
using System;
using System.Globalization;

namespace Midi.Net.Messages.ChannelVoice
{
    public struct PolyphonicKeyPressure
        : IChannelVoice, IEquatable<PolyphonicKeyPressure>
    {
        internal const byte BaseValue = 0xA0;

        private byte channel;

        private byte noteNumber;

        private byte pressure;

        /// <summary>
        /// Both enum overloads cast to the note byte, which the main constructor then masks to 7
        /// bits.
        /// </summary>
        public PolyphonicKeyPressure(
            byte channel,
            MidiNote note,
            byte pressure)
            : this(channel, (byte) note, pressure)
        {
        }

        public PolyphonicKeyPressure(
            byte channel,
            GeneralMidiLevel1PercussionKey percussionKey,
            byte pressure)
            : this(channel, (byte) percussionKey, pressure)
        {
        }

        public PolyphonicKeyPressure(
            byte channel,
            byte noteNumber,
            byte pressure)
        {
            // Values are masked instead of rejected: channel 17 becomes 1, note 200 becomes 72 and
            // pressure 255 becomes 127.
            channel &= 0x0F;

            noteNumber &= 0x7F;

            pressure &= 0x7F;

            this.channel = channel;

            this.noteNumber = noteNumber;

            this.pressure = pressure;
        }

        /// <summary>
        /// Only the low nibble is read as the channel, so the 0xA status nibble is dropped; 7 bits
        /// are taken from each of the second and third bytes.
        /// </summary>
        internal PolyphonicKeyPressure(int data)
            : this(
            (byte) (data & 0xF),
            (byte) (data >> 8 & 0x7F),
            (byte) (data >> 16 & 0x7F))
        {
        }

        public static bool operator ==(
            PolyphonicKeyPressure first,
            PolyphonicKeyPressure other)
        {
            return first.channel == other.channel &&
                first.noteNumber == other.noteNumber &&
                first.pressure == other.pressure;
        }

        public static bool operator !=(
            PolyphonicKeyPressure first,
            PolyphonicKeyPressure other)
        {
            return (first == other) == false;
        }

        public byte Channel
        {
            get
            {
                return channel;
            }
        }

        /// <summary>
        /// Casts the same stored number that Note does; no check ties it to the channel.
        /// </summary>
        public GeneralMidiLevel1PercussionKey PercussionKey
        {
            get
            {
                return (GeneralMidiLevel1PercussionKey) noteNumber;
            }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get
            {
                return MidiMessageGroupType.ChannelVoice;
            }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get
            {
                return MidiMessageType.ShortMessage;
            }
        }

        public MidiNote Note
        {
            get
            {
                return (MidiNote) noteNumber;
            }
        }

        public byte NoteNumber
        {
            get
            {
                return noteNumber;
            }
        }

        public byte Pressure
        {
            get
            {
                return pressure;
            }
        }

        MidiShortMessageType IShortMessage.ShortMessageType
        {
            get
            {
                return MidiShortMessageType.PolyphonicKeyPressure;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is PolyphonicKeyPressure &&
                Equals((PolyphonicKeyPressure) obj);
        }

        public bool Equals(PolyphonicKeyPressure other)
        {
            return channel == other.channel &&
                noteNumber == other.noteNumber &&
                pressure == other.pressure;
        }

        public override int GetHashCode()
        {
            // Equal messages pack to equal ints, so the hash agrees with Equals.
            return ((IShortMessage) this).ToInt32();
        }

        public PolyphonicKeyPressure GetZero()
        {
            // Keeps the channel and note and sets the pressure to zero.
            return new PolyphonicKeyPressure(channel, noteNumber, (byte) 0x00);
        }

        byte[] IMidiMessage.ToByteArray()
        {
            byte[] data = new byte[3];

            data[0] = (byte) (BaseValue | channel);

            data[1] = noteNumber;

            data[2] = pressure;

            return data;
        }

        int IShortMessage.ToInt32()
        {
            // Channel 9, note 38 and pressure 64 pack to 0xA9 | 0x2600 | 0x400000 = 0x4026A9.
            return BaseValue | channel |
                noteNumber << 8 | pressure << 16;
        }

        public override string ToString()
        {
            // A message on MidiMessageConstants.DefaultPercussionChannel prints the percussion key
            // name; every other channel prints the note.
            if (channel != MidiMessageConstants.DefaultPercussionChannel)
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "Polyphonic Key Pressure - Channel: {0}, Note: {1}, Pressure: {2}",
                    Channel, Note, Pressure);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "Polyphonic Key Pressure - Channel: {0}, Key: {1}, Pressure: {2}",
                    Channel, PercussionKey, Pressure);
            }
        }
    }
}

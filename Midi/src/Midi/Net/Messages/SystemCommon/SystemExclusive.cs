/*
 * Holds the body of a system exclusive message, meaning the bytes between the 0xF0 start and the
 * 0xF7 end. The framing is added only when converting to bytes or text. The constructor keeps only
 * 7-bit bytes, so the stored body never contains a status byte. The static factories each emit the
 * non-realtime or realtime id, a device id masked to 7 bits, sub-ids, and any 14-bit value split
 * into LSB then MSB. The three General MIDI messages are built once and shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Midi.Net.Messages.SystemCommon
{
    public sealed class SystemExclusive
        : IEnumerable<byte>, ISystemCommon
    {
        public const byte DeviceControl = 0x04;
        public const byte AllDevices = 0x7F;

        /// <summary>
        /// Set in the static constructor and shared by every caller; callers get read access only,
        /// through the indexer and the enumerator.
        /// </summary>
        public static readonly SystemExclusive GeneralMidiOn;
        public static readonly SystemExclusive GeneralMidiOff;
        public static readonly SystemExclusive GeneralMidi2On;

        public const byte GeneralInformation = 0x06;

        private const byte GeneralMidi = 0x09;

        private const byte GlobalParameterControl = 0x05;

        private const byte IdentityRequestByte = 0x01;

        private const byte MasterVolumeByte = 0x01;

        private const byte MasterCourseTuningByte = 0x04;

        private const byte MasterFineTuningByte = 0x03;

        public const byte NonCommercialManufacturerId = 0x7D;

        public const byte NonRealtime = 0x7E;

        public const byte Realtime = 0x7F;

        public const byte StartOfExclusive = 0xF0;

        public const byte EndOfExclusive = 0xF7;

        /// <summary>
        /// Body bytes only; never null, since both constructor paths assign it.
        /// </summary>
        private List<byte> list;

        public SystemExclusive(params byte[] data)
        {
            // Null gives an empty body.
            if (data == null)
            {
                list = new List<byte>(0);

                return;
            }

            list = new List<byte>(data.Length);

            // Any byte above 0x7F is dropped, not masked: (0xF0, 0x7E, 0x90, 0x01) stores 7E 01,
            // so passing framing bytes in does not duplicate them.
            foreach (byte item in data)
            {
                if (item <= AllDevices)
                {
                    list.Add(item);
                }
            }

            // Capacity starts at the input length and is trimmed after filtering has removed
            // bytes.
            list.TrimExcess();
        }

        public byte this[int index]
        {
            get
            {
                return list[index];
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        MidiMessageGroupType IMidiMessage.MidiMessageGroupType
        {
            get
            {
                return MidiMessageGroupType.SystemCommon;
            }
        }

        MidiMessageType IMidiMessage.MidiMessageType
        {
            get
            {
                return MidiMessageType.SystemExclusive;
            }
        }

        static SystemExclusive()
        {
            GeneralMidiOn = new SystemExclusive(
                NonRealtime,
                AllDevices,
                GeneralMidi,
                (byte) GeneralMidiModeMessage.GeneralMidiOn);

            GeneralMidiOff = new SystemExclusive(
                NonRealtime,
                AllDevices,
                GeneralMidi,
                (byte) GeneralMidiModeMessage.GeneralMidiOff);

            GeneralMidi2On = new SystemExclusive(
                NonRealtime,
                AllDevices,
                GeneralMidi,
                (byte) GeneralMidiModeMessage.GeneralMidi2On);
        }

        public IEnumerator<byte> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public byte[] ToByteArray()
        {
            // An empty body still yields F0 F7; the copy starts at index 1 so the framing bytes
            // fit on either side.
            byte[] data = new byte[list.Count + 2];

            data[0] = StartOfExclusive;

            list.CopyTo(data, 1);

            data[data.Length - 1] = EndOfExclusive;

            return data;
        }

        public override string ToString()
        {
            // Prints the bytes as two-digit hex, 16 per line, framing included; IdentityRequest()
            // gives "F0 7E 7F 06 01 F7".
            const int LineLength = 16;

            int total = list.Count + 2;
            int totallines = total / LineLength;

            if ((total % LineLength) > 0)
            {
                totallines++;
            }

            // This is the exact length, used as a capacity hint: three characters per byte, minus
            // one missing space at the start of each line, plus a newline between lines. For 6
            // bytes that is 18 - 1 = 17.
            int capacity = (total * 3) + (Environment.NewLine.Length * (totallines - 1)) - totallines;

            StringBuilder builder = new StringBuilder(capacity);

            builder.AppendFormat("{0:X2}", StartOfExclusive);

            // Counts the items already on the current line; the start byte fills the first slot.
            int currentline = 1;

            foreach (byte number in list)
            {
                // A full line is closed before the next byte, which then starts the new line
                // without a leading space.
                if (currentline >= LineLength)
                {
                    builder.Append(Environment.NewLine);

                    currentline = 0;
                }

                currentline++;

                if (currentline == 1)
                {
                    builder.AppendFormat("{0:X2}", number);
                }
                else
                {
                    builder.AppendFormat(" {0:X2}", number);
                }
            }

            // If the last line already holds 16 items, the end byte goes on a line of its own.
            if (currentline >= LineLength)
            {
                builder.AppendFormat("{0}{1:X2}", Environment.NewLine, EndOfExclusive);
            }
            else
            {
                builder.AppendFormat(" {0:X2}", EndOfExclusive);
            }

            return builder.ToString();
        }

        public static SystemExclusive IdentityRequest()
        {
            // Addresses every device through the 0x7F id.
            return IdentityRequest(AllDevices);
        }

        public static SystemExclusive IdentityRequest(byte deviceId)
        {
            deviceId &= AllDevices;

            return new SystemExclusive(
                NonRealtime,
                deviceId,
                GeneralInformation,
                IdentityRequestByte);
        }

        public static SystemExclusive MasterVolume(short volume)
        {
            return MasterVolume(AllDevices, volume);
        }

        public static SystemExclusive MasterVolume(byte deviceId, short volume)
        {
            deviceId &= AllDevices;

            // Splits the value into two 7-bit bytes, LSB first: 16383 gives 7F 7F and 8192 gives
            // 00 40. Bits above 14 are dropped.
            byte lsb = (byte) (volume & AllDevices);
            byte msb = (byte) ((volume >> 7) & AllDevices);

            return new SystemExclusive(
                Realtime,
                deviceId,
                DeviceControl,
                MasterVolumeByte,
                lsb,
                msb);
        }

        public static SystemExclusive MasterFineTuningConcert()
        {
            // 8192 splits to an LSB of 0x00 and an MSB of 0x40, the middle of the 14-bit range.
            short value = 8192; // 440 Hz

            return MasterFineTuning(value);
        }

        public static SystemExclusive MasterFineTuning(short value)
        {
            return MasterFineTuning(AllDevices, value);
        }

        public static SystemExclusive MasterFineTuning(byte deviceId, short value)
        {
            deviceId &= AllDevices;

            byte lsb = (byte) (value & AllDevices);
            byte msb = (byte) ((value >> 7) & AllDevices);

            return new SystemExclusive(
                Realtime,
                deviceId,
                DeviceControl,
                MasterFineTuningByte,
                lsb,
                msb);
        }

        public static SystemExclusive MasterCourseTuningConcert()
        {
            // 0x40 is the middle of the 7-bit range and is sent as the MSB.
            byte value = 0x40;

            return MasterCourseTuning(AllDevices, value);
        }

        public static SystemExclusive MasterCourseTuning(byte value)
        {
            return MasterCourseTuning(AllDevices, value);
        }

        public static SystemExclusive MasterCourseTuning(byte deviceId, byte value)
        {
            deviceId &= AllDevices;
            // Only the MSB carries the value; the LSB is always zero.
            value &= AllDevices;

            return new SystemExclusive(
                Realtime,
                deviceId,
                DeviceControl,
                MasterCourseTuningByte,
                0x00,
                value);
        }

        public static SystemExclusive MidiTimeCodeFullFrame(
            MidiTimeCode midiTimeCode)
        {
            // Leaves all encoding to the time code value.
            return midiTimeCode.ToSystemExclusive();
        }
    }
}

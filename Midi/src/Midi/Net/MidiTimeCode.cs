using Midi.Net.Messages.SystemCommon;

namespace Midi.Net
{
    /// <summary>
    /// A time code position, in hours, minutes, seconds and frames at an SMPTE frame rate.
    /// </summary>
    public struct MidiTimeCode
    {
        private byte hours;
        private byte minutes;
        private byte seconds;
        private byte frames;
        private SmpteRate rate;

        /// <summary>
        /// Each field keeps the bits its data byte has room for: 5 for hours and frames, 6 for
        /// minutes and seconds.
        /// </summary>
        public MidiTimeCode(SmpteRate rate, byte hours, byte minutes, byte seconds, byte frames)
        {
            this.rate = (SmpteRate)((int)rate & 0x03);
            this.hours = (byte)(hours & 0x1F);
            this.minutes = (byte)(minutes & 0x3F);
            this.seconds = (byte)(seconds & 0x3F);
            this.frames = (byte)(frames & 0x1F);
        }

        /// <summary>
        /// The full-frame message F0 7F 7F 01 01 hr mn sc fr F7, where hr carries the rate in bits 5
        /// and 6 above the hours.
        /// </summary>
        public SystemExclusive ToSystemExclusive()
        {
            return new SystemExclusive(
                SystemExclusive.Realtime,
                SystemExclusive.AllDevices,
                0x01,
                0x01,
                (byte)((int)rate << 5 | hours),
                minutes,
                seconds,
                frames);
        }
    }
}

namespace Midi.Net.Devices
{
    /// <summary>
    /// The volume of an output as winmm packs it: the low word is the left channel and the high
    /// word the right, each from 0 (silent) to 0xFFFF (full).
    /// </summary>
    public struct MidiOutputVolume
    {
        /// <summary>
        /// Both channels at full volume.
        /// </summary>
        public static readonly MidiOutputVolume Maximum = new MidiOutputVolume(0xFFFFFFFF);

        private uint volume;

        public MidiOutputVolume(uint volume)
        {
            this.volume = volume;
        }

        public uint Volume
        {
            get { return volume; }
        }
    }
}

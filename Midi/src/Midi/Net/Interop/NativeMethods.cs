/*
 * P/Invoke declarations for the winmm MIDI API, together with the Win32 constants it uses: output
 * capability bits, technology codes, error values, open flags and callback message codes. Each
 * imported function returns an MMRESULT code, where MMSYSERR_NOERROR means success. The
 * GetErrorText calls turn any other code into readable text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Midi.Net.Interop
{
    //http://msdn.microsoft.com/en-us/library/dd798460(v=vs.85).aspx
    internal static class NativeMethods
    {
        public const string GetErrorTextError = "Error message could not be retrieved";

        /// <summary>
        /// Win32 limit, in characters including the terminator, for the device name held in the
        /// MIDIINCAPS and MIDIOUTCAPS structures.
        /// </summary>
        public const int MAXPNAMELEN = 32;

        /// <summary>
        /// Win32 size, in characters, that is large enough for any text the GetErrorText functions
        /// return; pass it as cchText with a StringBuilder of that capacity.
        /// </summary>
        public const int MAXERRORLENGTH = 256;

        //technology type: MIDI hardware port
        public const int MOD_MIDIPORT = 1;

        //technology type: generic internal synth
        public const int MOD_SYNTH = 2;

        //technology type: square wave internal synth
        public const int MOD_SQSYNTH = 3;

        //technology type: FM internal synth
        public const int MOD_FMSYNTH = 4;

        //technology type: MIDI mapper
        public const int MOD_MAPPER = 5;

        //technology type: wavetable hardware synth
        public const int MOD_WAVETABLE = 6;

        //technology type: software synth
        public const int MOD_SWSYNTH = 7;

        /// <summary>
        /// The MIDICAPS_ values are bits in the support field of MIDIOUTCAPS, and one device can
        /// report several of them, so test each with a bitwise AND.
        /// </summary>
        public const int MIDICAPS_VOLUME = 0x0001; /* supports volume control */

        public const int MIDICAPS_LRVOLUME = 0x0002; /* separate left-right volume control */

        public const int MIDICAPS_CACHE = 0x0004;

        public const int MIDICAPS_STREAM = 0x0008; /* driver supports midiStreamOut directly */


        public const int MMSYSERR_NOERROR = 0; /* no error */

        // MIDI error return values
        
        private const int MIDIERR_BASE = 64; /* MIDI error base */

        // MIDIERR_BASE + 1
        public const int MIDIERR_STILLPLAYING = 65; /* still something playing */
        
        //MIDI callback flag
        public const int CALLBACK_FUNCTION = 0x0030000;

        /// <summary>
        /// Flag for midiInOpen that can be ORed with CALLBACK_FUNCTION; it asks the driver to send
        /// MIM_MOREDATA instead of MIM_DATA when input is arriving faster than the callback
        /// returns.
        /// </summary>
        public const int MIDI_IO_STATUS = 0x00000020;

        //MIDI input device messages
        public const int MIM_OPEN = 0x3C1;

        /// <summary>
        /// Sent to the input callback after midiInClose closes the device.
        /// </summary>
        public const int MIM_CLOSE = 0x3C2;

        /// <summary>
        /// A short message has arrived: dwParam1 holds the packed status and data bytes, and
        /// dwParam2 holds the timestamp in milliseconds since midiInStart.
        /// </summary>
        public const int MIM_DATA = 0x3C3;

        /// <summary>
        /// A buffer added with midiInAddBuffer has been filled or handed back; dwParam1 points to
        /// its MIDIHDR.
        /// </summary>
        public const int MIM_LONGDATA = 0x3C4;

        /// <summary>
        /// An invalid short message has arrived; its parameters are laid out as for MIM_DATA.
        /// </summary>
        public const int MIM_ERROR = 0x3C5;

        /// <summary>
        /// An invalid or incomplete system-exclusive message has arrived in a buffer.
        /// </summary>
        public const int MIM_LONGERROR = 0x3C6;

        //MIDI output device messages
        public const int MOM_OPEN = 0x3C7;

        /// <summary>
        /// Sent to the output callback after midiOutClose.
        /// </summary>
        public const int MOM_CLOSE = 0x3C8;

        /// <summary>
        /// A buffer given to midiOutLongMsg has been played, so it can now be unprepared or reused.
        /// </summary>
        public const int MOM_DONE = 0x3C9;

        /// <summary>
        /// Stream playback has reached an event that was flagged for a position callback.
        /// </summary>
        public const int MOM_POSITIONCB = 0x3CA;

        /// <summary>
        /// Works like MIM_DATA, but is sent only when MIDI_IO_STATUS was given at open; it signals
        /// that more input is waiting.
        /// </summary>
        public const int MIM_MOREDATA = 0x3CC;

        //MIDI device input messages
        private const int MM_MIM_OPEN = 0x03C1; /* MIDI input */

        /// <summary>
        /// These MM_ values equal the MIM_ and MOM_ values above, so either name matches the same
        /// callback message.
        /// </summary>
        private const int MM_MIM_CLOSE = 0x03C2;

        private const int MM_MIM_DATA = 0x03C3;

        private const int MM_MIM_LONGDATA = 0x03C4;

        private const int MM_MIM_ERROR = 0x03C5;

        private const int MM_MIM_LONGERROR = 0x03C6;

        //MIDI device output messages
        private const int MM_MOM_OPEN = 0x03C7; /* MIDI output */

        private const int MM_MOM_CLOSE = 0x03C8;

        private const int MM_MOM_DONE = 0x03C9;

        private const int MM_MOM_POSITIONCB = 0x03CA; /* Callback for MEVT_POSITIONCB */
        
        private const int MM_MIM_MOREDATA = 0x3CC;

        /// <summary>
        /// The header must first be prepared with midiInPrepareHeader. The buffer comes back
        /// through MIM_LONGDATA once it is filled, or when input is reset.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInAddBuffer", SetLastError = true)]
        public static extern int midiInAddBuffer(IntPtr hMidiIn, IntPtr lpMidiInHdr, int cbMidiInHdr);

        //http://msdn.microsoft.com/en-us/library/dd744437(v=vs.85).aspx
        [DllImport("Winmm.dll", EntryPoint = "midiInClose", SetLastError = true)]
        public static extern int midiInClose(IntPtr hMidiIn);

        /// <summary>
        /// cbMidiInCaps must be the marshalled size of MIDIINCAPS, for example from Marshal.SizeOf.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInGetDevCaps", SetLastError = true)]
        public static extern int midiInGetDevCaps(int uDeviceID, out Structures.MIDIINCAPS lpMidiInCaps, int cbMidiInCaps);

        /// <summary>
        /// Fills lpText with the message for an MMRESULT code; cchText is the StringBuilder
        /// capacity, normally MAXERRORLENGTH.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInGetErrorText", SetLastError = true, BestFitMapping = false)]
        public static extern int midiInGetErrorText(int wError, StringBuilder lpText, int cchText);

        //http://msdn.microsoft.com/en-us/library/dd798455(v=vs.85).aspx
        [DllImport("Winmm.dll", EntryPoint = "midiInGetNumDevs", SetLastError = true)]
        public static extern int midiInGetNumDevs();

        /// <summary>
        /// With CALLBACK_FUNCTION in dwFlags, dwCallback receives the MIM_ messages and
        /// dwCallbackInstance is passed back as dwInstance. The delegate must stay referenced for
        /// as long as the device is open.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInOpen", SetLastError = true)]
        public static extern int midiInOpen(out IntPtr lphMidiIn, int uDeviceID, MidiInProc dwCallback, IntPtr dwCallbackInstance,
            int dwFlags);

        /// <summary>
        /// Must come before midiInAddBuffer for each header, and the header memory must stay fixed
        /// in place until it is unprepared.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInPrepareHeader", SetLastError = true)]
        public static extern int midiInPrepareHeader(IntPtr hMidiIn, IntPtr lpMidiHdr, int cbMidiInHdr);

        /// <summary>
        /// Stops input and returns every pending buffer, marked done, through MIM_LONGDATA. This is
        /// needed before those buffers can be unprepared and the device closed.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInReset", SetLastError = true)]
        public static extern int midiInReset(IntPtr hMidiIn);

        /// <summary>
        /// Input reaches the callback only between midiInStart and midiInStop, and timestamps count
        /// from this call.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInStart", SetLastError = true)]
        public static extern int midiInStart(IntPtr hMidiIn);

        /// <summary>
        /// Returns the partly filled current buffer as done, but leaves any empty buffers still
        /// queued.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInStop", SetLastError = true)]
        public static extern int midiInStop(IntPtr hMidiIn);

        /// <summary>
        /// Fails with MIDIERR_STILLPLAYING while the driver still holds the buffer, so reset the
        /// device or wait for the buffer's return first.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiInUnprepareHeader", SetLastError = true)]
        public static extern int midiInUnprepareHeader(IntPtr hMidiIn, IntPtr lpMidiInHdr, int cbMidiInHdr);

        /// <summary>
        /// Fails with MIDIERR_STILLPLAYING while output buffers are still queued; midiOutReset
        /// returns them first.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutClose", SetLastError = true)]
        public static extern int midiOutClose(IntPtr hmo);

        /// <summary>
        /// Reports the device name, its technology as a MOD_ code and its MIDICAPS_ support bits;
        /// cbMidiOutCaps is the marshalled size of MIDIOUTCAPS.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutGetDevCaps", SetLastError = true)]
        public static extern int midiOutGetDevCaps(int uDeviceID, out Structures.MIDIOUTCAPS lpMidiOutCaps, int cbMidiOutCaps);

        [DllImport("Winmm.dll", EntryPoint = "midiOutGetErrorText", SetLastError = true, BestFitMapping = false)]
        public static extern int midiOutGetErrorText(int mmrError, StringBuilder lpText, int cchText);

        /// <summary>
        /// Output device ids run from 0 up to this count minus one.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutGetNumDevs", SetLastError = true)]
        public static extern int midiOutGetNumDevs();

        /// <summary>
        /// The low word is the left volume and the high word the right, each from 0 to 0xFFFF.
        /// Devices without MIDICAPS_LRVOLUME use only the low word.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutGetVolume", SetLastError = true)]
        public static extern int midiOutGetVolume(IntPtr hmo, out uint lpdwVolume);

        /// <summary>
        /// Sends a buffer whose header was prepared with midiOutPrepareHeader; completion is
        /// reported to the callback as MOM_DONE.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutLongMsg", SetLastError = true)]
        public static extern int midiOutLongMsg(IntPtr hmo, IntPtr lpMidiOutHdr, int cbMidiOutHdr);

        /// <summary>
        /// Same callback rules as midiInOpen, except that the messages are MOM_ codes.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutOpen", SetLastError = true)]
        public static extern int midiOutOpen(out IntPtr lphmo, int uDeviceID, MidiOutProc dwCallback, IntPtr dwCallbackInstance,
            int dwFlags);

        [DllImport("Winmm.dll", EntryPoint = "midiOutPrepareHeader", SetLastError = true)]
        public static extern int midiOutPrepareHeader(IntPtr hmo, IntPtr lpMidiOutHdr, int cbMidiOutHdr);

        /// <summary>
        /// Turns off notes on every channel and returns pending output buffers through MOM_DONE.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutReset", SetLastError = true)]
        public static extern int midiOutReset(IntPtr hmo);

        /// <summary>
        /// Uses the same packing as midiOutGetVolume, so 0xFFFFFFFF is full volume on both sides
        /// and 0x80008000 is about half.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutSetVolume", SetLastError = true)]
        public static extern int midiOutSetVolume(IntPtr hmo, uint dwVolume);

        /// <summary>
        /// dwMsg holds the status in its low byte, the first data byte in the next byte and the
        /// second data byte above that. This is the layout that IShortMessage.ToInt32 produces.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutShortMsg", SetLastError = true)]
        public static extern int midiOutShortMsg(IntPtr hmo, int dwMsg);

        /// <summary>
        /// Returns MIDIERR_STILLPLAYING until MOM_DONE has arrived for the buffer.
        /// </summary>
        [DllImport("Winmm.dll", EntryPoint = "midiOutUnprepareHeader", SetLastError = true)]
        public static extern int midiOutUnprepareHeader(IntPtr hmo, IntPtr lpMidiOutHdr, int cbMidiOutHdr);
    }
}

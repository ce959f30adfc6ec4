namespace Midi.Net.Messages.ChannelVoice
{
    // Channel Modes
    // http://www.midi.org/techspecs/midimessages.php

    //OMNI ON means that a receiving device will play notes sent on all channels.

    //Receiving devices may first be set to respond to different "basic" MIDI channels thru a bank of DIP switches or internal settings (i.e. device 1 listens to channel 1; device 2 listens to channel 2, etc).  Thus, each device in a multi-timbral setup can play a different sound, which is useful for playing music with a variety of instruments.  If a device is set to OMNI ON, it ignores its basic assigned channel and responds to messages on all channels.

    //POLY means that a receiving device is able to play more than one note at a time, an ability known as polyphony. This mode would be used for example to allow playing a chord on a keyboard. A synthesizer which can only play one note at a time can be set to OMNI OFF POLY.

    //MONO means that a receiving device will play only one note at a time. This mode is useful for example in MIDI guitar performance where each string is sent on a different channel and only one note at a time is played per channel. The connected synthesizer must be set to MONO mode and listen to multiple MIDI channels. This is called poly mod and is actually selected using Mode 4 (OMNI OFF, MONO), on the receiver, with M = 1.

    //The receiving device will honor the basic assigned channel (i.e. device 1 listens to channel 1; device 2 listens to channel 2, etc).  The main disadvantage with this mode is that the receiving device can only play as many notes as it has channels (each note assigned its own channel).  Therefore, a device that has 16 voices in its polyphony can only play 16 notes at a time.

    //Channel Modes
    //MODE 1: OMNI ON / POLY    - receive on all channels, receiver plays notes polyphonically
    //MODE 2: OMNI ON / MONO    - receive on all channel, receiver plays notes monophonically
    //MODE 3: OMNI OFF / POLY   - receive only on channel, receiver plays notes polyphonically
    //MODE 4: OMNI OFF / MONO   - receive only on channel, receiver plays notes monophonically
    public enum MidiModeType
    {
        /// <summary>
        /// Mode1 to Mode4 map in order to the four OMNI/POLY/MONO combinations listed above.
        /// </summary>
        Mode1,

        Mode2,

        Mode3,

        Mode4
    }
}

/*
 * Names every 7-bit program number from 0 to 127 with exactly one member and no gaps. The members
 * fall in families of eight, and each family starts at a multiple of 8.
 */
namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// The 128 General MIDI Level 1 programs, numbered 0 to 127 as a Program Change sends them; they
    /// come in sixteen families of eight.
    /// </summary>
    public enum GeneralMidiLevel1Instrument
    {
        // Piano
        AcousticPiano = 0,
        /// <summary>
        /// A member's place within its family is value % 8. BrightAcousticPiano = 1 is the second
        /// member of family 0, which spans 0 to 7.
        /// </summary>
        BrightAcousticPiano = 1,
        ElectricGrandPiano = 2,
        HonkyTonkPiano = 3,
        ElectricPiano1 = 4,
        ElectricPiano2 = 5,
        Harpsichord = 6,
        Clavinet = 7,

        // Chromatic percussion
        Celesta = 8,
        /// <summary>
        /// The family index is value / 8. For Glockenspiel = 9, 9 / 8 = 1, the second family, which
        /// spans 8 to 15.
        /// </summary>
        Glockenspiel = 9,
        MusicBox = 10,
        Vibraphone = 11,
        Marimba = 12,
        Xylophone = 13,
        TubularBells = 14,
        Dulcimer = 15,

        // Organ
        DrawbarOrgan = 16,
        /// <summary>
        /// A family's first value is value &amp; ~7. For Accordion = 21, 21 &amp; ~7 = 16, the
        /// start of this family (16 to 23).
        /// </summary>
        PercussiveOrgan = 17,
        RockOrgan = 18,
        ChurchOrgan = 19,
        ReedOrgan = 20,
        Accordion = 21,
        Harmonica = 22,
        TangoAccordion = 23,

        // Guitar
        AcousticGuitarNylon = 24,
        /// <summary>
        /// This family spans 24 to 31, family index 3.
        /// </summary>
        AcousticGuitarSteel = 25,
        ElectricGuitarJazz = 26,
        ElectricGuitarClean = 27,
        ElectricGuitarMuted = 28,
        OverdrivenGuitar = 29,
        DistortionGuitar = 30,
        GuitarHarmonics = 31,

        // Bass
        AcousticBass = 32,
        /// <summary>
        /// This family spans 32 to 39, family index 4.
        /// </summary>
        ElectricBassFinger = 33,
        ElectricBassPick = 34,
        FretlessBass = 35,
        SlapBass1 = 36,
        SlapBass2 = 37,
        SynthBass1 = 38,
        SynthBass2 = 39,

        // Strings
        Violin = 40,
        /// <summary>
        /// The family a member belongs to comes only from its value. Timpani = 47 falls in 40 to 47
        /// with the strings.
        /// </summary>
        Viola = 41,
        Cello = 42,
        Contrabass = 43,
        TremoloStrings = 44,
        PizzicatoStrings = 45,
        OrchestralHarp = 46,
        Timpani = 47,

        // Ensemble
        StringEnsemble1 = 48,
        /// <summary>
        /// This family spans 48 to 55, family index 6.
        /// </summary>
        StringEnsemble2 = 49,
        SynthStrings1 = 50,
        SynthStrings2 = 51,
        ChoirAahs = 52,
        VoiceOohs = 53,
        SynthVoice = 54,
        OrchestraHit = 55,

        // Brass
        Trumpet = 56,
        /// <summary>
        /// This family spans 56 to 63, the last family whose values stay below 64.
        /// </summary>
        Trombone = 57,
        Tuba = 58,
        MutedTrumpet = 59,
        FrenchHorn = 60,
        BrassSection = 61,
        SynthBrass1 = 62,
        SynthBrass2 = 63,

        // Reed
        SopranoSax = 64,
        /// <summary>
        /// From 64 on, bit 6 is set, so these values need all seven data bits.
        /// </summary>
        AltoSax = 65,
        TenorSax = 66,
        BaritoneSax = 67,
        Oboe = 68,
        EnglishHorn = 69,
        Bassoon = 70,
        Clarinet = 71,

        // Pipe
        Piccolo = 72,
        /// <summary>
        /// This family spans 72 to 79, family index 9.
        /// </summary>
        Flute = 73,
        Recorder = 74,
        PanFlute = 75,
        BlownBottle = 76,
        Shakuhachi = 77,
        Whistle = 78,
        Ocarina = 79,

        // Synth lead
        Lead1Square = 80,
        /// <summary>
        /// The digit in each name is position + 1. Lead1Square = 80 gives 80 % 8 = 0, the first
        /// place in the family.
        /// </summary>
        Lead2Sawtooth = 81,
        Lead3Calliope = 82,
        Lead4Chiff = 83,
        Lead5Charang = 84,
        Lead6Voice = 85,
        Lead7Fifths = 86,
        Lead8BassAndLead = 87,

        // Synth pad
        Pad1NewAge = 88,
        /// <summary>
        /// The same rule holds here. Pad8Sweep = 95 gives 95 % 8 = 7, the last place.
        /// </summary>
        Pad2Warm = 89,
        Pad3Polysynth = 90,
        Pad4Choir = 91,
        Pad5Bowed = 92,
        Pad6Metallic = 93,
        Pad7Halo = 94,
        Pad8Sweep = 95,

        // Synth effects
        Fx1Rain = 96,
        /// <summary>
        /// This family spans 96 to 103, family index 12.
        /// </summary>
        Fx2Soundtrack = 97,
        Fx3Crystal = 98,
        Fx4Atmosphere = 99,
        Fx5Brightness = 100,
        Fx6Goblins = 101,
        Fx7Echoes = 102,
        Fx8SciFi = 103,

        // Ethnic
        Sitar = 104,
        /// <summary>
        /// This family spans 104 to 111, family index 13.
        /// </summary>
        Banjo = 105,
        Shamisen = 106,
        Koto = 107,
        Kalimba = 108,
        Bagpipe = 109,
        Fiddle = 110,
        Shanai = 111,

        // Percussive
        TinkleBell = 112,
        /// <summary>
        /// This family spans 112 to 119, family index 14.
        /// </summary>
        Agogo = 113,
        SteelDrums = 114,
        Woodblock = 115,
        TaikoDrum = 116,
        MelodicTom = 117,
        SynthDrum = 118,
        ReverseCymbal = 119,

        // Sound effects
        GuitarFretNoise = 120,
        /// <summary>
        /// This last family spans 120 to 127, family index 15.
        /// </summary>
        BreathNoise = 121,
        Seashore = 122,
        BirdTweet = 123,
        TelephoneRing = 124,
        Helicopter = 125,
        Applause = 126,
        /// <summary>
        /// 127 is the largest value a 7-bit data byte can hold, so no member lies beyond it.
        /// </summary>
        Gunshot = 127
    }
}

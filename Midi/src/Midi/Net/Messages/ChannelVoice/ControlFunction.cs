namespace Midi.Net.Messages.ChannelVoice
{
    // 128 MIDI Controller Values
    // https://www.midi.org/specifications/item/table-3-control-change-messages-data-bytes-2
    //
    // Controller Message classifications
    // 0-64 Voltage controls - 7 bits only
    // 65-96 Switches - either on or off
    // 97-101 RPN/NRPN Message Components
    // 102-119 Undefined - 7 bits only
    // 120-123 Channel Mode Messages
    // 124-127 Mode Change Events
    public enum ControlFunction
    {
        //Bank Select Messages
        BankSelectCourse = 0,

        //Lateral Continuous Controllers (rotary knobs)
        //value 1-31 / value 65-95
        ModulationCourse,
        /// <summary>
        /// Implicit values follow from the previous explicit member, so inserting a member shifts
        /// all the later ones.
        /// </summary>
        BreathCourse,
        //3 is not assigned
        FootControllerCourse = 4,
        PortamentoTimeCourse,

        //Data Entry Messages
        DataEntryCourse,
        VolumeCourse,
        BalanceCourse, //the balance control is no longer assigned at bipolar control

        //9 is not assigned
        PanCourse = 10,
        ExpressionCourse,

        //undefined effect controllers
        Effect1Course,
        Effect2Course,

        //14-15 are not assigned

        //General Purpose Controllers for non-standard or effect purposes
        GeneralPurpose1Course = 16,
        GeneralPurpose2Course,
        GeneralPurpose3Course,
        GeneralPurpose4Course,
        //20-31 are not assigned
        //These controller numbers are available to manufactureres as undefined
        //so may be used to apply additional continuous controller functions to
        //a device without conflicting with other manufacturers

        //the numbers 32-63 are assigned for an extended continuous controller
        //function - That is, these numbers are used to specify the LSB children
        //of a parent controller message where the parent message ordinal number
        //value is in the 0-31 range. For example, Bank Select, LSB would be 32
        //to extend the 16,384 values of Bank Select Coarse (ordinal 0) to... 2,097,168 possible preset, timbre, or channel banks. Undefined lateral
        //continuous controllers also have LSB children in Controllers 48 through 51

        //LSB children of Lateral Continuous Controllers (value range 1-31)
        BankSelectFine = 32,

        /// <summary>
        /// Each Fine controller is its Course controller plus 32.
        /// </summary>
        ModulationFine,
        BreathFine,
        //35 is not assigned
        FootControllerFine = 36,
        PortamentoTimeFine,
        DataEntryFine,
        VolumeFine,
        BalanceFine,
        //41 is not assigned
        PanFine = 42,
        ExpressionFine,

        //LSB children of undefined effect contollers
        Effect1Fine,
        Effect2Fine,
        //46-47 are not assigned

        //LSB children of General Purpose Controllers
        GeneralPurpose1Fine = 48,
        GeneralPurpose2Fine,
        GeneralPurpose3Fine,
        GeneralPurpose4Fine,
        //52-63 are not assigned

        //Switch controllers (values 64-69)
        Sustain = 64,
        Portamento,
        Sostenuto,
        Soft,
        Legato,
        Hold2,

        //Sound Controller Messages
        SoundVariation,
        Timbre,
        ReleaseTime,
        AttackTime,
        Brightness,
        DecayTime,
        VibratoRate,
        VibratoDepth,
        VibratoDelay,
        //79 is not assigned
        GeneralPurpose5 = 80,
        GeneralPurpose6,
        GeneralPurpose7,
        GeneralPurpose8,
        PortamentoSourceNoteNumber = 84,
        //85-87 are not assigned

        //Other controller messages
        HighResolutionVelocityPrefix = 88,
        //89-90 are not assigned
        Reverb = 91,
        Tremolo,
        Chorus,
        Celeste,
        Phaser,
        DataIncrement,
        DataDecrement,
        //RPN and NRPN messages
        //Registered and Non-Registered Parameter Number Controller switches/messages

        NRPN_LSB = 98,
        NRPN_MSB,
        RPN_LSB,
        RPN_MSB,

        //102-119 are not assigned

        //Channel Mode Messages
        //MIDI Channel Mode Messages affect the behavior of a MIDI receiver device's Channel Voice resolution.
        AllSoundOff = 120,

        ResetAllControllers,
        LocalControl,
        AllNotesOff,
        OmniModeOff,
        OmniModeOn,
        /// <summary>
        /// Its data byte is a channel count rather than a controller value.
        /// </summary>
        MonoModeOn,
        PolyModeOn
    }
}

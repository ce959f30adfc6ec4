namespace Midi.Net.Messages.ChannelVoice
{
    /// <summary>
    /// A list of Registered Parameter Numbers.
    /// These are values of registered parameter data.
    /// <see cref="NonRegisteredParameterNumber"/> enumerations will not be registered with the MIDI Manufacturer's Association.
    /// </summary>
    public enum RegisteredParameterNumber
	{
		/// <summary>
		/// These fit in the LSB alone, with the MSB at 0.
		/// </summary>
		PitchBendSensitivity = 0x00,
		ChannelFineTuning = 0x01,
		ChannelCoarseTuning = 0x02,
		TuningProgramChange = 0x03,
		TuningBankSelect = 0x04,
		ModulationDepthRange = 0x05,

		// S3D Parameters
		AzimuthAngle = 0x1E80,
		ElevationAngle = 0x1E81,
		Gain = 0x1E82,
		DistanceRatio = 0x1E83,
		MaximumDistance = 0x1E84,
		GainAtMaximumDistance = 0x1E85,
		ReferenceDistanceRatio = 0x1E86,
		PanSpreadAngle = 0x1E87,
		RollAngle = 0x1E88
	}
}

namespace Midi.Net.Messages.SystemCommon
{
	/// <summary>
	/// Represents the different MTC Quarter-Frame message types.
	/// </summary>
	public enum MTCQF_MessageType
	{
		/// <summary>
		/// The value is the piece number, sent in bits 4 to 6 of the quarter-frame data byte.
		/// </summary>
		FramesLow = 0,
		FramesHigh = 1,
		SecondsLow = 2,
		SecondsHigh = 3,
		MinutesLow = 4,
		MinutesHigh = 5,
		HoursLow = 6,
		HoursHighAndRate = 7
	}
}

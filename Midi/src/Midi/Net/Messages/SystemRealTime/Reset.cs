/*
 * Represents the single-byte system real-time Reset message, which has no fields, so every value
 * equals every other.
 */
using System.Runtime.CompilerServices;

namespace Midi.Net.Messages.SystemRealTime {
	public struct Reset: ISystemRealTime {
		#region Members

		public static readonly Reset Instance = new Reset( );

		public static bool operator ==( Reset first, Reset other ) {
			// With no fields, any two Reset values are the same message.
			return true;
		}

		public static bool operator !=( Reset first, Reset other ) {
			return !( first == other );
		}

		MidiShortMessageType IShortMessage.ShortMessageType {
			get {
				return MidiShortMessageType.Reset;
			}
		}
		
		MidiMessageGroupType IMidiMessage.MidiMessageGroupType {
			get {
				return MidiMessageGroupType.SystemRealTime;
			}
		}
		
		MidiMessageType IMidiMessage.MidiMessageType {
			get {
				return MidiMessageType.ShortMessage;
			}
		}

		public override bool Equals( object obj ) {
			return obj is Reset;
		}
		
		public override int GetHashCode( ) {
			return ( (IShortMessage)this ).ToInt32( );
		}
		
		byte[] IMidiMessage.ToByteArray( ) {
			byte[] byteCollection = new byte[1];

			byteCollection[0] = StatusValue;

			return byteCollection;
		}

		int IShortMessage.ToInt32( ) {
			// The whole message is the status byte, so the int form is 0xFF.
			return StatusValue;
		}

		public override string ToString( ) {
			return "Reset";
		}

		#endregion

		#region Privates

		internal const byte StatusValue = 0xFF;

		#endregion
	}
}

/*
 * Represents a MIDI program-change message: a 4-bit channel and a 7-bit program number, both
 * masked when the value is built. The value can be read as a General MIDI instrument, packed into
 * the int form that the output's short-message path sends, or turned into two raw bytes. Equality
 * and hashing follow the two fields.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Midi.Net.Messages.ChannelVoice {
	public struct ProgramChange: IChannelVoice, IEquatable<ProgramChange> {
		#region Members

		public static bool operator ==( ProgramChange first, ProgramChange other ) {
			return first.channel == other.channel && first.programNumber == other.programNumber;
		}

		public static bool operator !=( ProgramChange first, ProgramChange other ) {
			return !( first == other );
		}

		public byte Channel {
			get {
				return channel;
			}
		}
		
		MidiShortMessageType IShortMessage.ShortMessageType {
			get {
				return MidiShortMessageType.ProgramChange;
			}
		}
		
		MidiMessageGroupType IMidiMessage.MidiMessageGroupType {
			get {
				return MidiMessageGroupType.ChannelVoice;
			}
		}

		MidiMessageType IMidiMessage.MidiMessageType {
			get {
				return MidiMessageType.ShortMessage;
			}
		}

		public byte ProgramNumber {
			get {
				return programNumber;
			}
		}

		public GeneralMidiLevel1Instrument Instrument {
			get {
				// Any program number from 0 to 127 is cast, even one that the enum does not
				// define; ToString checks for this and falls back to the number.
				return (GeneralMidiLevel1Instrument)programNumber;
			}
		}

		public override bool Equals( object obj ) {
			return obj is ProgramChange && Equals( (ProgramChange)obj );
		}

		public bool Equals( ProgramChange other ) {
			return channel == other.channel && programNumber == other.programNumber;
		}

		public override int GetHashCode( ) {
			// The packed int is unique for each channel and program pair, so it can serve as the
			// hash.
			return ( (IShortMessage)this ).ToInt32( );
		}

		byte[] IMidiMessage.ToByteArray( ) {
			byte[] byteCollection = new byte[2];
			
			byteCollection[0] = (byte)( BaseValue | channel );
			byteCollection[1] = programNumber;
			
			return byteCollection;
		}

		int IShortMessage.ToInt32( ) {
			// The status goes in the low byte and the program in the second byte. Example: channel
			// 2, program 5 gives 0xC2 | 0x500 = 0x05C2.
			return BaseValue | channel | ( programNumber << 8 );
		}

		public override string ToString( ) {
			return Enum.IsDefined( typeof( GeneralMidiLevel1Instrument ), Instrument ) ? string.Format( CultureInfo.InvariantCulture, "Program Change - Channel: {0}, Instrument: {1}", Channel, Instrument ) : string.Format( CultureInfo.InvariantCulture, "Program Change - Channel: {0}, Program Number: {1}", Channel, ProgramNumber );
		}

		#endregion

		#region Privates

		internal const byte BaseValue = 0xC0;

		private byte channel;
		private byte programNumber;

		public ProgramChange( byte channel, GeneralMidiLevel1Instrument instrument ) : this( channel, (byte)instrument ) { }
		public ProgramChange( byte channel, byte programNumber ) {
			// Out-of-range input is wrapped, not rejected. Example: channel 18 becomes 2, and
			// program 200 becomes 72.
			channel &= 15;
			programNumber &= 127;

			this.channel = channel;
			this.programNumber = programNumber;
		}

		/// <summary>
		/// Unpacks the int form. Example: 0x05C2 gives channel 2 and program 5; the status bits are
		/// ignored.
		/// </summary>
		internal ProgramChange( int data ): this( (byte)( data & 15 ), (byte)( ( data >> 8 ) & 127 ) ) { }

		#endregion
	}
}

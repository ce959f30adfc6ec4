/*
 * Base for event arguments that carry one MIDI message. Equality and hashing come from the
 * message, so two argument objects holding equal messages compare equal.
 */
using System;
using System.Runtime.CompilerServices;
using Midi.Net.Messages;

namespace Midi.Net {
	public abstract class MidiMessageEventArgs: EventArgs, IEquatable<MidiMessageEventArgs> {
		#region Members

		/// <summary>
		/// Both null or the same object gives true. Exactly one null gives false. Otherwise the
		/// messages decide: the same reference or both null gives true, and otherwise the first
		/// message's Equals decides.
		/// </summary>
		public static bool operator ==( MidiMessageEventArgs first, MidiMessageEventArgs other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, first ) || ReferenceEquals( null, other ) ) {
				return false;
			}
			
			if( ReferenceEquals( first.message, other.message ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, first.message ) || ReferenceEquals( null, other.message ) ) {
				return false;
			}
			
			return first.message.Equals( other.message );
		}
		
		public static bool operator !=( MidiMessageEventArgs first, MidiMessageEventArgs other ) {
			return !( first == other );
		}
		public IMidiMessage MidiMessage {
			get {
				return message;
			}
		}

		public override bool Equals( object obj ) {
			return Equals( obj as MidiMessageEventArgs );
		}

		public bool Equals( MidiMessageEventArgs other ) {
			if( ReferenceEquals( null, other ) ) {
				return false;
			}
			
			if( ReferenceEquals( message, other.message ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, message ) || ReferenceEquals( null, other.message ) ) {
				return false;
			}
			
			return message.Equals( other.message );
		}

		public override int GetHashCode( ) {
			// A null message hashes to 0, which matches Equals treating two null messages as
			// equal.
			return ReferenceEquals( null, message ) ? 0 : message.GetHashCode( );
		}

		public override string ToString( ) {
			// A null message formats as "Message=".
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "Message={0}", message );
		}

		#endregion

		#region Privates

		internal MidiMessageEventArgs( IMidiMessage message ) {
			this.message = message;
		}

		private IMidiMessage message;

		#endregion
	}
}

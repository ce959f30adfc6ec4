/*
 * Event arguments for a received MIDI message, adding an integer timestamp to the message.
 * Equality needs both the timestamp and the message to match, through the base class checks.
 * Ordering, by the operators and CompareTo, looks at the timestamp, with null sorting first.
 */
using System;
using System.Runtime.CompilerServices;
using Midi.Net.Messages;

namespace Midi.Net {
	public sealed class MidiMessageReceivedEventArgs: MidiMessageEventArgs, IComparable, IComparable<MidiMessageReceivedEventArgs>, IEquatable<MidiMessageReceivedEventArgs> {
		#region Members

		public static bool operator ==( MidiMessageReceivedEventArgs first, MidiMessageReceivedEventArgs other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}

			if( ReferenceEquals( null, first ) || ReferenceEquals( null, other ) ) {
				return false;
			}
			
			// The base-class cast makes the message part of the check use the base equality
			// operator instead of calling this one again.
			return first.timestamp == other.timestamp && (MidiMessageEventArgs)first == (MidiMessageEventArgs)other;
		}

		public static bool operator !=( MidiMessageReceivedEventArgs first, MidiMessageReceivedEventArgs other ) {
			return !( first == other );
		}
		
		/// <summary>
		/// Null sorts before any instance.
		/// </summary>
		public static bool operator <( MidiMessageReceivedEventArgs first, MidiMessageReceivedEventArgs other ) {
			if( ReferenceEquals( first, other ) ) {
				return false;
			}
			
			if( ReferenceEquals( null, first ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, other ) ) {
				return false;
			}
			
			return first.timestamp < other.timestamp;
		}
		
		public static bool operator >( MidiMessageReceivedEventArgs first, MidiMessageReceivedEventArgs other ) {
			if( ReferenceEquals( first, other ) ) {
				return false;
			}
			
			if( ReferenceEquals( null, first ) ) {
				return false;
			}
			
			if( ReferenceEquals( null, other ) ) {
				return true;
			}
			
			return first.timestamp > other.timestamp;
		}
		
		public static bool operator <=( MidiMessageReceivedEventArgs first, MidiMessageReceivedEventArgs other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, first ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, other ) ) {
				return false;
			}
			
			// True when the timestamp is smaller, or when the timestamp and the message both
			// match.
			return first < other || first == other;
		}
		
		public static bool operator >=( MidiMessageReceivedEventArgs first, MidiMessageReceivedEventArgs other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}
			
			if( ReferenceEquals( null, first ) ) {
				return false;
			}
			
			if( ReferenceEquals( null, other ) ) {
				return true;
			}
			
			return first > other || first == other;
		}

		public int Timestamp {
			get {
				return timestamp;
			}
		}

		public int CompareTo( object obj ) {
			return CompareTo( obj as MidiMessageReceivedEventArgs );
		}

		/// <summary>
		/// Compares timestamps only, so it returns 0 for equal timestamps even when the messages
		/// differ. A null other gives 1.
		/// </summary>
		public int CompareTo( MidiMessageReceivedEventArgs other ) {
			int result;

			if( ReferenceEquals( null, other ) ) {
				result = 1;
			}
			else {
				result = timestamp.CompareTo( other.timestamp );
			}
			
			return result;
		}

		public override bool Equals( object obj ) {
			return Equals( obj as MidiMessageReceivedEventArgs );
		}

		public bool Equals( MidiMessageReceivedEventArgs other ) {
			return !ReferenceEquals( null, other ) && timestamp.Equals( other.timestamp ) && base.Equals( other );
		}

		public override int GetHashCode( ) {
			// Example: timestamp 3 with a base hash of 0xC1 gives 0x300 ^ 0xC1 = 0x3C1.
			return ( timestamp << 8 ) ^ base.GetHashCode( );
		}

		public override string ToString( ) {
			// Example output: "Timestamp=120, Message=Reset".
			return string.Format( System.Globalization.CultureInfo.InvariantCulture, "Timestamp={0}, {1}", timestamp, base.ToString( ) );
		}
		#endregion
		
		#region Privates

		internal MidiMessageReceivedEventArgs( IMidiMessage message, int timestamp ): base( message ) {
			this.timestamp = timestamp;
		}

		private int timestamp;

		#endregion
	}
}

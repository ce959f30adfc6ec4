/*
 * Wraps one Windows MIDI output device, found by its numeric id, so that callers can send
 * messages, change the volume, stop playback and close the device. The constructor reads the
 * device's capabilities once. Send, GetVolume, SetVolume and Open all open the device on demand
 * through InternalOpen. Every change to the handle and the pending system-exclusive buffers
 * happens under handleLock. Sent buffers stay in the list until the driver's MOM_DONE notice
 * reaches Callback on a driver thread. Callback then frees them and, if a close was deferred,
 * closes the device once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Midi.Net.Interop;
using Midi.Net.Interop.Structures;
using Midi.Net.Messages;

namespace Midi.Net.Devices {
	public sealed class MidiOutput: IComparable<MidiOutput>, IEquatable<MidiOutput>, IMidiDevice, IComparable, IDisposable {
		#region Constructors

		/// <summary>
		/// If the capability query fails, the capability fields keep their defaults (null Name,
		/// zero counts), but the object is still usable with this id.
		/// </summary>
		internal MidiOutput( int id ) {
			MIDIOUTCAPS nativeCapabilities;
			int nativeResult;

			nativeResult = NativeMethods.midiOutGetDevCaps( id, out nativeCapabilities, MIDIOUTCAPS.Size );
			if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
				channelMask = nativeCapabilities.ChannelMask;
				driverVersion = nativeCapabilities.DriverVersion;
				manufacturerId = nativeCapabilities.ManufacturerId;
				name = nativeCapabilities.Name;
				notes = nativeCapabilities.Notes;
				productId = nativeCapabilities.ProductId;
				support = nativeCapabilities.Support;
				technology = nativeCapabilities.Technology;
				voices = nativeCapabilities.Voices;
			}

			buffers = new List<MidiBuffer>( );
			// The delegate is kept in a field so that the instance passed to midiOutOpen stays
			// reachable for as long as this object does.
			callback = Callback;
			
			this.id = id;
			
			// A new object is already registered for finalization, so the flag starts true;
			// Dispose clears it and InternalOpen restores it.
			registeredForFinalize = true;
			
			// Returned by GetVolume until the driver reports a real value, for example when the
			// device cannot be opened.
			volume = MidiOutputVolume.Maximum;
		}

		#endregion

		#region Destructors

		/// <summary>
		/// Goes through the same locked reset-and-close path as Dispose, so a device left open is
		/// closed or scheduled for closing.
		/// </summary>
		~MidiOutput( ) {
			Dispose( false );
		}

		#endregion

		#region Getters / setters

		public int ChannelMask {
			get {
				return channelMask;
			}
		}

		MidiDeviceType IMidiDevice.DeviceType {
			get {
				return MidiDeviceType.Output;
			}
		}

		public Version DriverVersion {
			get {
				return driverVersion;
			}
		}

		public int Id {
			get {
				return id;
			}
		}

		public bool IsOpen {
			get {
				bool isOpen;

				lock( handleLock ) {
					isOpen = InternalGetIsOpen( );
				}

				return isOpen;
			}
		}

		public int ManufacturerId {
			get {
				return manufacturerId;
			}
		}

		public string Name {
			get {
				return name;
			}
		}

		public int Notes {
			get {
				return notes;
			}
		}

		public int ProductId {
			get {
				return productId;
			}
		}

		public MidiOutputSupport Support {
			get {
				return support;
			}
		}

		public MidiOutputTechnology Technology {
			get {
				return technology;
			}
		}

		public int Voices {
			get {
				return voices;
			}
		}

		#endregion

		#region Event declarations

		public event EventHandler Closed;

		public event EventHandler Opened;

		public event EventHandler<MidiMessageSentEventArgs> MidiMessageSent;

		public event EventHandler Stopped;

		#endregion

		#region Members

		/// <summary>
		/// Equality uses only the id, so two objects built for the same device compare equal;
		/// GetHashCode returns the id to match.
		/// </summary>
		public static bool operator ==( MidiOutput first, MidiOutput other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}

			if( ReferenceEquals( null, first ) || ReferenceEquals( null, other ) ) {
				return false;
			}

			return first.id == other.id;
		}

		public static bool operator !=( MidiOutput first, MidiOutput other ) {
			return !( first == other );
		}

		/// <summary>
		/// Null sorts before any instance, and ids compare as unsigned, so id -1 (0xFFFFFFFF) sorts
		/// after id 5.
		/// </summary>
		public static bool operator <( MidiOutput first, MidiOutput other ) {
			if( ReferenceEquals( first, other ) ) {
				return false;
			}

			if( ReferenceEquals( null, first ) ) {
				return true;
			}

			if( ReferenceEquals( null, other ) ) {
				return false;
			}

			return (uint)first.id < (uint)other.id;
		}

		public static bool operator >( MidiOutput first, MidiOutput other ) {
			if( ReferenceEquals( first, other ) ) {
				return false;
			}

			if( ReferenceEquals( null, first ) ) {
				return false;
			}

			if( ReferenceEquals( null, other ) ) {
				return true;
			}

			return (uint)first.id > (uint)other.id;
		}

		public static bool operator <=( MidiOutput first, MidiOutput other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}

			if( ReferenceEquals( null, first ) ) {
				return true;
			}

			if( ReferenceEquals( null, other ) ) {
				return false;
			}

			return (uint)first.id <= (uint)other.id;
		}

		public static bool operator >=( MidiOutput first, MidiOutput other ) {
			if( ReferenceEquals( first, other ) ) {
				return true;
			}

			if( ReferenceEquals( null, first ) ) {
				return false;
			}

			if( ReferenceEquals( null, other ) ) {
				return true;
			}

			return (uint)first.id >= (uint)other.id;
		}

		/// <summary>
		/// The object is not spent after this: a later Open, Send, GetVolume or SetVolume reopens
		/// the device.
		/// </summary>
		public void Close( ) {
			Dispose( );
		}

		public int CompareTo( object obj ) {
			return CompareTo( obj as MidiOutput );
		}

		public int CompareTo( MidiOutput other ) {
			// Gives the same order as the operators: a null other gives 1, otherwise the ids
			// compare as unsigned.
			return ReferenceEquals( null, other ) ? 1 : ( (uint)id ).CompareTo( (uint)other.id );
		}

		public void Dispose( ) {
			Dispose( true );
			// The flag is cleared after suppression so that a later InternalOpen calls
			// ReRegisterForFinalize and the reopened handle is finalizable again.
			GC.SuppressFinalize( this );
			
			registeredForFinalize = false;
		}

		private void Dispose( bool disposing ) {
			lock( handleLock ) {
				if( InternalGetIsOpen( ) ) {
					// With system-exclusive buffers still queued, closing now would leave them
					// prepared. The reset makes the driver return them through MOM_DONE, and
					// Callback closes the device when the last one is freed.
					if( buffers.Count != 0 ) {
						closeOnNoBuffer = true;
						InternalReset( );
					}
					else if( InternalReset( ) ) {
						InternalClose( );
					}
				}
			}
		}

		public override bool Equals( object obj ) {
			return Equals( obj as MidiOutput );
		}

		public bool Equals( MidiOutput other ) {
			return !ReferenceEquals( null, other ) && id.Equals( other.id );
		}

		/// <summary>
		/// Falls back to MidiDeviceManager.ErrorGettingErrorText when the driver cannot translate
		/// the code.
		/// </summary>
		public static string GetErrorText( int nativeResult ) {
			int nativeError;
			string managedResult;
			var nativeResultString = new System.Text.StringBuilder( NativeMethods.MAXERRORLENGTH );

			nativeError = NativeMethods.midiOutGetErrorText( nativeResult, nativeResultString, NativeMethods.MAXERRORLENGTH );
			managedResult = nativeError == NativeMethods.MMSYSERR_NOERROR ? nativeResultString.ToString( ) : MidiDeviceManager.ErrorGettingErrorText;

			return managedResult;
		}

		public override int GetHashCode( ) {
			return id;
		}

		/// <summary>
		/// Opens the device if needed. If the open or the query fails, it returns the last cached
		/// volume instead of failing.
		/// </summary>
		public MidiOutputVolume GetVolume( ) {
			uint nativeVolume;
			MidiOutputVolume managedVolume;
			int nativeResult;

			lock( handleLock ) {
				if( InternalOpen( ) ) {
					nativeResult = NativeMethods.midiOutGetVolume( handle, out nativeVolume );
					if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
						volume = new MidiOutputVolume( nativeVolume );
					}
				}
				
				managedVolume = volume;
			}
			
			return managedVolume;
		}
		
		/// <summary>
		/// On failure the handle and closeOnNoBuffer are left unchanged, and Closed is not raised.
		/// Callers hold handleLock.
		/// </summary>
		private void InternalClose( ) {
			int nativeResult;

			nativeResult = NativeMethods.midiOutClose( handle );
			if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
				handle = IntPtr.Zero;
				closeOnNoBuffer = false;

				OnClosed( EventArgs.Empty );
			}
		}

		/// <summary>
		/// A zero handle is the only marker of the closed state.
		/// </summary>
		private bool InternalGetIsOpen( ) {
			return handle != IntPtr.Zero;
		}
		/// <summary>
		/// Callers must hold handleLock. Returns true whether the device was already open or was
		/// opened here, and raises Opened only for a new open.
		/// </summary>
		private bool InternalOpen( ) {
			int nativeResult;
			bool managedResult = false;
			
			if( !registeredForFinalize ) {
				GC.ReRegisterForFinalize( this );
				registeredForFinalize = true;
			}
			
			if( !InternalGetIsOpen( ) ) {
				// The open call passes the callback delegate and CALLBACK_FUNCTION with a null
				// instance value, so output-done notices reach Callback.
				nativeResult = NativeMethods.midiOutOpen( out handle, id, callback, IntPtr.Zero, NativeMethods.CALLBACK_FUNCTION );
				if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
					// Clears a deferred close left over from an earlier session so that it cannot
					// close the new handle.
					closeOnNoBuffer = false;

					OnOpened( EventArgs.Empty );

					managedResult = true;
				}
			}
			else {
				managedResult = true;
			}

			return managedResult;
		}

		/// <summary>
		/// Raises Stopped only when the driver accepts the reset; callers check for an open handle
		/// first.
		/// </summary>
		private bool InternalReset( ) {
			int nativeResult;
			bool managedResult = false;

			nativeResult = NativeMethods.midiOutReset( handle );
			if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
				OnStopped( EventArgs.Empty );

				managedResult = true;
			}

			return managedResult;
		}

		/// <summary>
		/// Each On* helper copies the event to a local first, so a handler removed on another
		/// thread between the null check and the call cannot cause a null call.
		/// </summary>
		private void OnClosed( EventArgs e ) {
			EventHandler eventHandler = Closed;

			if( eventHandler != null ) {
				eventHandler( this, e );
			}
		}

		private void OnMidiMessageSent( MidiMessageSentEventArgs e ) {
			EventHandler<MidiMessageSentEventArgs> eventHandler = MidiMessageSent;

			if( eventHandler != null ) {
				eventHandler( this, e );
			}
		}

		private void OnOpened( EventArgs e ) {
			EventHandler eventHandler = Opened;

			if( eventHandler != null ) {
				eventHandler( this, e );
			}
		}

		private void OnStopped( EventArgs e ) {
			EventHandler eventHandler = Stopped;

			if( eventHandler != null ) {
				eventHandler( this, e );
			}
		}

		/// <summary>
		/// Returns false only when the device is closed and midiOutOpen fails.
		/// </summary>
		public bool Open( ) {
			bool managedResult = false;

			lock( handleLock ) {
				managedResult = InternalOpen( );
			}

			return managedResult;
		}

		/// <summary>
		/// Wraps the message in a one-element array so that both overloads share one path.
		/// </summary>
		public bool Send( IMidiMessage message ) {
			return Send( new[ ] { message } );
		}

		/// <summary>
		/// Returns true if at least one message reached the driver. A null or empty collection, or
		/// a failed open, gives false. The device stays open afterwards.
		/// </summary>
		public bool Send( IEnumerable<IMidiMessage> messageCollection ) {
			bool managedResult = false;
			int nativeResult;
			IntPtr nativeHeader;
			
			if( messageCollection != null ) {
				MidiBuffer buffer;

				lock( handleLock ) {
					if( InternalOpen( ) ) {
						foreach( IMidiMessage message in messageCollection ) {
							// Null entries are skipped without raising MidiMessageSent.
							if( message != null ) {
								switch( message.MidiMessageType ) {
									case MidiMessageType.ShortMessage:
										// Short messages go out at once, packed into one int with
										// the status in the low byte.
										nativeResult = NativeMethods.midiOutShortMsg( handle, ( (IShortMessage)message ).ToInt32( ) );
										if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
											managedResult = true;
										}
										
										break;

									case MidiMessageType.SystemExclusive:
										buffer = new MidiBuffer( (Midi.Net.Messages.SystemCommon.SystemExclusive)message );
										// The buffer is added before the header is prepared; the
										// callback removes it once sent, and a failed preparation
										// or send removes it here.
										buffers.Add( buffer );
										nativeHeader = buffer.Address;
										
										nativeResult = NativeMethods.midiOutPrepareHeader( handle, nativeHeader, MIDIHDR.Size );
										if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
											nativeResult = NativeMethods.midiOutLongMsg( handle, nativeHeader, MIDIHDR.Size );
											if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
												managedResult = true;
											}
											else {
												NativeMethods.midiOutUnprepareHeader( handle, nativeHeader, MIDIHDR.Size );
											}
										}
										// Runs whether the prepare or the send failed. After a
										// failed send the header was already unprepared, so only
										// the list entry and the memory remain to release.
										if( nativeResult != NativeMethods.MMSYSERR_NOERROR ) {
											buffers.Remove( buffer );
											buffer.Free( );
										}
										
										break;
								}

								// Raised for every non-null message, whether or not the driver
								// accepted it, while handleLock is still held, so handlers must
								// not wait on another thread that needs this device.
								OnMidiMessageSent( new MidiMessageSentEventArgs( message ) );
							}
						}
					}
				}
			}
			
			return managedResult;
		}

		/// <summary>
		/// The cached volume changes only when the driver accepts the new value.
		/// </summary>
		public bool SetVolume( MidiOutputVolume newVolume ) {
			int nativeResult;
			bool managedResult = false;

			lock( handleLock ) {
				if( InternalOpen( ) ) {
					nativeResult = NativeMethods.midiOutSetVolume( handle, newVolume.Volume );
					if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
						volume = newVolume;

						managedResult = true;
					}
				}
			}
			
			return managedResult;
		}

		/// <summary>
		/// A closed device counts as already stopped, so the method returns true without a driver
		/// call.
		/// </summary>
		public bool Stop( ) {
			bool managedResult = false;
			
			lock( handleLock ) {
				if( InternalGetIsOpen( ) ) {
					managedResult = InternalReset( );
				}
				else {
					managedResult = true;
				}
			}

			return managedResult;
		}

		/// <summary>
		/// Example: id 3 with name "Synth" gives "MIDI Output 3: Synth".
		/// </summary>
		public override string ToString( ) {
			return string.Format( CultureInfo.InvariantCulture, "MIDI Output {0}: {1}", id, name );
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Runs on a driver thread, and takes handleLock before it touches buffers and handle.
		/// </summary>
		private void Callback( IntPtr hmo, int wMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2 ) {
			int i;
			int nativeResult;
			MidiBuffer buffer;

			switch( wMsg ) {
				// Only MOM_DONE is handled; open and close notices fall through with no effect.
				case NativeMethods.MOM_DONE:
					lock( handleLock ) {
						// The header must be unprepared before its memory is freed. If unpreparing
						// fails, the buffer stays in the list.
						nativeResult = NativeMethods.midiOutUnprepareHeader( handle, dwParam1, MIDIHDR.Size );
						if( nativeResult == NativeMethods.MMSYSERR_NOERROR ) {
							for( i = 0; i < buffers.Count; i++ ) {
								buffer = buffers[ i ];
								// The buffer is matched against the header address the driver
								// returned.
								if( buffer == dwParam1 ) {
									buffer.Free( );
									buffers.RemoveAt( i );
								
									break;
								}
							}
						
							// This is where a close deferred by Dispose finally happens, on the
							// driver thread.
							if( buffers.Count == 0 ) {
								if( closeOnNoBuffer ) {
									InternalClose( );
								}
							}
						}
					}

					break;
			}
		}

		#endregion

		#region Privates

		/// <summary>
		/// Guards handle, buffers, closeOnNoBuffer and volume for both caller threads and Callback.
		/// </summary>
		private readonly object handleLock = new object( );
		/// <summary>
		/// Holds every system-exclusive buffer that has been handed to the driver but not yet
		/// returned through MOM_DONE.
		/// </summary>
		private List<MidiBuffer> buffers;
		private MidiOutProc callback;
		private int channelMask;
		/// <summary>
		/// Set by Dispose when buffers were pending; cleared on every successful open or close.
		/// </summary>
		private bool closeOnNoBuffer;
		private Version driverVersion;
		private IntPtr handle;
		private int id;
		private int manufacturerId;
		private string name;
		private int notes;
		private int productId;
		private bool registeredForFinalize;
		private MidiOutputSupport support;
		private MidiOutputTechnology technology;
		private int voices;
		private MidiOutputVolume volume;

		#endregion
	}
}

#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using TorroTo.Emulation;
using TorroTo.Emulation.Scripting;

#endregion

namespace SHllapi
{
	/// <summary>
	/// Wraps the shared WinHllapi calls in typed methods. Each method returns the emulator's
	/// StatusCode rather than throwing, except for argument checks.
	/// </summary>
	internal static class Hllapi
	{
		#region Member Fields

		/// <summary>
		/// One WinHllapi serves every caller of this static class, so session parameters set by one call
		/// stay in force for all callers until RestoreOptions runs.
		/// </summary>
		private static WinHllapi winHllapi = new WinHllapi();
		private const byte AlmetraChangePsNameSet = 0x01; // This flag indicates we are setting the name.
		private const byte AlmetraChangePsNameReset = 0x02; // This flag indicates we are clearing the name.
		private const byte AlmetraWindowStatusSet = 0x01; // Flag indicates we are setting the window status.
		private const byte AlmetraWindowStatusQuery = 0x02; // Flag indicates we are querying the window status.
		/// <summary>
		/// Maps a session name or id to the main window handle of the emulator that was started for
		/// it. Lookups ignore case, and Close reads from this map.
		/// </summary>
		private static Dictionary<string, IntPtr> mapping = new Dictionary<string, IntPtr>(StringComparer.CurrentCultureIgnoreCase);
		/// <summary>
		/// Byte size of the buffer used for a plain screen copy. It is also the fallback length
		/// when the session size cannot be read.
		/// </summary>
		private const int MaxScreen = 14256;

		#endregion

		#region Interface Methods

		#region Connectivity

		internal static StatusCode Connect(byte _id)
		{
			return winHllapi.Connect(_id);
		}

		internal static StatusCode Disconnect()
		{
			return winHllapi.Disconnect();
		}

		internal static StatusCode SendKeys(string _keys)
		{
			// Keys are sent as UTF-8 bytes, so the length passed is the byte count. Any non-ASCII
			// character counts as more than one.
			byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_keys);
			return winHllapi.SendKey(buffer, (ushort)buffer.Length);
		}

		#endregion

		#region Wait

		/// <summary>
		/// Waits for a number of seconds or for the host to update the screen.
		/// </summary>
		/// <param name="_session">The emulation session to wait on.</param>
		/// <param name="_seconds">The number of seconds to wait.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode WaitForUpdate(object _session, int _seconds)
		{
			if (_seconds <= 0)
			{
				throw new ArgumentOutOfRangeException("_seconds", "Wait period must be greater than zero.");
			}

			byte[] sessionParm = System.Text.Encoding.ASCII.GetBytes("IPAUSE");
			ushort sizeParm = (ushort)sessionParm.Length;
			// IPAUSE makes the following pause interruptible by host events. Without it the call
			// would always wait the full period.
			StatusCode result = winHllapi.SetSessionParmsInternal(sessionParm, ref sizeParm);
			if (result != StatusCode.Ok)
			{
				// A failure to set the option is reported as UnknownError rather than passing the
				// underlying code through.
				return StatusCode.UnknownError;
			}

			byte id;
			// The session arrives as an untyped object from the scripting side and must convert to
			// a single byte id before the notification block can be built.
			if (!Utility.GetByte(_session, out id))
			{
				winHllapi.RestoreOptions();
				throw new InvalidOleVariantTypeException("Session ID object is not a valid type and can not be converted to a session ID.");
			}
			byte[] notification = new byte[] { id, Convert.ToByte('B'), 0, 0, 0, 0, 0 };
			// The notification block is the session id, 'B' and five zero bytes. The pause that
			// follows can then end early when the host updates the screen instead of running the
			// full period.
			result = winHllapi.StartHostNotification(ref notification, 256);
			if (result != StatusCode.Ok)
			{
				// Notification never started here, so only the session options need to be undone
				// before returning.
				winHllapi.RestoreOptions();
				return StatusCode.UnknownError;
			}

			// Pause counts in half-second units, so the seconds are doubled: 5 seconds becomes a
			// pause of 10. Values above 32767 seconds overflow the ushort cast and wrap to a
			// shorter wait.
			ushort wait = (ushort)(_seconds * 2);
			result = winHllapi.Pause(wait);
			// Notification is stopped and the options restored whatever the pause returned, so the
			// IPAUSE setting does not leak into later calls on the shared instance.
			winHllapi.StopHostNotification(Convert.ToByte(' '));
			winHllapi.RestoreOptions();
			return result;
		}

		/// <summary>
		/// Waits for the host to unlock the keyboard.
		/// </summary>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode WaitForKeyboardUnlocked()
		{
			// TWAIT makes Wait block until the keyboard unlocks. On failure the options were never
			// changed, so nothing is restored.
			byte[] sessionParm = System.Text.Encoding.ASCII.GetBytes("TWAIT");
			ushort sizeParm = (ushort)sessionParm.Length;
			StatusCode result = winHllapi.SetSessionParmsInternal(sessionParm, ref sizeParm);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			result = winHllapi.Wait();
			winHllapi.RestoreOptions();
			return result;
		}

		/// <summary>
		/// Tests to determine if the host has unlocked the keyboard.
		/// </summary>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode TestForKeyboardUnlocked()
		{
			// NWAIT makes Wait return at once with the current keyboard state, so this call polls
			// rather than blocks.
			byte[] sessionParm = System.Text.Encoding.ASCII.GetBytes("NWAIT");
			ushort sizeParm = (ushort)sessionParm.Length;
			StatusCode result = winHllapi.SetSessionParmsInternal(sessionParm, ref sizeParm);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			result = winHllapi.Wait();
			winHllapi.RestoreOptions();
			return result;
		}

		#endregion

		#region Window Management

		/// <summary>
		/// Sets the status of the top-level emulation window.
		/// </summary>
		/// <param name="_id">The session identity.</param>
		/// <param name="_status">The new window status.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode SetStatus(byte _id, WindowStatus _status)
		{
			byte id = _id;
			StatusCode result = winHllapi.ConnectWindowServices(id);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			// Layout is id, set flag, then status, X, Y, Cx and Cy as little-endian words,
			// followed by the order as a little-endian 32-bit value.
			byte[] buffer = new byte[16];
			buffer[0] = id;
			buffer[1] = AlmetraWindowStatusSet;
			buffer[2] = Utility.LowByte((ushort)_status.Status);
			buffer[3] = Utility.HighByte((ushort)_status.Status);
			buffer[4] = Utility.LowByte(_status.Coordinates.X);
			buffer[5] = Utility.HighByte(_status.Coordinates.X);
			buffer[6] = Utility.LowByte(_status.Coordinates.Y);
			buffer[7] = Utility.HighByte(_status.Coordinates.Y);
			buffer[8] = Utility.LowByte(_status.Coordinates.Cx);
			buffer[9] = Utility.HighByte(_status.Coordinates.Cx);
			buffer[10] = Utility.LowByte(_status.Coordinates.Cy);
			buffer[11] = Utility.HighByte(_status.Coordinates.Cy);
			buffer[12] = Utility.LowByte(Utility.LowWord((uint)_status.Order));
			buffer[13] = Utility.HighByte(Utility.LowWord((uint)_status.Order));
			buffer[14] = Utility.LowByte(Utility.HighWord((uint)_status.Order));
			buffer[15] = Utility.HighByte(Utility.HighWord((uint)_status.Order));
			result = winHllapi.WinStatus(ref buffer);
			// Window services are released after every call, even when WinStatus fails, so no
			// connection stays open between calls.
			winHllapi.DisconnectWindowServices(id);
			return result;
		}

		/// <summary>
		/// Gets the status of the top-level emulation window.
		/// </summary>
		/// <param name="_id">The session identity.</param>
		/// <param name="_status">The current window status.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetStatus(byte _id, ref WindowStatus _status)
		{
			byte id = _id;
			StatusCode result = winHllapi.ConnectWindowServices(id);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			byte[] buffer = new byte[16];
			buffer[0] = id;
			buffer[1] = AlmetraWindowStatusQuery;
			result = winHllapi.WinStatus(ref buffer);
			// Disconnect runs before the buffer is decoded. The buffer is fully in managed memory
			// by then, so the order is harmless.
			winHllapi.DisconnectWindowServices(id);
			if (result == StatusCode.Ok)
			{
				// Fields are read back only on success. On failure the caller's struct keeps its
				// earlier values.
				_status.Status = (WinStat)Utility.MakeWord(buffer[2], buffer[3]);
				_status.Coordinates.X = Utility.MakeWord(buffer[4], buffer[5]);
				_status.Coordinates.Y = Utility.MakeWord(buffer[6], buffer[7]);
				_status.Coordinates.Cx = Utility.MakeWord(buffer[8], buffer[9]);
				_status.Coordinates.Cy = Utility.MakeWord(buffer[10], buffer[11]);
				_status.Order = (ZOrder)Utility.MakeLong(Utility.MakeWord(buffer[12], buffer[13]),
					Utility.MakeWord(buffer[14], buffer[15]));
			}
			return result;
		}

		/// <summary>
		/// Sets the title of the top-level emulation window.
		/// </summary>
		/// <param name="_id">The session identity.</param>
		/// <param name="_title">The title of the window.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode SetWindowTitle(byte _id, string _title)
		{
			byte id = _id;
			StatusCode result = winHllapi.ConnectWindowServices(id);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			// Room for the id byte, the set flag and a trailing null. This assumes
			// StringToByteArray yields one byte per character; longer output would overrun the
			// copy.
			int length = _title.Length + 3;
			byte[] buffer = new byte[length];
			buffer[0] = id;
			buffer[1] = AlmetraChangePsNameSet;
			byte[] titleCh = Utility.StringToByteArray(_title);
			titleCh.CopyTo(buffer, 2);
			buffer[length - 1] = 0; // A Null value.
			result = winHllapi.ChangePSName(buffer, (ushort)length);

			winHllapi.DisconnectWindowServices(id);
			return result;
		}

		/// <summary>
		/// Gets the coordinates and dimensions of the top-level emulation window.
		/// </summary>
		/// <param name="_id">The session identity.</param>
		/// <param name="_wc">The window coordinates.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetCoordinates(byte _id, ref WindowCoordinates _wc)
		{
			StatusCode result = winHllapi.ConnectWindowServices(_id);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			// The reply holds four coordinates at offsets 1, 5, 9 and 13, each a little-endian
			// word followed by two unused bytes, 17 bytes in all.
			byte[] buffer = new byte[17];
			buffer[0] = _id;
			result = winHllapi.QueryWindowCoordinates(ref buffer);
			if (result == StatusCode.Ok)
			{
				// Left and Bottom coordinate.
				_wc.X = Utility.MakeWord(buffer[1], buffer[2]);
				_wc.Cy = Utility.MakeWord(buffer[5], buffer[6]);

				// Right and Top coordinate
				_wc.Cx = Utility.MakeWord(buffer[9], buffer[10]);
				_wc.Y = Utility.MakeWord(buffer[13], buffer[14]);

				// The coordinate system HLLAPI uses is fubar.
				_wc.Cx = (ushort)(_wc.Cx - _wc.X);
				_wc.Cy = (ushort)(_wc.Cy - _wc.Y);
			}
			winHllapi.DisconnectWindowServices(_id);
			return result;
		}

		/// <summary>
		/// Sets the coordinates and dimensions of the top-level emulation window.
		/// </summary>
		/// <param name="_id">The session identity.</param>
		/// <param name="_wc">The window coordinates.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode SetCoordinates(byte _id, WindowCoordinates _wc)
		{
			StatusCode result = winHllapi.ConnectWindowServices(_id);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			byte[] buffer = new byte[16];
			buffer[0] = _id;
			buffer[1] = AlmetraWindowStatusSet;
			// The status word is forced to Size | Move (0x0003) instead of a caller value. These are
			// the flags that let the size and the position below take effect.
			buffer[2] = Utility.LowByte(3); // Size | Move, so both the size and the position are set.
			buffer[3] = Utility.HighByte(3);
			buffer[5] = Utility.HighByte(_wc.X);
			buffer[4] = Utility.LowByte(_wc.X);
			buffer[7] = Utility.HighByte(_wc.Y);
			buffer[6] = Utility.LowByte(_wc.Y);
			buffer[9] = Utility.HighByte(_wc.Cx);
			buffer[8] = Utility.LowByte(_wc.Cx);
			buffer[11] = Utility.HighByte(_wc.Cy);
			buffer[10] = Utility.LowByte(_wc.Cy);
			// Order bytes are cleared so the set call does not also change the z-order.
			buffer[12] = 0x00; // Zero out the rest of the settable parameters.
			buffer[13] = 0x00;
			buffer[14] = 0x00;
			buffer[15] = 0x00;
			result = winHllapi.WinStatus(ref buffer);
			winHllapi.DisconnectWindowServices(_id);
			return result;
		}

		#endregion

		#region Presentation Space

		/// <summary>
		/// Gets the contents of the presentation space as a string.
		/// </summary>
		/// <param name="_screen">The contents of the presentation space.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Get(ref string _screen)
		{
			byte[] buffer = (byte[])Array.CreateInstance(typeof(byte), MaxScreen);
			StatusCode result = winHllapi.CopyPS(ref buffer);
			// Busy and locked screens still return a usable copy, so the text is taken in those
			// cases too.
			if ((result == StatusCode.Ok) || (result == StatusCode.PresentationSpaceIsBusy) ||
				(result == StatusCode.KeyboardLocked))
			{
				int rows = 0;
				int cols = 0;
				int bufferSize = 0;
				if (GetSize(ref rows, ref cols) == StatusCode.Ok)
				{
					// Only rows times columns bytes are text. For example, 24x80 gives 1920, and
					// the rest of the 14256-byte buffer is ignored.
					bufferSize = rows * cols;
				}
				else
				{
					bufferSize = MaxScreen;
				}
				_screen = Utility.ByteArrayToString(buffer, bufferSize);
			}
			return result;
		}

		/// <summary>
		/// Gets the contents of the presentation space as a string.
		/// </summary>
		/// <param name="_screen">The contents of the presentation space.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetWithAttribs(out byte[] _screen)
		{
			_screen = new byte[0];
			byte[] sessionParm = System.Text.Encoding.ASCII.GetBytes("EAB");
			ushort sizeParm = (ushort)sessionParm.Length;
			StatusCode result = winHllapi.SetSessionParmsInternal(sessionParm, ref sizeParm);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			// Twice the plain screen buffer, because with EAB each position is followed by its
			// attribute byte.
			byte[] buffer = (byte[])Array.CreateInstance(typeof(byte), 28512);
			result = winHllapi.CopyPS(ref buffer);
			if ((result == StatusCode.Ok) || (result == StatusCode.PresentationSpaceIsBusy) ||
				(result == StatusCode.KeyboardLocked))
			{
				int rows = 0;
				int cols = 0;
				int bufferSize = 0;
				if (GetSize(ref rows, ref cols) == StatusCode.Ok)
				{
					// For 24x80 this gives 3840 bytes. When the size is unknown, only MaxScreen
					// bytes, half the buffer, are returned.
					bufferSize = rows * cols * 2; // (*2 for copy out attribs).
				}
				else
				{
					bufferSize = MaxScreen;
				}
				_screen = new byte[bufferSize]; // (* 2 for copy out attribs as much as cap size reported).
				Array.Copy(buffer, _screen, bufferSize);
			}
			// Options are restored only after a successful set. The early return above skips this
			// because nothing was changed.
			winHllapi.RestoreOptions();
			return result;
		}

		/// <summary>
		/// Gets the contents of the presentation space at the specified position as a string.
		/// </summary>
		/// <param name="_cursor">The starting position to copy from.</param>
		/// <param name="_screen">The contents of the presentation space.</param>
		/// <param name="_cb">The number of characters to copy out.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetString(ScreenPosition _cursor, ref string _screen, int _cb)
		{
			ushort pos;
			// Screen positions are turned into linear offsets for the current session. If that
			// fails, the session is treated as not connected.
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] buffer = (byte[])Array.CreateInstance(typeof(byte), _cb);
			StatusCode result = winHllapi.CopyPSToString(ref buffer, (ushort)_cb, pos);
			if ((result == StatusCode.Ok) || (result == StatusCode.PresentationSpaceIsBusy) ||
				(result == StatusCode.KeyboardLocked))
			{
				_screen = Utility.ByteArrayToString(buffer);
			}
			return result;
		}

		/// <summary>
		/// Sets the string on the host.  The string may contain embedded new line characters.
		/// </summary>
		/// <param name="_cursor">The starting position to write at.</param>
		/// <param name="_text">The text to write.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode SetString(ScreenPosition _cursor, string _text)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] guts = Utility.StringToByteArray(_text);
			ushort cb = (ushort)guts.Length;
			return winHllapi.CopyStringToPS(guts, cb, pos);
		}

		internal static StatusCode GetStringWithAttribs(ScreenPosition _cursor, ref string _screen, int _cb)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] guts = Utility.StringToByteArray("EAB");
			ushort cb = (ushort)guts.Length;
			StatusCode result = winHllapi.SetSessionParmsInternal(guts, ref cb);
			if (result != StatusCode.Ok)
			{
				return result;
			}
			// With EAB every character carries an attribute byte, so the buffer is doubled while
			// the length passed stays the character count.
			guts = (byte[])Array.CreateInstance(typeof(byte), _cb * 2);
			result = winHllapi.CopyPSToString(ref guts, (ushort)_cb, pos);
			if ((result == StatusCode.Ok) || (result == StatusCode.PresentationSpaceIsBusy) ||
				(result == StatusCode.KeyboardLocked))
			{
				_screen = Utility.ByteArrayToString(guts);
			}
			winHllapi.RestoreOptions();
			return result;
		}

		/// <summary>
		/// Searches the contents of the presentation space for the supplied string.
		/// </summary>
		/// <param name="_cursor">Location of the field found.</param>
		/// <param name="_searchText">String to look for.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Search(ref ScreenPosition _cursor, string _searchText)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] searchText = Utility.StringToByteArray(_searchText);
			ushort cb = (ushort)searchText.Length;
			StatusCode result = winHllapi.SearchPS(searchText, ref cb, pos);
			// A found position of zero means nothing usable was returned, so the cursor is left
			// where it was.
			if ((result == StatusCode.Ok) && (cb > 0))
			{
				// The host provides the location of the next character after
				// the search string.
				_cursor = Utility.PositionToCursor(winHllapi.Session, cb);
			}
			return result;
		}

		/// <summary>
		/// Gets the size of the presentation space.
		/// </summary>
		/// <param name="_rows">The number of rows.</param>
		/// <param name="_columns">The number of columns.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetSize(ref int _rows, ref int _columns)
		{
			// A session must be connected before its size can be read.
			if (!Utility.IsValidSession(Convert.ToChar(winHllapi.Session)))
			{
				return StatusCode.NotConnected;
			}
			if (!Utility.GetSessionSize(winHllapi.Session, out _rows, out _columns))
			{
				return StatusCode.UnknownError;
			}
			return StatusCode.Ok;
		}

		/// <summary>
		/// Sets the position of the host's cursor.
		/// </summary>
		/// <param name="_cursor">The position to move to.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Set(ScreenPosition _cursor)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			return winHllapi.SetCursorPos(pos);
		}

		/// <summary>
		/// Gets the current position of the host's cursor.
		/// </summary>
		/// <param name="_cursor">The current cursor position.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Get(out ScreenPosition _cursor)
		{
			// The cursor is preset to 0,0 so the out value is defined even when the query fails.
			_cursor = new ScreenPosition(0, 0);
			ushort pos;
			StatusCode result = winHllapi.QueryCursorLoc(out pos);
			if (result == StatusCode.Ok)
			{
				_cursor = Utility.PositionToCursor(winHllapi.Session, pos);
			}
			return result;
		}

		/// <summary>
		/// Sends a file to the host.
		/// </summary>
		/// <param name="_params">The command line string to send.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Send(string _params)
		{
			byte[] command = Utility.StringToByteArray(_params);
			return winHllapi.SendFile(command, (ushort)command.Length);
		}

		/// <summary>
		/// Receives a file from the host.
		/// </summary>
		/// <param name="_params">The command line string to receive.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Receive(string _params)
		{
			byte[] command = Utility.StringToByteArray(_params);
			return winHllapi.ReceiveFile(command, (ushort)command.Length);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Gets the field length of the current field.
		/// </summary>
		/// <param name="_cursor">Cursor position of the field.</param>
		/// <param name="_length">Length of the field.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetLength(ScreenPosition _cursor, ref int _length)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			// Two blanks mean the field at the position itself, with no direction and no
			// protection filter.
			byte[] cFieldId = { Convert.ToByte(' '), Convert.ToByte(' ') };
			ushort cb;
			StatusCode result = winHllapi.FindFieldLength(cFieldId, out cb, pos);
			_length = 0;
			if (result == StatusCode.Ok)
			{
				_length = cb;
			}
			return result;
		}

		/// <summary>
		/// Gets the field length of the next field.
		/// </summary>
		/// <param name="_cursor">Cursor position of the field.</param>
		/// <param name="_length">Length of the field.</param>
		/// <param name="_type">Whether field is protected or unprotected.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetNextLength(ScreenPosition _cursor, ref int _length, FieldType _type)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] cFieldId = new byte[2];
			// 'N' searches forward. The second byte filters by protection, and a blank accepts any
			// field.
			cFieldId[0] = Convert.ToByte('N');
			switch (_type)
			{
				case FieldType.Unprotected:	// look for unprotected.
					{
						cFieldId[1] = Convert.ToByte('U');
						break;
					}

				case FieldType.Protected: // look for protected
					{
						cFieldId[1] = Convert.ToByte('P');
						break;
					}

				default:
					{
						cFieldId[1] = Convert.ToByte(' ');
						break;
					}
			}
			ushort cb;
			StatusCode result = winHllapi.FindFieldLength(cFieldId, out cb, pos);
			_length = 0;
			if (result == StatusCode.Ok)
			{
				_length = cb;
			}
			return result;
		}

		/// <summary>
		/// Gets the field length of the previous field.
		/// </summary>
		/// <param name="_cursor">Cursor position of the field.</param>
		/// <param name="_length">Length of the field.</param>
		/// <param name="_type">Whether field is protected or unprotected.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetPreviousLength(ScreenPosition _cursor, ref int _length, FieldType _type)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] cFieldId = new byte[2];
			// 'P' as the first byte searches backward, unlike the 'N' used for next.
			cFieldId[0] = Convert.ToByte('P');
			switch (_type)
			{
				case FieldType.Unprotected:	// Look for unprotected.
					{
						cFieldId[1] = Convert.ToByte('U');
						break;
					}

				case FieldType.Protected: // Look for protected.
					{
						cFieldId[1] = Convert.ToByte('P');
						break;
					}

				default:
					{
						cFieldId[1] = Convert.ToByte(' ');
						break;
					}
			}
			ushort cb;
			StatusCode result = winHllapi.FindFieldLength(cFieldId, out cb, pos);
			_length = 0;
			if (result == StatusCode.Ok)
			{
				_length = cb;
			}
			return result;
		}

		/// <summary>
		/// Gets the position of the beginning of the current field.
		/// </summary>
		/// <param name="_cursor">Position of the field.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetPosition(ref ScreenPosition _cursor)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte blank = Convert.ToByte(' ');
			byte[] cFieldId = { blank, blank };
			ushort cb;
			StatusCode result = winHllapi.FindFieldPos(cFieldId, out cb, pos);
			if (result == StatusCode.Ok)
			{
				_cursor = Utility.PositionToCursor(winHllapi.Session, cb);
			}
			return result;
		}

		/// <summary>
		/// Gets the position of the beginning of the next field.
		/// </summary>
		/// <param name="_cursor">Position of the field.</param>
		/// <param name="_type">Field type protected or unprotected.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetNextPosition(ref ScreenPosition _cursor, FieldType _type)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] cFieldId = new byte[2];
			cFieldId[0] = Convert.ToByte('N');
			switch (_type)
			{
				case FieldType.Unprotected:	// Look for unprotected.
					{
						cFieldId[1] = Convert.ToByte('U');
						break;
					}

				case FieldType.Protected: // Look for protected.
					{
						cFieldId[1] = Convert.ToByte('P');
						break;
					}

				default:
					{
						cFieldId[1] = Convert.ToByte(' ');
						break;
					}
			}
			ushort cb;
			StatusCode result = winHllapi.FindFieldPos(cFieldId, out cb, pos);
			if (result == StatusCode.Ok)
			{
				_cursor = Utility.PositionToCursor(winHllapi.Session, cb);
			}
			return result;
		}

		/// <summary>
		/// Gets the position of the beginning of the previous field.
		/// </summary>
		/// <param name="_cursor">Position of the field.</param>
		/// <param name="_type">Field type protected or unprotected.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetPreviousPosition(ref ScreenPosition _cursor, FieldType _type)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] cFieldId = new byte[2];
			cFieldId[0] = Convert.ToByte('P');
			switch (_type)
			{
				case FieldType.Unprotected:	// Look for unprotected.
					{
						cFieldId[1] = Convert.ToByte('U');
						break;
					}

				case FieldType.Protected: // Look for protected.
					{
						cFieldId[1] = Convert.ToByte('P');
						break;
					}

				default:
					{
						cFieldId[1] = Convert.ToByte(' ');
						break;
					}
			}
			ushort cb;
			StatusCode result = winHllapi.FindFieldPos(cFieldId, out cb, pos);
			if (result == StatusCode.Ok)
			{
				_cursor = Utility.PositionToCursor(winHllapi.Session, cb);
			}
			return result;
		}

		/// <summary>
		/// Gets the text in the field at the specified cursor position.
		/// </summary>
		/// <param name="_cursor">The current cursor position.</param>
		/// <param name="_fieldText">The text of the field.</param>
		/// <param name="_toCopy">The number of characters to copy out.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetText(ScreenPosition _cursor, ref string _fieldText, int _toCopy)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] buffer = new byte[_toCopy];
			StatusCode result = winHllapi.CopyFieldToString(ref buffer, (ushort)_toCopy, pos);
			// Truncated data still fills the buffer up to the requested count, so the partial text
			// is returned.
			if ((result == StatusCode.Ok) || (result == StatusCode.DataTruncated))
			{
				_fieldText = Utility.ByteArrayToString(buffer);
			}
			return result;
		}

		/// <summary>
		/// Replaces the text in the field at the current cursor position.
		/// </summary>
		/// <param name="_cursor">The current cursor position.</param>
		/// <param name="_fieldText">The text to insert in the field.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode SetText(ScreenPosition _cursor, string _fieldText)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] guts = Utility.StringToByteArray(_fieldText);
			return winHllapi.CopyStringToField(guts, (ushort)guts.Length, pos);
		}

		/// <summary>
		/// Searches the contents of the presentation space for the beginning of the field that contains the specified text.  
		/// </summary>
		/// <param name="_cursor">The starting position to search from.</param>
		/// <param name="_searchText">The text to look for in the display.</param>
		/// <returns></returns>
		internal static StatusCode SearchField(ref ScreenPosition _cursor, string _searchText)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			byte[] searchText = Utility.StringToByteArray(_searchText);
			ushort cb = (ushort)searchText.Length;
			StatusCode result = winHllapi.SearchField(searchText, ref cb, pos);
			if (result == StatusCode.Ok)
			{
				// The host provides the location of the cursor.
				_cursor = Utility.PositionToCursor(winHllapi.Session, cb);
			}
			return result;
		}

		/// <summary>
		/// Gets the attribute of the field at the specified cursor location.
		/// </summary>
		/// <param name="_cursor">The cursor position.</param>
		/// <param name="_attribute">The attribute of the field.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Attribute(ScreenPosition _cursor, ref byte _attribute)
		{
			ushort pos;
			if (!Utility.CursorToPosition(_cursor, winHllapi.Session, out pos))
			{
				return StatusCode.NotConnected;
			}
			ushort cb;
			StatusCode result = winHllapi.QueryFieldAttribute(out cb, pos);
			if (result == StatusCode.Ok)
			{
				// Convert.ToByte throws OverflowException if the returned value exceeds 255.
				_attribute = Convert.ToByte(cb);
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Starts an instance of the emulation window.
		/// </summary>
		/// <param name="_qwsPath">Full path the emulation executable.</param>
		/// <param name="_sessionName">The name to associate the session with.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode StartSession(string _qwsPath, string _sessionName)
		{
			string shortcut = "-z" + _sessionName;
			Process p = new Process();
			ProcessStartInfo info = new ProcessStartInfo(_qwsPath, shortcut);
			p.StartInfo = info;
			if (!p.Start())
			{
				return StatusCode.StartProcessError;
			}
			// The main window handle is valid only once the emulator is idle. After 10 seconds
			// without idle, the start is reported as failed and nothing is mapped.
			if (p.WaitForInputIdle(10000))
			{
				p.Refresh();
				// A name still mapped, for example after its emulator was closed outside Close, is
				// pointed at the new window.
				mapping[_sessionName] = p.MainWindowHandle;
				p.Dispose();
				return StatusCode.Ok;
			}
			else
			{
				p.Dispose();
				return StatusCode.UnknownError;
			}
		}

		/// <summary>
		/// Starts an instance of the HLLAPI emulation window.
		/// </summary>
		/// <param name="_hostname">The IP Address or DNS name of the host to connect to.</param>
		/// <param name="_id">The session identifier.</param>
		/// <param name="_port">The emulation port.</param>
		/// <param name="_termType">The emulation type.</param>
		/// <param name="_luName">The terminal name.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Start(string _qwsPath, string _hostname, ref char _id, int _port, string _termType, string _luName)
		{
			if (string.IsNullOrEmpty(_qwsPath))
			{
				throw new ArgumentException("No path to program specified.", "_qwsPath");
			}
			if (string.IsNullOrEmpty(_hostname))
			{
				throw new ArgumentException("Host name not specified.", "_hostname");
			}
			if (!File.Exists(_qwsPath))
			{
				throw new FileNotFoundException(string.Format("The file '{0}' does not exist.", _qwsPath), _qwsPath);
			}
			if (!Utility.IsValidSession(_id))
			{
				return StatusCode.InvalidPsId;
			}
			// A taken id is swapped for a free one and returned through the ref parameter. A blank
			// means none is left.
			if (Utility.IsSessionUsed(_id))
			{
				_id = Utility.FindUnusedSessionId();
			}
			if (_id == ' ')
			{
				return StatusCode.TooManySessions;
			}
			// Build a temporary script file that gets passed into the emulator.
			string tempFile = Path.GetTempFileName();
			ScriptInfo si = new ScriptInfo(tempFile, _hostname, _id, _port, _termType, _luName);
			// The result is ignored, so a failed write still launches the emulator with an
			// incomplete script.
			WriteScriptFile(si);
			string shortcut = string.Format("-s{0}", tempFile);
			Process p = new Process();
			ProcessStartInfo info = new ProcessStartInfo(_qwsPath, shortcut);
			p.StartInfo = info;
			if (!p.Start())
			{
				return StatusCode.StartProcessError;
			}
			if (p.WaitForInputIdle(10000))
			{
				p.Refresh();
				mapping[_id.ToString()] = p.MainWindowHandle;
				// The temp file is deleted on both branches. It is left behind only if Start
				// throws or returns false.
				File.Delete(tempFile);
				p.Dispose();
				return StatusCode.Ok;
			}
			else
			{
				File.Delete(tempFile);
				p.Dispose();
				return StatusCode.UnknownError;
			}
		}

		/// <summary>
		/// Writes the temporary script file that the emulator reads.
		/// </summary>
		/// <param name="_si">The emulator settings to write out.</param>
		/// <returns>True if successful, false otherwise.</returns>
		internal static bool WriteScriptFile(ScriptInfo _si)
		{
			try
			{
				using (StreamWriter sw = new StreamWriter(_si.Filepath))
				{
					sw.WriteLine("hllapisessionid {0}", _si.Id.ToString());
					sw.WriteLine("port {0}", _si.Port);
					string type = _si.Termtype;
					// Optional settings are written only when non-blank. Hostname is always
					// written last as the connect line, and it must not be null.
					if (!string.IsNullOrEmpty(type) && (type.Trim().Length > 0))
					{
						sw.WriteLine("terminal {0}", type.Trim());
					}
					string luName = _si.Luname;
					if (!string.IsNullOrEmpty(luName) && (luName.Trim().Length > 0))
					{
						sw.WriteLine("luname {0}", luName.Trim());
					}
					sw.WriteLine("connect {0}", _si.Hostname.Trim());
					sw.Close();
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Attempts to close the emulation window.
		/// </summary>
		/// <param name="_id">The session identifier.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode Close(string _id)
		{
			IntPtr windowHandle;
			// Only sessions started through this class can be closed. An unknown or already closed
			// id gives InvalidPsId.
			if (!mapping.TryGetValue(_id, out windowHandle))
			{
				return StatusCode.InvalidPsId;
			}
			if (!Utility.CloseWindow(windowHandle))
			{
				return StatusCode.UnknownError;
			}
			// The entry is removed only after the window closes, so a failed close can be tried
			// again.
			mapping.Remove(_id);
			return StatusCode.Ok;
		}

		/// <summary>
		/// Gets the available sessions from the WSCTL query sessions function.
		/// </summary>
		/// <param name="_sessions">User buffer that holds information about the active sessions.</param>
		/// <param name="_numSessions">Actual buffer size required, or number of 12-byte entries returned.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode GetSessions(ref string _sessions, out int _numSessions)
		{
			_numSessions = 0;
			// Room for 26 entries of 12 bytes each.
			ushort buffSize = 26 * 12;
			byte[] buffer = new byte[buffSize];
			StatusCode result = winHllapi.QuerySessions(ref buffer, ref buffSize);
			// On ParameterError the returned size is passed back so the caller can learn how much
			// space is needed. The session string is left untouched.
			if (result == StatusCode.ParameterError)
			{
				_numSessions = buffSize;
			}
			else if (result == StatusCode.Ok)
			{
				// On success the returned value is taken as an entry count, so count times 12
				// bytes are converted.
				_numSessions = buffSize;
				_sessions = Utility.ByteArrayToString(buffer, _numSessions * 12);
			}
			return result;
		}

		/// <summary>
		/// Sets the session options.
		/// </summary>
		/// <param name="_options">The options to set on the session.</param>
		/// <param name="_cb">The options may not contain the same number of bytes the method expects.  The expected number of bytes is
		/// returned in this parameter.</param>
		/// <returns>An error code if the operation completes unsuccessfully.</returns>
		internal static StatusCode SetSessionOptions(string _options, ref int _cb)
		{
			byte[] parms = Utility.StringToByteArray(_options);
			// The caller's count is sent and then replaced with the value the emulator hands back,
			// which is the size it expects.
			ushort cb = (ushort)_cb;
			StatusCode result =   winHllapi.SetSessionParms(parms, ref cb);
			_cb = cb;
			return result;
		}

		#endregion
	}
}

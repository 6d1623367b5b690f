/*
 * Provides static helpers for an emulator session API: packing and splitting 16- and 32-bit
 * values, converting between row/column cursors and linear screen positions, and finding sessions
 * by their single-letter id. Session geometry and the window-handle table come from named shared
 * memory blocks. Each reader calls Interop.Attach, checks Interop.BufferPtr, copies the block into
 * a managed struct with Marshal.PtrToStructure, and then calls Interop.Detach. Because
 * Interop.BufferPtr is static state shared by every reader, each read runs this whole sequence
 * before the next one starts. Window checks use Win32 calls to match the foreground window against
 * the handle table.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    #region Utility

    /// <summary>
    /// Holds only static members; the session and position helpers are internal, while the word and
    /// byte packers are public.
    /// </summary>
    public class Utility
    {
        #region Constructors

        /// <summary>
        /// The private constructor stops the class from being instantiated.
        /// </summary>
        private Utility() { }

        #endregion

        #region Public and Internal Methods

        /// <summary>
        /// Places low in bits 0–7 and high in bits 8–15, so MakeWord(0x34, 0x12) gives 0x1234.
        /// </summary>
        public static ushort MakeWord(byte low, byte high)
        {
            return (ushort)((low & 0xFF) | ((high & 0xFF) << 8));
        }

        /// <summary>
        /// Places low in bits 0–15 and high in bits 16–31, so MakeLong(0x5678, 0x1234) gives
        /// 0x12345678.
        /// </summary>
        public static uint MakeLong(ushort low, ushort high)
        {
            return (uint)((uint)(low & 0xFFFF) | ((uint)(high & 0xFFFF) << 16));
        }

        /// <summary>
        /// LowWord and HighWord reverse MakeLong: for 0x12345678 they return 0x5678 and 0x1234.
        /// </summary>
        public static ushort LowWord(uint value)
        {
            return (ushort)(value & 0xFFFF);
        }

        public static ushort HighWord(uint value)
        {
            return (ushort)((value >> 16) & 0xFFFF);
        }

        /// <summary>
        /// LowByte and HighByte reverse MakeWord: for 0x1234 they return 0x34 and 0x12.
        /// </summary>
        public static byte LowByte(ushort value)
        {
            return (byte)(value & 0xFF);
        }

        public static byte HighByte(ushort value)
        {
            return (byte)((value >> 8) & 0xFF);
        }

        /// <summary>
        /// Converts a 1-based row and column into a 1-based linear position, using the session's
        /// line length from shared memory. It returns false only for an id that is not a letter.
        /// When the columns cannot be read, position keeps its initial value of 0.
        /// </summary>
        internal static bool CursorToPosition(ScreenPosition cursorPosition, char sessionID, out ushort position)
        {
            position = 0;
            if (IsValidSession(sessionID) == false)
            {
                return false;
            }

            Int32 _columns = 0;
            if (GetColumnsForSession(sessionID, out _columns) == true)
            {
                //Validate rows and columns
                if (cursorPosition.Row < 1)
                {
                    cursorPosition.Row = 1;
                }
                if (cursorPosition.Column < 1)
                {
                    cursorPosition.Column = 1;
                }

                // Rows and columns below 1 are first raised to 1. Example with 80 columns: row 2,
                // column 5 gives (1 * 80) + 5 = 85. No upper bound is applied, so a large row can
                // wrap when cast to ushort.
                position = (ushort)(((cursorPosition.Row - 1) * _columns) +
                                     cursorPosition.Column);
            }

            return true;
        }

        /// <summary>
        /// Inverse of CursorToPosition. A position below 1 throws before the session is checked,
        /// and an invalid id returns (0, 0). When the size cannot be read, the row and column stay
        /// 0.
        /// </summary>
        internal static ScreenPosition PositionToCursor(char sessionID, int position)
        {
            if (position < 1)
            {
                throw new ArgumentOutOfRangeException("position", "Position must be greater than zero.");
            }

            // Makes the position zero-based so that division and remainder give the row and column
            // directly.
            --position;

            ScreenPosition _position = new ScreenPosition(0, 0);
            if (IsValidSession(sessionID) == false)
            {
                return _position;
            }

            Int32 _columns = 0, _rows = 0;
            if (GetSessionSize(sessionID, out _rows, out _columns) == true)
            {
                // With 80 columns, position 85 becomes 84, so the row is 84 / 80 + 1 = 2 and the
                // column is 84 % 80 + 1 = 5. This matches the CursorToPosition example.
                _position.Row = (position / _columns) + 1;
                _position.Column = (position % _columns) + 1;

                // On a 24x80 screen, position 1921 gives row 25, which is past the last row, so it
                // throws; position 1920 still maps to row 24, column 80.
                if (_position.Row > _rows)
                {
                    throw new ArgumentOutOfRangeException("position", "Position outside of presentation space.");
                }
            }

            return _position;
        }

        /// <summary>
        /// Reads the session's row count and line length from its shared memory block. Callers get
        /// the 24x80 defaults when the id is invalid or the block cannot be attached.
        /// </summary>
        internal static bool GetSessionSize(char sessionID, out Int32 rows, out Int32 columns)
        {
            rows = 24;
            columns = 80;
            if (IsValidSession(sessionID) == false)
            {
                return false;
            }

            // The id is upper-cased, so 'b' and 'B' read the same block.
            Interop.Attach(string.Format("QwsSharedMem{0}", char.ToUpper(sessionID)),
                            (UInt32)Marshal.SizeOf(typeof(Interop.QwsSharedMem)));

            if (Interop.BufferPtr == IntPtr.Zero)
            {
                return false;
            }

            Interop.QwsSharedMem s = (Interop.QwsSharedMem)Marshal.PtrToStructure(Interop.BufferPtr, typeof(Interop.QwsSharedMem));

            columns = s.LINELEN;
            rows = s.ROWS;
            // Detaches only after both fields have been copied out of the managed struct.
            Interop.Detach();

            return true;
        }

        /// <summary>
        /// Maps each StatusCode to a fixed human-readable message; the strings are display text and
        /// have no other use in this class.
        /// </summary>
        internal static string ErrorToString(StatusCode code)
        {
            string message;

            switch (code)
            {
                case StatusCode.Ok:
                    message = "Successful";
                    break;
                case StatusCode.NotConnected:
                    message = "Not Connected To Presentation Space";
                    break;
                case StatusCode.ParameterError:
                    message = "Parameter Error/Invalid Function";
                    break;
                case StatusCode.FileTransferComplete:
                    message = "File Transfer Complete";
                    break;
                case StatusCode.PresentationSpaceIsBusy:
                    message = "File Transfer Complete / segmented, or Presentation Space is Busy";
                    break;
                case StatusCode.KeyboardLocked:
                    message = "Inhibited/Keyboard Locked";
                    break;
                case StatusCode.DataTruncated:
                    message = "Data Truncated";
                    break;
                case StatusCode.InvalidPosition:
                    message = "Invalid Presentation Space Position";
                    break;
                case StatusCode.NotAvailable:
                    message = "Unavailable Operation";
                    break;
                case StatusCode.SystemError:
                    message = "System Error";
                    break;
                case StatusCode.NotSupported:
                    message = "Function Not Supported";
                    break;
                case StatusCode.SessionNotAvailable:
                    message = "Resource is unavailable";
                    break;
                case StatusCode.SessionEnded:
                    message = "The session was stopped";
                    break;
                case StatusCode.UndefinedKey:
                    message = "Undefined Key Combination";
                    break;
                case StatusCode.OIAUpdated:
                    message = "OIA Updated";
                    break;
                case StatusCode.PresentationSpaceUpdated:
                    message = "Presentation Space Updated";
                    break;
                case StatusCode.BothUpdated:
                    message = "Presentation Space And OIA Updated";
                    break;
                case StatusCode.NoSuchField:
                    message = "No Such Field Found";
                    break;
                case StatusCode.NoKeysAvailable:
                    message = "No Keystrokes are available";
                    break;
                case StatusCode.PresentationSpaceChanged:
                    message = "Presentation Space or OIA changed";
                    break;
                case StatusCode.FileTransferAborted:
                    message = "File transfer aborted";
                    break;
                case StatusCode.ZeroLengthField:
                    message = "Field length is zero";
                    break;
                case StatusCode.KeystrokeOverflow:
                    message = "Keystroke overflow";
                    break;
                case StatusCode.AlreadyConnected:
                    message = "Other application already connected";
                    break;
                case StatusCode.InboundMessageCancelled:
                    message = "Message sent inbound to host cancelled";
                    break;
                case StatusCode.OutboundMessageCancelled:
                    message = "Outbound trans from host cancelled";
                    break;
                case StatusCode.ContactLost:
                    message = "Contact with host was lost";
                    break;
                case StatusCode.SuccessButDisabled:
                    message = "The function was successful";
                    break;
                case StatusCode.RequestNotComplete:
                    message = "The requested function was not completed";
                    break;
                case StatusCode.DDMAlreadyConnected:
                    message = "One DDM session already connected";
                    break;
                case StatusCode.DisconnectedAsyncPending:
                    message = "Disconnected with async requests pending";
                    break;
                case StatusCode.BufferInUse:
                    message = "Specified buffer currently in use";
                    break;
                case StatusCode.NoMatchingRequest:
                    message = "No matching request found";
                    break;
                case StatusCode.ApiLockError:
                    message = "API already locked or unlocked";
                    break;
                case StatusCode.InvalidFunctionNumber:
                    message = "Invalid function number";
                    break;
                case StatusCode.FileNotFound:
                    message = "File Not Found";
                    break;
                case StatusCode.AccessDenied:
                    message = "Access Denied";
                    break;
                case StatusCode.InsufficientMemory:
                    message = "Insufficient Memory";
                    break;
                case StatusCode.InvalidEnvironment:
                    message = "Invalid environment";
                    break;
                case StatusCode.InvalidFormat:
                    message = "Invalid format";
                    break;
                case StatusCode.InvalidPsId:
                    message = "Invalid Presentation Space ID";
                    break;
                case StatusCode.InvalidRowColumn:
                    message = "Invalid Row or Column Code";
                    break;
                case StatusCode.HllapiNotFound:
                    message = "HLLAPI DLL not found or could not be loaded";
                    break;
                // Any value not listed above, including an undefined cast integer, gets the
                // generic message.
                default:
                    message = "Unknown or invalid error number";
                    break;
            }

            return message;
        }

        /// <summary>
        /// Gets the session id of the foreground window if it is a emulator session.
        /// Otherwise returns the null character.
        /// </summary>
        internal static char ForegroundSession()
        {
            char sessionId = '\0';
            // The foreground window must first pass FindTopDisplayWindow. The visible screen child
            // window it returns is then looked up in the shared handle index.
            IntPtr foreGroundWindow = Interop.GetForegroundWindow();
            if (foreGroundWindow != IntPtr.Zero)
            {
                // Verify that the foreground window is an emulator window
                IntPtr emulatorHwnd = FindTopDisplayWindow(foreGroundWindow);
                if (emulatorHwnd != IntPtr.Zero)
                {
                    // Retrieve the window handle index 
                    Interop.Attach("QwsHandleIdx", (uint)Marshal.SizeOf(typeof(Interop.QwsHandleIndex)));
                    // If the index block cannot be attached, the method falls through and returns
                    // '\0'.
                    if (Interop.BufferPtr != IntPtr.Zero)
                    {
                        Interop.QwsHandleIndex sd = (Interop.QwsHandleIndex)
                                   Marshal.PtrToStructure(Interop.BufferPtr, typeof(Interop.QwsHandleIndex));

                        // Loop to find the matching session id
                        bool found = false;
                        // Scans the 26 handle slots and stops at the first match.
                        for (int cnt = 0; cnt < 26 && !found; cnt++)
                        {
                            if (sd.WindowHandle[cnt] == emulatorHwnd)
                            {
                                // Slot index maps to the letter, so slot 0 is 'A' and slot 2 is
                                // 'C'.
                                sessionId = (char)(cnt + 'A');
                                found = true;
                            }
                        }
                        // Detach the memory
                        Interop.Detach();
                    }
                }
            }

            return sessionId;
        }

        /// <summary>
        /// The byte is converted to the char with the same code, so 65 is checked as 'A'.
        /// </summary>
        internal static bool IsValidSession(byte _id)
        {
            return Utility.IsValidSession(Convert.ToChar(_id));
        }

        /// <summary>
        /// Only the ASCII letters A–Z and a–z are accepted, in either case; digits, symbols and
        /// accented letters are rejected.
        /// </summary>
        internal static bool IsValidSession(char _id)
        {
            if ((_id >= 'A' && _id <= 'Z')
                || (_id >= 'a' && _id <= 'z'))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns a string or a convertible value into a byte, returning false instead of throwing.
        /// _b is 0 whenever the result is false.
        /// </summary>
        internal static bool GetByte(object _o, out byte _b)
        {
            _b = (byte)0x00;

            // Null, or any object whose ToString is empty, is rejected before conversion.
            if (_o == null || string.IsNullOrEmpty(_o.ToString()))
            {
                return false;
            }

            try
            {
                if (_o.GetType() == typeof(string))
                {
                    // Numeric text from "0" to "255" parses as a number, so "7" gives 7. Any other
                    // text falls back to the code of its first character, so "A" gives 65 and
                    // "300" gives 51, the code of '3'.
                    if (!byte.TryParse(_o.ToString(), out _b))
                    {
                        _b = Convert.ToByte(_o.ToString()[0]);
                    }
                }
                else
                {
                    // Non-string values go through Convert.ToByte, so an int 300 or a
                    // non-convertible object throws and is turned into false.
                    _b = Convert.ToByte(_o);
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports whether the session's slot in the shared handle index holds a non-zero window
        /// handle. It returns false when the block cannot be attached.
        /// </summary>
        internal static bool IsSessionUsed(char _id)
        {
            Interop.Attach("QwsHandleIdx", (uint)Marshal.SizeOf(typeof(Interop.QwsHandleIndex)));
            if (Interop.BufferPtr == IntPtr.Zero)
            {
                return false;
            }

            // The letter is upper-cased because it is used directly as a table index, so after
            // this step it must lie in A–Z.
            if (Char.IsLower(_id))
            {
                _id = Char.ToUpper(_id);
            }

            Interop.QwsHandleIndex si = (Interop.QwsHandleIndex)
                               Marshal.PtrToStructure(Interop.BufferPtr, typeof(Interop.QwsHandleIndex));

            // 'A' maps to index 0 and 'Z' to index 25.
            bool used = si.WindowHandle[_id - 'A'] != IntPtr.Zero;

            Interop.Detach();

            return used;
        }

        /// <summary>
        /// Returns the highest letter whose handle slot is empty. It returns a space when every
        /// slot is used or the index cannot be attached.
        /// </summary>
        internal static char FindUnusedSessionId()
        {
            char lastUnassigned = ' ';

            Interop.Attach("QwsHandleIdx", (uint)Marshal.SizeOf(typeof(Interop.QwsHandleIndex)));
            if (Interop.BufferPtr == IntPtr.Zero)
            {
                return lastUnassigned;
            }

            Interop.QwsHandleIndex si = (Interop.QwsHandleIndex)
                               Marshal.PtrToStructure(Interop.BufferPtr, typeof(Interop.QwsHandleIndex));

            // Count backwards from Z to A. Z was chosen because the chance of two apps
            // stepping through the alphabet at the same time starting at different ends
            // is minimum.
            for (char id = 'Z'; id >= 'A'; id--)
            {
                int index = id - 'A';

                // If Z and Y are in use but X is free, the search stops at X.
                if (si.WindowHandle[index] == IntPtr.Zero)
                {
                    lastUnassigned = id;
                    break;
                }
            }

            Interop.Detach();

            return lastUnassigned;
        }

        /// <summary>
        /// PostMessage only queues the command and does not wait for the window to handle it. The
        /// result tells whether queuing succeeded, not whether the window closed.
        /// </summary>
        internal static bool CloseWindow(IntPtr _hwnd)
        {
            // 0x0111 is WM_COMMAND
            return Interop.PostMessage(_hwnd, 0x0111u, new IntPtr(1022), IntPtr.Zero);
        }

        /// <summary>
        /// Keeps only the low 8 bits of each UTF-16 character, one byte per char. 'é' (U+00E9)
        /// becomes 0xE9, but U+0141 also becomes 0x41, so characters above 255 lose data.
        /// </summary>
        internal static byte[] StringToByteArray(string _in)
        {
            char[] ca = _in.ToCharArray();
            byte[] ret = new byte[ca.Length];
            int i = 0;
            foreach (char c in ca)
            {
                ret[i++] = (byte)c;
            }
            return ret;
        }

        /// <summary>
        /// Widens each byte to the char with the same code (0–255), the reverse of
        /// StringToByteArray for characters up to U+00FF.
        /// </summary>
        internal static string ByteArrayToString(byte[] _in)
        {
            char[] ca = new char[_in.Length];
            int i = 0;
            foreach (byte b in _in)
            {
                ca[i++] = (char)b;
            }
            return new string(ca);
        }

        /// <summary>
        /// Converts at most _cb bytes, capped at the array length. With _cb 3 and a 5-byte array,
        /// only the first three bytes are used.
        /// </summary>
        internal static string ByteArrayToString(byte[] _in, int _cb)
        {
            int cc = Math.Min(_cb, _in.Length);
            char[] ca = new char[cc];
            int i = 0;
            foreach (byte b in _in)
            {
                if (i >= cc)
                {
                    return new string(ca);
                }
                ca[i++] = (char)b;
            }
            return new string(ca);
        }

        /// <summary>
        /// Reads only the line length from the session's shared memory, defaulting to 80 columns.
        /// The id is not validated here, so callers such as CursorToPosition check it first.
        /// </summary>
        internal static bool GetColumnsForSession(char _id, out Int32 _columns)
        {
            _columns = 80;

            Interop.Attach(string.Format("QwsSharedMem{0}", char.ToUpper(_id)), (uint)Marshal.SizeOf(typeof(Interop.QwsSharedMem)));
            if (Interop.BufferPtr == IntPtr.Zero)
            {
                return false;
            }

            Interop.QwsSharedMem sd = (Interop.QwsSharedMem)Marshal.PtrToStructure(Interop.BufferPtr,
                                      typeof(Interop.QwsSharedMem));

            _columns = sd.LINELEN;
            Interop.Detach();

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Accepts a top-level window only if its class name matches one of the two emulator
        /// classes, ignoring case. It then returns the first visible child window whose class is
        /// "ChildClass", or IntPtr.Zero when none is found.
        /// </summary>
        private static IntPtr FindTopDisplayWindow(IntPtr _foregroundWindow)
        {
            StringBuilder className = new StringBuilder(100);
            // GetClassName returns 0 on failure, and a window with an unreadable class is treated
            // as not being an emulator window.
            if (Interop.GetClassName(_foregroundWindow, className, className.Capacity) == 0)
            {
                return IntPtr.Zero;
            }

            string clsName = className.ToString();

            // Verify that it's a QWS3270X or QWS3270S emulator
            bool isEmulatorWindow = string.Compare(clsName, "QWS3270X", true) == 0 ||
                                    string.Compare(clsName, "QWS3270S", true) == 0;

            // The 100-character buffer is reused below for each child's class name.
            if (!isEmulatorWindow)
            {
                return IntPtr.Zero;
            }

            // Retrieve the child window
            IntPtr childWindow = Interop.GetWindow(_foregroundWindow, Interop.GWC.CHILD);

            // Walks the first-level children in order using GWC.CHILD and then HWNDNEXT; deeper
            // descendants are not searched.
            while (childWindow != IntPtr.Zero)
            {
                // A child whose class name cannot be read is skipped rather than ending the
                // search.
                if (Interop.GetClassName(childWindow, className, className.Capacity) != 0)
                {
                    // If the window class name is ChildClass and is visible, it is the emulator's screen window
                    if (string.Compare(className.ToString(), "ChildClass", true) == 0 &&
                        Interop.IsWindowVisible(childWindow))
                    {
                        return childWindow;
                    }
                }

                // Check the next window                    
                childWindow = Interop.GetWindow(childWindow, Interop.GWC.HWNDNEXT);
            }

            // Reached when no visible "ChildClass" child exists, for example while the screen
            // window is hidden.
            return IntPtr.Zero;
        }

        #endregion
    }

    #endregion
}

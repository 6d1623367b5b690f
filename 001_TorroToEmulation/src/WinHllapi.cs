/*
 * Wraps the single WinHLLAPI export of whllapi.dll in one method per HLLAPI function. Each wrapper
 * picks a number from Functions, builds a byte buffer and the two ushort slots, and turns the
 * value the DLL leaves in one slot into a StatusCode. Most wrappers read the status from the
 * position slot, but SendKey, Wait, QueryCursorLoc, CopyOIA and Pause put a zero local in that
 * slot and return it, so the argument order does not match the parameter names. Two pieces of
 * state last between calls: the session letter that Connect records, Disconnect clears and Wait
 * sends, and a cached copy of the last parameter string given to SetSessionParms, which
 * RestoreOptions sends again.
 */
namespace TorroTo.Emulation {
    using System.Runtime.InteropServices;
    using System.Text;

    internal class WinHllapi {

        /// <summary>
        /// HLLAPI function numbers, each placed in the by-ref number argument of WinHLLAPI by a
        /// wrapper below; SET_SESSION_PARAMS is shared by SetSessionParms, SetSessionParmsInternal
        /// and RestoreOptions.
        /// </summary>
        internal struct Functions {
            internal const int CONNECT_PS               = 1;
            internal const int DISCONNECT_PS            = 2;
            internal const int SEND_KEY                 = 3;
            internal const int WAIT                     = 4;
            internal const int COPY_PS                  = 5;
            internal const int SEARCH_PS                = 6;
            internal const int QUERY_CURSOR_LOC         = 7;
            internal const int COPY_PS_TO_STRING        = 8;
            internal const int SET_SESSION_PARAMS       = 9;
            internal const int QUERY_SESSIONS           = 10;
            internal const int RESERVE                  = 11;
            internal const int RELEASE                  = 12;
            internal const int COPY_OIA                 = 13;
            internal const int QUERY_FIELD_ATTRIBUTE    = 14;
            internal const int COPY_STRING_TO_PS        = 15;
            internal const int PAUSE                    = 18;
            internal const int QUERY_SYSTEM             = 20;
            internal const int RESET_SYSTEM             = 21;
            internal const int QUERY_SESSION_STATUS     = 22;
            internal const int START_HOST_NOTIFICATION  = 23;
            internal const int QUERY_HOST_UPDATE        = 24;
            internal const int STOP_HOST_NOTIFICATION   = 25;
            internal const int SEARCH_FIELD             = 30;
            internal const int FIND_FIELD_POSITION      = 31;
            internal const int FIND_FIELD_LENGTH        = 32;
            internal const int COPY_STRING_TO_FIELD     = 33;
            internal const int COPY_FIELD_TO_STRING     = 34;
            internal const int SET_CURSOR               = 40;
            internal const int START_CLOSE_INTERCEPT    = 41;
            internal const int QUERY_CLOSE_INTERCEPT    = 42;
            internal const int STOP_CLOSE_INTERCEPT     = 43;
            internal const int START_KEYSTROKE_INTERCEPT = 50;
            internal const int GET_KEY                  = 51;
            internal const int POST_INTERCEPT_STATUS    = 52;
            internal const int STOP_KEYSTROKE_INTERCEPT = 53;
            internal const int SEND_FILE                = 90;
            internal const int RECEIVE_FILE             = 91;
            internal const int CONVERT_POSITION         = 99;
            internal const int CONNECT_WINDOW_SERVICES  = 101;
            internal const int DISCONNECT_WINDOW_SERVICES = 102;
            internal const int QUERY_WINDOW_COORDINATES = 103;
            internal const int WINDOW_STATUS            = 104;
            internal const int CHANGE_PS_WINDOW_NAME    = 106;
        }

        /// <summary>
        /// Settings passed through SetSessionParms, kept so RestoreOptions can send them again
        /// later.
        /// </summary>
        TorroTo.Emulation.SessionOptions sessionOptions = new TorroTo.Emulation.SessionOptions();
        /// <summary>
        /// Session letter recorded by Connect on an accepted status and reset to (char)0 by
        /// Disconnect; Wait sends its low byte as the session to wait on.
        /// </summary>
        char session;

        //	Routines to manage access to the DLL

        /// <summary>
        /// HLLAPI entry point of the emulator DLL.
        /// </summary>
        /// <param name="number">
        /// HLLAPI function number.
        /// </param>
        /// <param name="buf">
        /// Buffer that contains the information to be received from or sent to the DLL.
        /// </param>
        /// <param name="len">
        /// Length of byte array.
        /// </param>
        /// <param name="pos">
        /// Position on the presentation space; on return, the status code.
        /// </param>
        [DllImport("whllapi.dll", CallingConvention=CallingConvention.StdCall, 
             EntryPoint="WinHLLAPI", CharSet=CharSet.Ansi)]
        internal static extern void WinHLLAPI(ref ushort number, 
                                              [Out][In] byte[] buf, 
                                              ref ushort len, 
                                              ref ushort pos);

        /// <summary>
        /// Read-only view of the recorded session; it reads (char)0 before any accepted Connect and
        /// after Disconnect.
        /// </summary>
        internal char Session {
            get { return session; }
	    }

        /// <summary>
        /// Sends the session byte as a one-byte buffer with length 1; the status comes back in the
        /// position slot.
        /// </summary>
        internal StatusCode Connect(byte _session) {
            ushort function = Functions.CONNECT_PS;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _session };
            WinHLLAPI(ref function, buf, ref len, ref pos);

            //	Only remember the session when a valid connection was made.
            switch(pos) {
            // Statuses 0, 4 and 5 all record the session; any other status leaves the field as it
            // was, so a failed Connect after a good one keeps the earlier letter.
            case 0:
            case 4:
            case 5:
                // The byte is widened to a char unchanged, so byte 65 is stored and read back as
                // 'A'.
                session = (char)_session;
                break;
            }

            return (StatusCode)pos;
		} // Connect()

        internal StatusCode Disconnect() {
            ushort  function = Functions.DISCONNECT_PS;
            ushort  len = 0;
            ushort  pos = 0;

            byte[]  buf = new byte[0];
            
            WinHLLAPI(ref function, buf, ref len, ref pos);

            // Cleared whatever the status, so Session reads (char)0 even when the DLL reports a
            // failure.
            session = (char)0;

            return (StatusCode)pos;
        } // Disconnect()

        /// <summary>
        /// The caller's length goes in the length slot and a zero local in the position slot; that
        /// local carries the status back, so here the name len holds a status, not a length.
        /// </summary>
        internal StatusCode SendKey(byte[] _data, ushort _len) {
            ushort function = Functions.SEND_KEY;
            ushort len = 0;

            WinHLLAPI(ref function, _data, ref _len, ref len);

            return (StatusCode)len;
        } // SendKey()

        internal StatusCode Wait() {
            ushort  function= Functions.WAIT;
            ushort  len     =0;
            ushort  pos     = 0;
            
            // Takes the session from the field rather than a parameter, so Wait targets whichever
            // session the last accepted Connect recorded, and sends 0 before any.
            byte[]  buf = new byte[] { (byte)session };

            // pos and len are passed swapped: pos, still 0, fills the length slot and len sits in
            // the position slot, which is why len is returned as the status.
            WinHLLAPI(ref function, buf, ref pos, ref len);

            return (StatusCode)len;
        } // Wait()

        /// <summary>
        /// The DLL writes into the caller's array with length 0 passed; the array is not
        /// reallocated here, so the caller must allocate it at the size it needs.
        /// </summary>
        internal StatusCode CopyPS(ref byte[] _data) {
            ushort function = Functions.COPY_PS;
            ushort len      = 0;
            ushort pos      = 0;
            WinHLLAPI(ref function, _data, ref len, ref pos);
            return (StatusCode)pos;
        } // CopyPS();

        /// <summary>
        /// _len is by reference, so whatever the DLL writes into the length slot reaches the
        /// caller; _pos is the starting position on the way in and the status on the way out.
        /// </summary>
        internal StatusCode SearchPS(byte[] _data, ref ushort _len, ushort _pos) {
            ushort function = Functions.SEARCH_PS;
            WinHLLAPI(ref function, _data, ref _len, ref _pos);
            return (StatusCode)_pos;
        } // SearchPS()

        /// <summary>
        /// The cursor position travels in the length slot: it is preset to 65535 and overwritten by
        /// the DLL, while the zero local in the position slot carries the status. If the DLL leaves
        /// that slot untouched, the caller sees 65535.
        /// </summary>
        internal StatusCode QueryCursorLoc(out ushort _cursorPos) {
            ushort function = Functions.QUERY_CURSOR_LOC;
            ushort len = 0;
             byte[] _data = new byte[0];
            _cursorPos = 65535;

            WinHLLAPI(ref function, _data, ref _cursorPos, ref len);

            return (StatusCode)len;
        } // QueryCursorLoc()

        /// <summary>
        /// _len and pos are sent as given and _data is filled in place; pos is reused to return the
        /// status.
        /// </summary>
        internal StatusCode CopyPSToString(ref byte[] _data, ushort _len, ushort pos) {
            ushort function = Functions.COPY_PS_TO_STRING;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        }

        /// <summary>
        /// Caches the parameter string before the DLL call, so it is recorded even if the call
        /// fails.
        /// </summary>
        internal StatusCode SetSessionParms(byte[] _data, ref ushort _len) {
            // Set reads bytes 0 to 16 of this string. A string shorter than 17 characters throws
            // IndexOutOfRangeException before the DLL is called, so nothing is sent; characters
            // after the 17th are not cached.
            string temp = Utility.ByteArrayToString(_data);
            sessionOptions.Set(temp);

            ushort function = Functions.SET_SESSION_PARAMS;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // SetSessionParms()

        /// <summary>
        /// _len is by reference, so the length the DLL reports comes back to the caller, and the
        /// session list is written into _data in place.
        /// </summary>
        internal StatusCode QuerySessions(ref byte[] _data, ref ushort _len) {
            ushort function = Functions.QUERY_SESSIONS;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // QuerySessions()

        /// <summary>
        /// Reserve and Release send an empty buffer and zero length; only the status in the
        /// position slot carries information.
        /// </summary>
        internal StatusCode Reserve() {
            ushort function = Functions.RESERVE;
            ushort len = 0;
            ushort pos = 0;
            byte[] _data = new byte[0];
            WinHLLAPI(ref function, _data, ref len, ref pos);
            return (StatusCode)pos;
        } // Reserve()

        internal StatusCode Release() {
            ushort function = Functions.RELEASE;
            ushort len = 0;
            ushort pos = 0;
            byte[] _data =new byte[0];

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // Release()

        /// <summary>
        /// _len goes in the length slot and a zero local in the position slot; as in SendKey, that
        /// local is returned as the status.
        /// </summary>
        internal StatusCode CopyOIA(ref byte[] _data, ushort _len) {
            ushort function = Functions.COPY_OIA;
            ushort len = 0;
            WinHLLAPI(ref function, _data, ref _len, ref len);
            return (StatusCode)len;
        } //CopyOIA()

        /// <summary>
        /// _len starts at 0 and returns whatever the DLL writes into the length slot; _pos is the
        /// position asked about and is then reused for the status.
        /// </summary>
        internal StatusCode QueryFieldAttribute(out ushort _len, ushort _pos) {
            ushort function = Functions.QUERY_FIELD_ATTRIBUTE;
            byte[] _data = new byte[0];
            _len = 0;

            WinHLLAPI(ref function, _data, ref _len, ref _pos);

            return (StatusCode)_pos;
        } // QueryFieldAttribute()

        /// <summary>
        /// _pos is a value parameter, so the status the DLL writes into it reaches the caller only
        /// through the return value.
        /// </summary>
        internal StatusCode CopyStringToPS(byte[] _data, ushort _len, ushort _pos) {
            ushort function = Functions.COPY_STRING_TO_PS;
            WinHLLAPI(ref function, _data, ref _len, ref _pos);
            return (StatusCode)_pos;
        } // CopyStringToPS()

        /// <summary>
        /// The pause amount goes in the length slot, and the zero local in the position slot
        /// carries the status back.
        /// </summary>
        internal StatusCode Pause(ushort _len) {
            ushort function = Functions.PAUSE;
            ushort len = 0;
             byte[] _data = new byte[0];

            WinHLLAPI(ref function, _data, ref _len, ref len);

            return (StatusCode)len;
        } // Pause()

        /// <summary>
        /// Always sends length 35, so the DLL is asked for that form of the reply whatever _data's
        /// real size; the reply is written into _data in place.
        /// </summary>
        internal StatusCode QuerySystem(ref byte[] _data) {
            ushort function = Functions.QUERY_SYSTEM;
            ushort len = 35; // hLLAPI only supports sizes of 8, 35, or 44
            ushort pos = 0;

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // QuerySystem()

        internal StatusCode ResetSystem() {
            ushort function = Functions.RESET_SYSTEM;
            ushort len = 0;
            ushort pos = 0;
            byte[] _data = new byte[0];

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // ResetSystem()

        /// <summary>
        /// Always sends length 18, so the reply form is fixed whatever _data's size; the array is
        /// filled in place.
        /// </summary>
        internal StatusCode QuerySessionStatus(ref byte[] _data) {
            ushort function = Functions.QUERY_SESSION_STATUS;
            ushort len = 18; // hLLAPI only supports sizes of 8, 18, or 25
            ushort pos = 0;

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // QuerySessionStatus()

        /// <summary>
        /// len is a value parameter, so any length the DLL writes back is dropped; only the status
        /// is returned.
        /// </summary>
        internal StatusCode StartHostNotification(ref byte[] _data, ushort len) {
            ushort function = Functions.START_HOST_NOTIFICATION;
            ushort pos = 0;

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // StartHostNotification()

        /// <summary>
        /// QueryHostUpdate, StopHostNotification, QueryCloseIntercept, StopCloseIntercept,
        /// StopKSIntercept and the two window-service calls share this shape: one byte wrapped in a
        /// one-element buffer with length 1, and the status read from the position slot.
        /// </summary>
        internal StatusCode QueryHostUpdate(byte _data) {
            ushort function = Functions.QUERY_HOST_UPDATE;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };

            WinHLLAPI(ref function, buf, ref len, ref pos);

            return (StatusCode)pos;
        } // QueryHostUpdate()

        internal StatusCode StopHostNotification(byte _data) {
            ushort function = Functions.STOP_HOST_NOTIFICATION;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };

            WinHLLAPI(ref function, buf, ref len, ref pos);

            return (StatusCode)pos;
        } // StopHostNotification()

        /// <summary>
        /// As in SearchPS, the length slot comes back through _len and the _pos copy becomes the
        /// status.
        /// </summary>
        internal StatusCode SearchField(byte[] _data, ref ushort _len, ushort _pos) {
            ushort function = Functions.SEARCH_FIELD;
            WinHLLAPI(ref function, _data, ref _len, ref _pos);
            return (StatusCode)_pos;
        } // SearchField()

        /// <summary>
        /// _len enters as 2 and leaves with whatever the DLL put in the length slot, which is how
        /// the result reaches the caller; the _pos copy holds the status.
        /// </summary>
        internal StatusCode FindFieldPos(byte[] _data, out ushort _len, ushort _pos) {
         ushort function = Functions.FIND_FIELD_POSITION;
         _len = 2;   // hLLAPI only supports size of 2
          WinHLLAPI(ref function, _data, ref _len, ref _pos);
          return (StatusCode)_pos;
        } // FindFieldPos()

        /// <summary>
        /// Same slot use as FindFieldPos: a fixed 2 goes in, the DLL's value comes out through
        /// _len, and the status comes back in _pos.
        /// </summary>
        internal StatusCode FindFieldLength(byte[] _data, out ushort _len, ushort _pos) {
         ushort function = Functions.FIND_FIELD_LENGTH;
         _len = 2; // hLLAPI only supports size of 2
         
          WinHLLAPI(ref function, _data, ref _len, ref _pos);
          return (StatusCode)_pos;
        } // FindFieldLength()

        internal StatusCode CopyStringToField(byte[] _data, ushort _len, ushort _pos) {
            ushort function = Functions.COPY_STRING_TO_FIELD;
            WinHLLAPI(ref function, _data, ref _len, ref _pos);
           return (StatusCode)_pos;
        } // CopyStringToField()

        /// <summary>
        /// _data is filled in place from the field; _len and _pos are copies, so only the status
        /// read from _pos comes back.
        /// </summary>
        internal StatusCode CopyFieldToString(ref byte[] _data, ushort _len, ushort _pos) {
            ushort function = Functions.COPY_FIELD_TO_STRING;
            WinHLLAPI(ref function, _data, ref _len, ref _pos);
            return (StatusCode)_pos;
        } // CopyFieldToString()

        /// <summary>
        /// The new cursor position is sent in the position slot, which the DLL then overwrites with
        /// the status; the empty buffer and zero length carry nothing.
        /// </summary>
        internal StatusCode SetCursorPos(ushort _pos) {
            ushort function = Functions.SET_CURSOR;
            ushort len = 0;
            byte[] _data = new byte[0];

            WinHLLAPI(ref function, _data, ref len, ref _pos);
            
            return (StatusCode)_pos;
        } // SetCursorPos()

        /// <summary>
        /// Always sends length 5 with _data as given; the status comes back in the local pos.
        /// </summary>
        internal StatusCode StartCloseIntercept(ref byte[] _data) {
            ushort function = Functions.START_CLOSE_INTERCEPT;
            ushort len = (ushort)5; //hLLAPI only supports size of 5
            ushort pos = 0;

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // StartCloseIntercept()

        internal StatusCode QueryCloseIntercept(byte _data) {
            ushort function = Functions.QUERY_CLOSE_INTERCEPT;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };

            WinHLLAPI(ref function, buf, ref len, ref pos);

            return (StatusCode)pos;
        } // QueryCloseIntercept()

        internal StatusCode StopCloseIntercept(byte _data) {
            ushort function = Functions.STOP_CLOSE_INTERCEPT;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };

            WinHLLAPI(ref function, buf, ref len, ref pos);

            return (StatusCode)pos;
        } // StopCloseIntercept()

        /// <summary>
        /// _len is a value parameter, so any length the DLL writes back is dropped.
        /// </summary>
        internal StatusCode StartKSIntercept(byte[] _data, ushort _len) {
            ushort function = Functions.START_KEYSTROKE_INTERCEPT;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // StartKSIntercept()

        /// <summary>
        /// _len is set to 8 and passed by reference, so the caller gets back whatever the DLL
        /// leaves in the length slot, while the key data lands in _data in place.
        /// </summary>
        internal StatusCode GetKey(ref byte[] _data, out ushort _len) {
            ushort function = Functions.GET_KEY;
            ushort pos = 0;
            _len = 8; // hLLAPI only supports size of 8
            
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            
            return (StatusCode)pos;
        } // GetKey()

        /// <summary>
        /// Always sends length 2, whatever the length of _data.
        /// </summary>
        internal StatusCode PostInterceptStatus(byte[] _data) {
            ushort function = Functions.POST_INTERCEPT_STATUS;
            ushort len = 2;
            ushort pos = 0;
            
            WinHLLAPI(ref function, _data, ref len, ref pos);
            
            return (StatusCode)pos;
        } // PostInterceptStatus()

        internal StatusCode StopKSIntercept(byte _data) {
            ushort function = Functions.STOP_KEYSTROKE_INTERCEPT;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };
            
            WinHLLAPI(ref function, buf, ref len, ref pos);
            
            return (StatusCode)pos;
        } // StopKSIntercept()

        /// <summary>
        /// SendFile and ReceiveFile forward _data and _len unchanged; the status comes back in the
        /// local pos.
        /// </summary>
        internal StatusCode SendFile(byte[] _data, ushort _len) {
            ushort function = Functions.SEND_FILE;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // SendFile()

        internal StatusCode ReceiveFile(byte[] _data, ushort _len) {
            ushort function = Functions.RECEIVE_FILE;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // ReceiveFile()

        /// <summary>
        /// _len is by reference and returns what the DLL writes; the _pos copy becomes the status.
        /// </summary>
        internal StatusCode ConvertPosition(byte[] _data, ref ushort _len, ushort _pos) {
            ushort function = Functions.CONVERT_POSITION;
            WinHLLAPI(ref function, _data, ref _len, ref _pos);
            return (StatusCode)_pos;
        } // ConvertPosition()

        internal StatusCode ConnectWindowServices(byte _data) {
            ushort function = Functions.CONNECT_WINDOW_SERVICES;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };

            WinHLLAPI(ref function, buf, ref len, ref pos);

            return (StatusCode)pos;
        } // ConnectWindowServices()

        internal StatusCode DisconnectWindowServices(byte _data) {
            ushort function = Functions.DISCONNECT_WINDOW_SERVICES;
            ushort len = 1;
            ushort pos = 0;

            byte[] buf = new byte[] { _data };

            WinHLLAPI(ref function, buf, ref len, ref pos);

            return (StatusCode)pos;
        } // DisconnectWindowServices()

        /// <summary>
        /// Always sends length 17, so the DLL uses that form of the reply however large _data is.
        /// </summary>
        internal StatusCode QueryWindowCoordinates(ref byte[] _data) {
            ushort function = Functions.QUERY_WINDOW_COORDINATES;
            ushort len = (ushort)17; // hLLAPI only supports 1, 12, 17
            ushort pos = 0;

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // QueryWindowCoordinates()

        /// <summary>
        /// Sends length 0 and lets the DLL read and write _data directly; the status is in pos.
        /// </summary>
        internal StatusCode WinStatus(ref byte[] _data) {
            ushort function = Functions.WINDOW_STATUS;
            ushort len = 0;
            ushort pos = 0;

            WinHLLAPI(ref function, _data, ref len, ref pos);

            return (StatusCode)pos;
        } // WinStatus()

        internal StatusCode ChangePSName(byte[] _data, ushort _len) {
            ushort function = Functions.CHANGE_PS_WINDOW_NAME;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // ChangePSName()

        /// <summary>
        /// Sends the parameters without calling sessionOptions.Set, so a later RestoreOptions still
        /// sends the string from the last SetSessionParms, not this one, and a short string does
        /// not meet the 17-byte indexing in Set.
        /// </summary>
        internal StatusCode SetSessionParmsInternal(byte[] _data, ref ushort _len) {
            string temp = Utility.ByteArrayToString(_data);

            ushort function = Functions.SET_SESSION_PARAMS;
            ushort pos = 0;
            WinHLLAPI(ref function, _data, ref _len, ref pos);
            return (StatusCode)pos;
        } // SetSessionParmsInternal()

        /// <summary>
        /// Restore the editor session options.
        /// </summary>
        internal void RestoreOptions() {
            // Rebuilds the whole options string from the cached settings and sends it. Before any
            // SetSessionParms, it holds the defaults.
            string options = sessionOptions.Get();
            ushort function = Functions.SET_SESSION_PARAMS;
            ushort pos = 0;
            // Each cached byte came from Encoding.ASCII and so is at most 127, which means it
            // survives the char cast and ASCII.GetBytes unchanged; the buffer is always 17 bytes,
            // giving _len = 17.
            byte[] _data = System.Text.Encoding.ASCII.GetBytes(options);
            ushort _len = (ushort)_data.GetLength(0);
            // The status left in pos is discarded, so a failed restore is not reported to the
            // caller.
            WinHLLAPI(ref function, _data, ref _len, ref pos);
        } // RestoreOptions()

        #region private SessionOptions
        /// <summary>
        /// Maintains the state of the editor session.
        /// </summary>
        class SessionOptions {
            /// <summary>
            /// One byte per character of the session-parameter string, in the order Set reads them;
            /// all start at 0, so Get before any Set yields 17 characters of value 0.
            /// </summary>
            byte backspace = 0;
            byte breaks = 0;
            byte color = 0;
            byte cursor = 0;
            byte escape = 0;
            byte expandbold = 0;
            byte expandhilight = 0;
            byte extended = 0;
            byte extendedIBM = 0;
            byte indicators = 0;
            byte keypad = 0;
            byte oia = 0;
            byte pause = 0;
            byte wrap = 0;
            byte logfile = 0;
            byte host_notify = 0;
            byte reserve = 0;

            /// <summary>
            /// Sets the internal class properties
            /// </summary>
            internal void Set(string _set) {
                // Encoding.ASCII replaces each character above 127 with '?', so such a character
                // is cached as 63.
                byte[] _params = Encoding.ASCII.GetBytes(_set);
                // Positions are fixed, from index 0 for backspace to index 16 for reserve: the
                // string needs at least 17 bytes, and any beyond index 16 are ignored. For
                // "ABCDEFGHIJKLMNOPQRS", backspace gets 65 ('A'), reserve gets 81 ('Q'), and 'R'
                // and 'S' are dropped.
                backspace = _params[0];
                breaks = _params[1];
                color = _params[2];
                cursor = _params[3];
                escape = _params[4];
                expandbold = _params[5];
                expandhilight = _params[6];
                extended = _params[7];
                extendedIBM = _params[8];
                indicators = _params[9];
                keypad = _params[10];
                oia = _params[11];
                pause = _params[12];
                wrap = _params[13];
                logfile = _params[14];
                host_notify = _params[15];
                reserve = _params[16];
            }

            /// <summary>
            /// Get method for class properties.
            /// </summary>
            /// <returns>
            /// string containing formatted data
            /// </returns>
            internal string Get() {
                // Concatenates in the same order Set reads, so Set(s) followed by Get() returns
                // the first 17 characters of s when they are all ASCII.
                string s = "" + (char)backspace + (char)breaks +
                               (char)color + (char)cursor +
                               (char)escape + (char)expandbold +
                               (char)expandhilight + (char)extended +
                               (char)extendedIBM + (char)indicators +
                               (char)keypad + (char)oia +
                               (char)pause + (char)wrap +
                               (char)logfile + (char)host_notify +
                               (char)reserve;
                return s;
            } // Get()
        } // class SessionOptions
        #endregion
    } // class WinHllapi
} //namespaceTorroTo.Emulation

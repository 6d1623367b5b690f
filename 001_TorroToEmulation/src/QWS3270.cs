/*
 * Gives COM and script clients a single object for reaching the emulator. Its properties return
 * part objects that are created along with it. Its own methods take plain row and column integers,
 * wrap them in a ScreenPosition for Hllapi, and unpack any returned position through AtPosition.
 * Session IDs that arrive as COM variants become a char in SessionLetter before Utility converts
 * between linear positions and rows and columns. WaitForString polls the whole screen every 100 ms
 * until a text appears or a deadline passes.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using SHllapi;

namespace TorroTo.Emulation
{
    /// <summary>
    /// The entry object: one instance of each part of the library, and row and column forms of
    /// the cursor, field and screen calls for script clients.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class QWS3270 : IQWS3270
    {
        /// <summary>
        /// Each part is created once per QWS3270, and its property returns this same instance on
        /// every read.
        /// </summary>
        private IApplication application = new Application();
        private IWindow window = new Window();
        private IField field = new Field();
        private ICursor cursor = new Cursor();
        private IFileTransfer fileTransfer = new FileTransfer();
        private IScreen screen = new Screen();
        private ISession session = new Session();

        public QWS3270() { }

        /// <summary>
        /// Kept out of COM, where GetCursorPosition and SetCursorPosition serve instead; both
        /// accessors discard Hllapi's StatusCode.
        /// </summary>
        [ComVisible(false)]
        public ScreenPosition CursorPosition
        {
            get
            {
                ScreenPosition position;
                Hllapi.Get(out position);
                return position;
            }
            set { Hllapi.Set(value); }
        }

        public IApplication Application
        { get { return application; } }

        public IWindow Window
        { get { return window; } }

        public IField Field
        { get { return field; } }

        public ICursor Cursor
        { get { return cursor; } }

        public IFileTransfer FileTransfer
        { get { return fileTransfer; } }

        public IScreen Screen
        { get { return screen; } }

        public ISession Session
        { get { return session; } }

        /// <summary>
        /// Utility finds which session's window is in the foreground; ForegroundSessionString gives
        /// that same letter as a one-character string.
        /// </summary>
        public char ForegroundSession
        { get { return Utility.ForegroundSession(); } }

        public string ForegroundSessionString
        { get { return ForegroundSession.ToString(); } }

        /// <summary>
        /// row and column are copied from whatever Get left in position even when it fails, so the
        /// returned code must be checked before they are used.
        /// </summary>
        public StatusCode GetCursorPosition(out int row, out int column)
        {
            ScreenPosition position;
            StatusCode result = Hllapi.Get(out position);
            row = position.Row;
            column = position.Column;
            return result;
        }

        public StatusCode SetCursorPosition(int row, int column)
        { return Hllapi.Set(new ScreenPosition(row, column)); }

        /// <summary>
        /// These forms overwrite row and column with the position Hllapi writes back, through
        /// AtPosition; FieldPosition from 5/10 on form.screen gives 5/8.
        /// </summary>
        public StatusCode FieldPosition(ref int row, ref int column)
        { return AtPosition(ref row, ref column, Hllapi.GetPosition); }

        /// <summary>
        /// The lambda captures fieldType so that the call fits the one-argument PositionCall shape.
        /// </summary>
        public StatusCode NextFieldPosition(ref int row, ref int column, FieldType fieldType)
        { return AtPosition(ref row, ref column, (ref ScreenPosition position) => Hllapi.GetNextPosition(ref position, fieldType)); }

        public StatusCode PreviousFieldPosition(ref int row, ref int column, FieldType fieldType)
        { return AtPosition(ref row, ref column, (ref ScreenPosition position) => Hllapi.GetPreviousPosition(ref position, fieldType)); }

        /// <summary>
        /// The length forms write only length and leave row and column as given.
        /// </summary>
        public StatusCode FieldLength(int row, int column, ref int length)
        { return Hllapi.GetLength(new ScreenPosition(row, column), ref length); }

        public StatusCode NextFieldLength(int row, int column, ref int length, FieldType fieldType)
        { return Hllapi.GetNextLength(new ScreenPosition(row, column), ref length, fieldType); }

        public StatusCode PreviousFieldLength(int row, int column, ref int length, FieldType fieldType)
        { return Hllapi.GetPreviousLength(new ScreenPosition(row, column), ref length, fieldType); }

        public StatusCode FieldTextGet(int row, int column, ref string fieldText, int toCopy)
        { return Hllapi.GetText(new ScreenPosition(row, column), ref fieldText, toCopy); }

        public StatusCode FieldTextSet(int row, int column, string fieldText)
        { return Hllapi.SetText(new ScreenPosition(row, column), fieldText); }

        public StatusCode FieldSearch(ref int row, ref int column, string searchText)
        { return AtPosition(ref row, ref column, (ref ScreenPosition position) => Hllapi.SearchField(ref position, searchText)); }

        public StatusCode FieldAttribute(int row, int column, ref byte attribute)
        { return Hllapi.Attribute(new ScreenPosition(row, column), ref attribute); }

        /// <summary>
        /// Utility works in a ushort position, which is widened to int here; SessionLetter throws
        /// InvalidOleVariantTypeException when the ID cannot be read as a byte.
        /// </summary>
        public bool RowColumnToPosition(int row, int column, object sessionID, out int position)
        {
            ushort pos;
            bool result = Utility.CursorToPosition(new ScreenPosition(row, column), SessionLetter(sessionID), out pos);
            position = pos;
            return result;
        }

        /// <summary>
        /// Utility.PositionToCursor gives no status, so success is judged only by a row above zero.
        /// </summary>
        public bool PositionToRowColumn(int position, object sessionID, out int row, out int column)
        {
            ScreenPosition cursorPosition = Utility.PositionToCursor(SessionLetter(sessionID), position);
            row = cursorPosition.Row;
            column = cursorPosition.Column;
            return row > 0;
        }

        public ScreenPosition PositionToCursor(object sessionID, int position)
        { return Utility.PositionToCursor(SessionLetter(sessionID), position); }

        public bool GetSessionSize(object sessionID, out int rows, out int columns)
        { return Utility.GetSessionSize(SessionLetter(sessionID), out rows, out columns); }

        /// <summary>
        /// Any int is cast to StatusCode, even one that names no member; the tests expect 12345 to
        /// give "Unknown or invalid error number".
        /// </summary>
        public string ErrorToString(int code)
        { return Utility.ErrorToString((StatusCode)code); }

        /// <summary>
        /// Searches the whole screen for waitString until it is there (Ok) or timeout seconds have
        /// passed (the last search's code).
        /// </summary>
        public StatusCode WaitForString(string waitString, int timeout)
        {
            // The deadline is fixed at entry, so a timeout of 0 or less still gives exactly one
            // search: it is not Ok, now is already past end, and its code is returned.
            DateTime end = DateTime.Now.AddSeconds(timeout);
            while (true)
            {
                // The search restarts at 1/1 on every pass because Search writes the found
                // position back into position.
                ScreenPosition position = new ScreenPosition(1, 1);
                StatusCode result = Hllapi.Search(ref position, waitString);
                if (result == StatusCode.Ok || DateTime.Now >= end)
                { return result; }
                // Sleeping 100 ms between passes means a 5-second timeout allows about 50
                // searches, fewer when each search takes time.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The shape of every Hllapi call that reads a ScreenPosition and rewrites it in place, so
        /// that method groups such as Hllapi.GetPosition and lambdas both fit.
        /// </summary>
        internal delegate StatusCode PositionCall(ref ScreenPosition position);

        /// <summary>
        /// Hands row and column to a call that takes and gives back a ScreenPosition.
        /// </summary>
        internal static StatusCode AtPosition(ref int row, ref int column, PositionCall call)
        {
            // row and column are written back even when the call fails, carrying whatever the call
            // left in position.
            ScreenPosition position = new ScreenPosition(row, column);
            StatusCode result = call(ref position);
            row = position.Row;
            column = position.Column;
            return result;
        }

        /// <summary>
        /// The byte is taken as a character code, so 65 names session A.
        /// </summary>
        private static char SessionLetter(object sessionID)
        {
            byte id;
            if (!Utility.GetByte(sessionID, out id))
            { throw new InvalidOleVariantTypeException("Session ID is of invalid type."); }
            return (char)id;
        }
    }
}

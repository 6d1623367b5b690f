/*
 * Top-level COM entry point. It exposes the application, window, field, cursor, file transfer,
 * screen and session sub-objects. It also offers flat row and column versions of the cursor, field
 * and screen calls. The Guid attribute pins the COM interface identifier, so changing it breaks
 * already-registered COM clients. Row and column travel as separate ints because the
 * ScreenPosition-based CursorPosition property is hidden from COM.
 */
using System;
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [Guid("6987D9D7-8847-4e80-AF90-BC0AEA340D5C")]
    [ComVisible(true)]
    public interface IQWS3270
    {
        [ComVisible(false)]
        ScreenPosition CursorPosition { get; set; }

        IApplication Application { get; }
        IWindow Window { get; }
        IField Field { get; }
        ICursor Cursor { get; }
        IFileTransfer FileTransfer { get; }
        IScreen Screen { get; }
        ISession Session { get; }
        /// <summary>
        /// The foreground session ID is offered both as a char and as a string.
        /// </summary>
        char ForegroundSession { get; }
        string ForegroundSessionString { get; }

        // ******************** Cursor ************************

        StatusCode GetCursorPosition(out int row, out int column);

        StatusCode SetCursorPosition(int row, int column);

        // ******************** Field *************************

        StatusCode FieldPosition(ref int row, ref int column);

        /// <summary>
        /// ref row and column carry a position in and may be overwritten with the result.
        /// </summary>
        StatusCode NextFieldPosition(ref int row, ref int column, FieldType fieldType);

        StatusCode PreviousFieldPosition(ref int row, ref int column, FieldType fieldType);

        StatusCode FieldLength(int row, int column, ref int length);

        StatusCode NextFieldLength(int row, int column, ref int length, FieldType fieldType);

        StatusCode PreviousFieldLength(int row, int column, ref int length, FieldType fieldType);

        StatusCode FieldTextGet(int row, int column, ref string fieldText, int toCopy);

        StatusCode FieldTextSet(int row, int column, string fieldText);

        StatusCode FieldSearch(ref int row, ref int column, string searchText);

        StatusCode FieldAttribute(int row, int column, ref byte attribute);

        // ******************** Screen ********************

        bool RowColumnToPosition(int row, int column, object sessionID, out int position);

        /// <summary>
        /// Position and row/column conversions report success as bool, not StatusCode.
        /// </summary>
        bool PositionToRowColumn(int position, object sessionID, out int row, out int column);

        ScreenPosition PositionToCursor(object sessionID, int position);

        bool GetSessionSize(object sessionID, out int rows, out int columns);

        string ErrorToString(int code);

        // ******************** WaitForString ****************

        StatusCode WaitForString(string waitString, int timeout);
    }
}

/*
 * Reads and writes the screen through Hllapi: row and column pairs are wrapped in a
 * ScreenPosition, and Search goes through QWS3270.AtPosition so that the found position comes back
 * as row and column.
 */
using System.Runtime.InteropServices;
using SHllapi;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Screen : IScreen
    {
        internal Screen() { }

        public StatusCode GetScreen(ref string screen)
        { return Hllapi.Get(ref screen); }

        public StatusCode GetScreenWithAttribs(out byte[] screen)
        { return Hllapi.GetWithAttribs(out screen); }

        public StatusCode GetString(int row, int column, ref string screen, int charsToCopy)
        { return Hllapi.GetString(new ScreenPosition(row, column), ref screen, charsToCopy); }

        public StatusCode GetStringWithAttribs(int row, int column, ref string screen, int charsToCopy)
        { return Hllapi.GetStringWithAttribs(new ScreenPosition(row, column), ref screen, charsToCopy); }

        public StatusCode SetString(int row, int column, string text)
        { return Hllapi.SetString(new ScreenPosition(row, column), text); }

        /// <summary>
        /// Unlike Field.Search, this uses the screen-wide Hllapi.Search; with SRCHFROM set, the
        /// tests expect a search from 10/13 to miss "Jane" at 10/12.
        /// </summary>
        public StatusCode Search(ref int row, ref int column, string searchText)
        { return QWS3270.AtPosition(ref row, ref column, (ref ScreenPosition position) => Hllapi.Search(ref position, searchText)); }

        public StatusCode GetScreenSize(ref int rows, ref int columns)
        { return Hllapi.GetSize(ref rows, ref columns); }
    }
}

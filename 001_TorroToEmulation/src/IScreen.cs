/*
 * Whole-screen and substring reads and writes of the presentation space, plus text search and
 * screen size queries.
 */
using System.Runtime.InteropServices;
using TorroTo.Emulation;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface IScreen
    {
        StatusCode GetScreen(ref string screen);
        /// <summary>
        /// Only member here that returns its result through out, as bytes rather than a string.
        /// </summary>
        StatusCode GetScreenWithAttribs(out byte[] screen);
        StatusCode GetString(int row, int column, ref string screen, int charsToCopy);
        StatusCode GetStringWithAttribs(int row, int column, ref string screen, int charsToCopy);
        StatusCode SetString(int row, int column, string text);

        /// <summary>
        /// ref row and column supply a position and may be updated on return.
        /// </summary>
        StatusCode Search(ref int row, ref int column, string searchText);

        StatusCode GetScreenSize(ref int rows, ref int columns);
    }
}

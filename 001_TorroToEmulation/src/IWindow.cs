/*
 * Reads and changes a session window's status, title and coordinates. Status and coordinate
 * operations each come in two forms. One takes WindowStatus or WindowCoordinates structs and is
 * hidden from COM. The other takes plain ints, which COM clients can call.
 */
using System.Runtime.InteropServices;
using TorroTo.Emulation;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface IWindow
    {
        WindowCoordinates Coordinates { get; }
        WindowStatus Status { get; }

        [ComVisible(false)]
        StatusCode SetStatus(object sessionID, WindowStatus status);

        StatusCode SetStatus(object sessionID, int status, int x, int y, int width, int height, int zorder);

        [ComVisible(false)]
        StatusCode GetStatus(object sessionID, ref WindowStatus status);

        /// <summary>
        /// Every output is ref, so the caller's variables receive the results.
        /// </summary>
        StatusCode GetStatus(object sessionID, ref int status, ref int x, ref int y, ref int width, ref int height, ref int zorder);

        StatusCode SetName(object sessionID, string title);

        [ComVisible(false)]
        StatusCode GetCoordinates(object sessionID, ref WindowCoordinates windowCoordinates);

        /// <summary>
        /// x, y, cx and cy mirror the X, Y, Cx and Cy fields of WindowCoordinates.
        /// </summary>
        StatusCode GetCoordinates(object sessionID, ref int x, ref int y, ref int cx, ref int cy);

        [ComVisible(false)]
        StatusCode SetCoordinates(object sessionID, WindowCoordinates windowCoordinates);

        StatusCode SetCoordinates(object sessionID, int x, int y, int cx, int cy);
    }
}

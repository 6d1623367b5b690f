/*
 * Bundles window state flags, coordinates and z-order for the struct forms of the IWindow status
 * calls.
 */
using System.Runtime.InteropServices;
using TorroTo.Emulation;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public struct WindowStatus
    {
        public WinStat Status;
        public WindowCoordinates Coordinates;
        public ZOrder Order;
    }
}

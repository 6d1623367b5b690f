/*
 * Window position and size as four unsigned 16-bit values, each ranging from 0 to 65535.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public struct WindowCoordinates
    {
        public ushort X;
        public ushort Y;
        public ushort Cx;
        public ushort Cy;
    }
}

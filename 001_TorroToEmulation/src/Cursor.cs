/*
 * Moves and reads the cursor by handing each ScreenPosition straight to Hllapi and returning its
 * status code unchanged.
 */
using System.Runtime.InteropServices;
using SHllapi;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Cursor : ICursor
    {
        internal Cursor() { }

        public StatusCode Set(ScreenPosition position)
        { return Hllapi.Set(position); }

        public StatusCode Get(out ScreenPosition position)
        { return Hllapi.Get(out position); }
    }
}

/*
 * Gets and sets the cursor location as a ScreenPosition, each returning a StatusCode.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface ICursor
    {
        StatusCode Set(ScreenPosition position);
        StatusCode Get(out ScreenPosition position);
    }
}

/*
 * Read-only description of one session: its single-character ID and screen size.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    #region Namespace Imports
    using System.Runtime.CompilerServices;

    #endregion

    [ComVisible(true)]
    public interface ISessionInfo
    {
        char ID { get; }
        int ScreenSize { get; }
    }
}

/*
 * Search direction whose numeric values, Forward 0 and Backward 1, are what COM sees.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    #region Namespace Imports
    using System.Runtime.CompilerServices;

    #endregion

    [ComVisible(true)]
    public enum SearchDirection
    {
        Forward = 0,
        Backward = 1
    }
}

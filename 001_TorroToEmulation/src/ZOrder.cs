/*
 * Z-order choice whose explicit numbers, 3 and 4, are what COM clients see.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    #region Namespace Imports
    using System.Runtime.CompilerServices;
    #endregion

    [ComVisible(true)]
    public enum ZOrder
    {
        Front = 3,
        Back = 4
    }
}

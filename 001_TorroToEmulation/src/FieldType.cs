/*
 * Field filter passed to the next and previous field queries of IField and IQWS3270.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public enum FieldType
    {
        Protected = 0,
        Unprotected = 1,
        DontCare = 2
    }
}

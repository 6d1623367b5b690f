/*
 * Bit flags for window state changes, combined with bitwise OR; for example, Size | Move is
 * 0x0003.
 */
using System;
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [Flags]
    [ComVisible(true)]
    public enum WinStat
    {
        Size        =0x0001,
        Move        =0x0002,
        ZOrder      =0x0004,
        Show        =0x0008,
        Hide        =0x0010,
        Activate    =0x0080,
        Deactivate  =0x0100,
        Minimize    =0x0400,
        Maximize    =0x0800,
        Restore     =0x1000
    }
}

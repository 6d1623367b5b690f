using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorroTo.Emulation
{
    /// <summary>
    /// The kernel32 and user32 calls that Utility makes to read the emulator's named shared memory
    /// and to find its windows. Attach maps one block at a time into BufferPtr; Detach releases it.
    /// </summary>
    internal static class Interop
    {
        private const uint FILE_MAP_READ = 0x0004;

        private static IntPtr mappingHandle = IntPtr.Zero;

        internal static IntPtr BufferPtr = IntPtr.Zero;

        /// <summary>
        /// Start of the block of one session, named QwsSharedMem and its letter: columns and rows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct QwsSharedMem
        {
            public int LINELEN;
            public int ROWS;
        }

        /// <summary>
        /// Layout of the block QwsHandleIdx: the screen window handle of each session, index 0 for
        /// session A; zero when the session is not running.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct QwsHandleIndex
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
            public IntPtr[] WindowHandle;
        }

        internal enum GWC : uint
        {
            HWNDNEXT = 2,
            CHILD = 5
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern IntPtr OpenFileMapping(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess,
            uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindow(IntPtr hWnd, GWC uCmd);

        [DllImport("user32.dll")]
        internal static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Maps the first size bytes of the named file mapping into BufferPtr, which stays
        /// IntPtr.Zero when the mapping cannot be opened or mapped.
        /// </summary>
        internal static void Attach(string name, uint size)
        {
            BufferPtr = IntPtr.Zero;
            mappingHandle = OpenFileMapping(FILE_MAP_READ, false, name);
            if (mappingHandle == IntPtr.Zero)
            {
                return;
            }
            BufferPtr = MapViewOfFile(mappingHandle, FILE_MAP_READ, 0, 0, new UIntPtr(size));
            if (BufferPtr == IntPtr.Zero)
            {
                CloseHandle(mappingHandle);
                mappingHandle = IntPtr.Zero;
            }
        }

        internal static void Detach()
        {
            if (BufferPtr != IntPtr.Zero)
            {
                UnmapViewOfFile(BufferPtr);
                BufferPtr = IntPtr.Zero;
            }
            if (mappingHandle != IntPtr.Zero)
            {
                CloseHandle(mappingHandle);
                mappingHandle = IntPtr.Zero;
            }
        }
    }
}

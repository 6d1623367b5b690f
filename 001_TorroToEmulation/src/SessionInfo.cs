/*
 * Holds one session's letter and screen size as built by Application.GetSessions, where the size
 * is rebuilt from two bytes of the session's entry, such as 1920.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SessionInfo : ISessionInfo
    {
        private char id;
        private int screenSize;

        internal SessionInfo(char id, int screenSize)
        {
            this.id = id;
            this.screenSize = screenSize;
        }

        public char ID
        { get { return id; } }

        public int ScreenSize
        { get { return screenSize; } }
    }
}

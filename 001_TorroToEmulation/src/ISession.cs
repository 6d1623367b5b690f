/*
 * Session control: connect by ID, disconnect, keyboard-lock wait and test, update wait and
 * keystroke sending.
 */
using System.Runtime.InteropServices;
using TorroTo.Emulation;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface ISession
    {
        StatusCode Connect(object sessionId);

        StatusCode Disconnect();

        StatusCode WaitForKeyboardUnlocked();

        StatusCode TestForKeyboardUnlocked();

        /// <summary>
        /// Unlike the other members, this takes the session ID explicitly.
        /// </summary>
        StatusCode WaitForUpdate(object sessionID, int seconds);

        StatusCode SendKeys(string keys);
    }
}

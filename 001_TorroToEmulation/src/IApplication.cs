/*
 * Declares session lifecycle operations: starting sessions from a configuration path, closing
 * them, listing them and setting options. The four Start overloads that take a char session ID are
 * hidden from COM. COM clients therefore reach only the string-ID overload, whose trailing port,
 * terminal type and LU name parameters are marked optional.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TorroTo.Emulation;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface IApplication
    {
        ISessionInfoCollection SessionsInfoCollection { get; }

        StatusCode StartSession(string qwsPath, string sessionName);

        //******** HLLAPI Functions ******************************

		[ComVisible(false)]
        StatusCode Start(string qwsPath, string hostname, ref char sessionID);
		
		[ComVisible(false)]
        StatusCode Start(string qwsPath, string hostname, ref char sessionID, int port);
		
		[ComVisible(false)]
        StatusCode Start(string qwsPath, string hostname, ref char sessionID, int port, string terminalType);
		
		[ComVisible(false)]
        StatusCode Start(string qwsPath, string hostname, ref char sessionID, int port, string terminalType, string logicalUnitName);
		
        StatusCode Start(string qwsPath, string hostname, ref string sessionID, [Optional] int port, [Optional] string termType, [Optional] string luName);

        StatusCode Close(object sessionID);

        StatusCode GetSessions(ref string sessions, out int numberOfSessions);

        /// <summary>
        /// optionsLength is passed by ref, so the implementation can both read it and write a value
        /// back.
        /// </summary>
        StatusCode SetSessionOptions(string options, ref int optionsLength);

        /// <summary>
        /// .NET-only counterpart of the ref-string GetSessions above, returning typed session info.
        /// </summary>
        [ComVisible(false)]
        List<ISessionInfo> GetSessions();
    }
}

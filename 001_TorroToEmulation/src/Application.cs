using System.Collections.Generic;
using System.Runtime.InteropServices;
using SHllapi;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Application : IApplication
    {
        /// <summary>
        /// The TN3270 port used when a Start overload is given none.
        /// </summary>
        private const int DefaultPort = 23;

        internal Application() { }

        public ISessionInfoCollection SessionsInfoCollection
        { get { return new SessionInfoCollection(GetSessions() ?? new List<ISessionInfo>()); } }

        public StatusCode StartSession(string qwsPath, string sessionName)
        { return Hllapi.StartSession(qwsPath, sessionName); }

        public StatusCode Start(string qwsPath, string hostname, ref char sessionID)
        { return Start(qwsPath, hostname, ref sessionID, DefaultPort); }

        public StatusCode Start(string qwsPath, string hostname, ref char sessionID, int port)
        { return Start(qwsPath, hostname, ref sessionID, port, null); }

        public StatusCode Start(string qwsPath, string hostname, ref char sessionID, int port, string terminalType)
        { return Start(qwsPath, hostname, ref sessionID, port, terminalType, null); }

        public StatusCode Start(string qwsPath, string hostname, ref char sessionID, int port, string terminalType, string logicalUnitName)
        { return Hllapi.Start(qwsPath, hostname, ref sessionID, port, terminalType, logicalUnitName); }

        /// <summary>
        /// Starts the session on the first character of sessionID and writes the letter it was
        /// given back into sessionID.
        /// </summary>
        public StatusCode Start(string qwsPath, string hostname, ref string sessionID, [Optional] int port, [Optional] string termType, [Optional] string luName)
        {
            char id = sessionID[0];
            StatusCode result = Hllapi.Start(qwsPath, hostname, ref id, port, termType, luName);
            sessionID = id.ToString();
            return result;
        }

        /// <summary>
        /// sessionID is the session name given to StartSession or the letter given to Start.
        /// </summary>
        public StatusCode Close(object sessionID)
        { return Hllapi.Close(sessionID.ToString()); }

        public StatusCode GetSessions(ref string sessions, out int numberOfSessions)
        { return Hllapi.GetSessions(ref sessions, out numberOfSessions); }

        public StatusCode SetSessionOptions(string options, ref int optionsLength)
        { return Hllapi.SetSessionOptions(options, ref optionsLength); }

        /// <summary>
        /// Reads the 12-character entries of GetSessions: the letter at 0 and the screen size at
        /// 10 (low byte) and 11 (high byte). Null when the query fails.
        /// </summary>
        public List<ISessionInfo> GetSessions()
        {
            string sessions = string.Empty;
            int count;
            if (Hllapi.GetSessions(ref sessions, out count) != StatusCode.Ok)
            { return null; }
            List<ISessionInfo> list = new List<ISessionInfo>();
            for (int i = 0; i < count; i++)
            { list.Add(new SessionInfo(sessions[i * 12], (sessions[i * 12 + 11] << 8) + sessions[i * 12 + 10])); }
            return list;
        }
    }
}

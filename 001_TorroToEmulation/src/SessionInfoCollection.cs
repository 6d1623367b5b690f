using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    /// <summary>
    /// Its own enumerator: GetEnumerator returns this object, so there is one cursor, which Reset
    /// puts back before the first item.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SessionInfoCollection : ISessionInfoCollection
    {
        private List<ISessionInfo> sessions;
        private int index = -1;

        internal SessionInfoCollection(List<ISessionInfo> sessions)
        { this.sessions = sessions; }

        public int Count
        { get { return sessions.Count; } }

        public object Current
        { get { return sessions[index]; } }

        public bool MoveNext()
        { return ++index < sessions.Count; }

        public void Reset()
        { index = -1; }

        public IEnumerator GetEnumerator()
        { return this; }
    }
}

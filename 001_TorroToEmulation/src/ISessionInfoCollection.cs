/*
 * A session info list that is both enumerable and its own enumerator, with Count, Current,
 * MoveNext and Reset declared directly on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#region Using Statements
using System.Runtime.CompilerServices;
using Microsoft.Win32;

#endregion

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface ISessionInfoCollection:IEnumerable,IEnumerator
    {
        int Count { get; }
        object Current { get; }
        bool MoveNext();
        void Reset();
        /// <summary>
        /// Redeclared with new, so it is a member of this interface itself.
        /// </summary>
        new IEnumerator GetEnumerator();
    }
}

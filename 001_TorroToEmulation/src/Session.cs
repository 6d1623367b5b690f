/*
 * COM-visible ISession implementation that forwards each call to the static Hllapi layer and
 * returns its StatusCode unchanged. Connect first converts the variant ID to a byte with
 * Utility.GetByte and checks it with Utility.IsValidSession. If either step fails, it throws
 * rather than returning a status.
 */
using System;
using System.Runtime.InteropServices;
using SHllapi;
using System.Data;
using System.Runtime.CompilerServices;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Session : ISession
    {
        /// <summary>
        /// Internal constructor: instances can be created only inside this assembly.
        /// </summary>
        internal Session() { }

        public StatusCode Connect(object sessionId)
        {
            byte id;
            // A failed conversion throws InvalidOleVariantTypeException, and Hllapi is never
            // reached.
            if (Utility.GetByte(sessionId, out id))
            { return Connect(id); }
            else
            { throw new InvalidOleVariantTypeException("Unable to convert '_session' to byte."); }
        }

        public StatusCode Disconnect()
        { return Hllapi.Disconnect(); }

        public StatusCode WaitForKeyboardUnlocked()
        { return Hllapi.WaitForKeyboardUnlocked(); }

        public StatusCode TestForKeyboardUnlocked()
        { return Hllapi.TestForKeyboardUnlocked(); }

        public StatusCode WaitForUpdate(object sessionID, int seconds)
        { return Hllapi.WaitForUpdate(sessionID, seconds); }

        public StatusCode SendKeys(string keys)
        { return Hllapi.SendKeys(keys); }

        private StatusCode Connect(byte _id)
        {
            // An invalid ID throws ArgumentOutOfRangeException before Hllapi.Connect runs.
            if (!Utility.IsValidSession(_id))
            { throw new ArgumentOutOfRangeException("_id", "ID must be in range of [A-Za-z]."); }
            return Hllapi.Connect(_id);
        }
    }
}

/*
 * Hands a transfer command line, such as a local path followed by A:TESTDATA, to Hllapi's send or
 * receive and returns its status code.
 */
using System.Runtime.InteropServices;
using SHllapi;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class FileTransfer : IFileTransfer
    {
        internal FileTransfer() { }

        public StatusCode Send(string cmdline)
        { return Hllapi.Send(cmdline); }

        public StatusCode Receive(string cmdline)
        { return Hllapi.Receive(cmdline); }
    }
}

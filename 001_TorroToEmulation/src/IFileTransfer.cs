/*
 * Sends or receives a file, each driven by a single command-line string.
 */
namespace TorroTo.Emulation
{
    #region Namespace Imports
    using System.Runtime.CompilerServices;
    using TorroTo.Emulation;

    #endregion

    public interface IFileTransfer
    {
        StatusCode Send(string cmdline);
        StatusCode Receive(string cmdline);
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TorroTo.Emulation;

namespace TorroTo.Emulation.Tests
{
    /// <summary>
    /// A qws3270p session on a letter and a screen file of the tests' own, started directly (under Mono,
    /// Application.StartSession cannot see it become idle) and stopped again with SIGTERM, which
    /// removes its shared blocks.
    /// </summary>
    internal sealed class Emulator : IDisposable
    {
        internal static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        private readonly Process process;

        internal Emulator(char id, string screen)
        {
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "hllapisessionid " + id + "\nconnect TEST" + id + "\n");
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Folder, "qws3270p"), "-s" + script);
            info.UseShellExecute = false;
            info.EnvironmentVariables["QWS3270_SCREEN"] = Path.Combine(Folder, "screens", screen);
            process = Process.Start(info);
            QWS3270 qws = new QWS3270();
            for (int tries = 0; qws.Session.Connect(id) != StatusCode.Ok; tries++)
            {
                if (tries == 100 || process.HasExited)
                { throw new InvalidOperationException("qws3270p did not start session " + id); }
                Thread.Sleep(50);
            }
            File.Delete(script);
        }

        public void Dispose()
        {
            new QWS3270().Session.Disconnect();
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// Tests on a session A of form.screen, through a QWS3270 object as the driver uses it.
    /// </summary>
    public abstract class FormSessionTests : IDisposable
    {
        private readonly Emulator emulator = new Emulator('A', "form.screen");
        protected readonly QWS3270 qws = new QWS3270();

        public void Dispose()
        { emulator.Dispose(); }
    }
}

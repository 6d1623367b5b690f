/*
 * Checks Application, FileTransfer and ErrorToString against a live emulator. Each test instance
 * starts session A on form.screen through FormSessionTests, and one test also starts session B.
 * The tests cover the raw and parsed session lists, file transfer with a throwaway host folder,
 * session options, Start's argument checks and letter swapping, and Close on a name that was never
 * started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TorroTo.Emulation;
using Xunit;

namespace TorroTo.Emulation.Tests
{
    public class ApplicationTests : FormSessionTests
    {
        [Fact]
        public void SessionsAreListedInAllThreeForms()
        {
            using (new Emulator('B', "plain.screen"))
            {
                string sessions = null;
                int count;
                Assert.Equal(StatusCode.Ok, qws.Application.GetSessions(ref sessions, out count));
                Assert.Equal(2, count);
                // Entries are 12 characters each, so session B's size bytes sit at 12+10 and
                // 12+11, low byte first, as GetSessions() rebuilds them.
                Assert.Equal("ATESTA   H", sessions.Substring(0, 10));
                Assert.Equal(2560, sessions[22] + (sessions[23] << 8));
                string[] expected = { "A 1920", "B 2560" };
                // The raw string, the parsed list and the COM collection must all report the same
                // sessions and sizes.
                Assert.Equal(expected, qws.Application.GetSessions().Select(s => s.ID + " " + s.ScreenSize));
                ISessionInfoCollection collection = qws.Application.SessionsInfoCollection;
                Assert.Equal(2, collection.Count);
                // This enumerates the collection only once, because the collection is its own
                // enumerator and GetEnumerator does not Reset it.
                Assert.Equal(expected, collection.Cast<ISessionInfo>().Select(s => s.ID + " " + s.ScreenSize));
            }
        }

        [Fact]
        public void FileTransferSendsAndReceivesAFile()
        {
            string file = Path.GetTempFileName(), host = file + ".host";
            // Sets QWS3270_HOST_DIR to a folder named after the temp file, which is removed with
            // its contents in finally.
            Environment.SetEnvironmentVariable("QWS3270_HOST_DIR", host);
            try
            {
                File.WriteAllText(file, "payload");
                Assert.Equal(StatusCode.FileTransferComplete, qws.FileTransfer.Send(file + " A:TESTDATA"));
                // The local file is deleted so that Receive has to recreate it from the host copy.
                File.Delete(file);
                Assert.Equal(StatusCode.FileTransferComplete, qws.FileTransfer.Receive(file + " A:TESTDATA (ASCII"));
                Assert.Equal("payload", File.ReadAllText(file));
                // A missing local file must give FileNotFound rather than a completed transfer.
                Assert.Equal(StatusCode.FileNotFound, qws.FileTransfer.Send(file + ".missing A:TESTDATA"));
            }
            finally
            {
                File.Delete(file);
                Directory.Delete(host, true);
            }
        }

        [Fact]
        public void SessionOptionsStayInForceAfterTheLibrarysOwnSettings()
        {
            // length carries the option string's length: 8 for both eight-letter keywords and 7
            // for SRCHALL.
            int length = 8;
            Assert.Equal(StatusCode.ParameterError, qws.Application.SetSessionOptions("NOSUCHKW", ref length));
            Assert.Equal(StatusCode.Ok, qws.Application.SetSessionOptions("SRCHFROM", ref length));
            try
            {
                Assert.Equal(StatusCode.Ok, qws.Session.WaitForKeyboardUnlocked());
                int row = 10, column = 13;
                // With SRCHFROM, a search starts at the given position, so a search from 10/13
                // misses "Jane" at 10/12 and a search from 10/12 finds it.
                Assert.Equal(StatusCode.NoSuchField, qws.Screen.Search(ref row, ref column, "Jane"));
                column = 12;
                Assert.Equal(StatusCode.Ok, qws.Screen.Search(ref row, ref column, "Jane"));
            }
            finally
            {
                // Restores SRCHALL so that later tests search the whole screen again; the status
                // is ignored.
                length = 7;
                qws.Application.SetSessionOptions("SRCHALL", ref length);
            }
        }

        [Fact]
        public void StartSwapsAnIdInUseForTheHighestFreeLetter()
        {
            // A harmless program that is still running when Start waits for it to become idle.
            string program = Path.Combine(Emulator.Folder, "idle.sh");
            // The script only sleeps, so Start ends with UnknownError; the test checks only that
            // 'A', already taken by the form session, comes back as 'Z'.
            File.WriteAllText(program, "#!/bin/sh\nexec sleep 1\n");
            Process.Start("chmod", "+x " + program).WaitForExit();
            char id = 'A';
            Assert.Equal(StatusCode.UnknownError, qws.Application.Start(program, "host", ref id));
            Assert.Equal('Z', id);
            string sessionId = "a";
            Assert.Equal(StatusCode.UnknownError, qws.Application.Start(program, "host", ref sessionId));
            Assert.Equal("Z", sessionId);
        }

        [Fact]
        public void StartRejectsMissingArgumentsBeforeLaunching()
        {
            char id = 'A';
            // The test assembly's file exists, so only the hostname or the letter can make these
            // calls fail.
            string existing = typeof(QWS3270).Assembly.Location;
            Assert.Throws<ArgumentException>(() => qws.Application.Start(null, "host", ref id));
            Assert.Throws<ArgumentException>(() => qws.Application.Start(existing, "", ref id));
            Assert.Throws<FileNotFoundException>(() => qws.Application.Start(Path.Combine(Path.GetTempPath(), "no-such-emulator"), "host", ref id));
            // A digit is not a session letter, and Start is expected to return InvalidPsId rather
            // than throw.
            id = '1';
            Assert.Equal(StatusCode.InvalidPsId, qws.Application.Start(existing, "host", ref id));
        }

        [Fact]
        public void CloseOfANameNothingStartedIsInvalidPsId()
        {
            Assert.Equal(StatusCode.InvalidPsId, qws.Application.Close("never started"));
        }

        [Fact]
        public void ErrorToStringNamesListedCodesOnly()
        {
            // A listed code gives its own text, and an unlisted int gives the generic message.
            Assert.Equal("No Such Field Found", qws.ErrorToString((int)StatusCode.NoSuchField));
            Assert.Equal("Unknown or invalid error number", qws.ErrorToString(12345));
        }
    }
}

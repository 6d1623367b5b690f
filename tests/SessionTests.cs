/*
 * Drives the form session's keyboard through qws.Session: typing text and key mnemonics, waiting
 * on the host after Enter, waiting for screen updates and strings, and the results of connecting
 * to missing or malformed sessions. Typed text is checked by reading fields back with
 * qws.Screen.GetString.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using TorroTo.Emulation;
using Xunit;

namespace TorroTo.Emulation.Tests
{
    public class SessionTests : FormSessionTests
    {
        [Fact]
        public void SendKeysTypesIntoTheInputFieldAtTheCursor()
        {
            Assert.Equal(StatusCode.Ok, qws.Session.Disconnect());
            // A lowercase string name is expected to connect to session A.
            Assert.Equal(StatusCode.Ok, qws.Session.Connect("a"));
            // Text after "@T" goes into the next input field, so "Smith" lands at row 3, column 8
            // and "42" at row 5, column 8.
            Assert.Equal(StatusCode.Ok, qws.Session.SendKeys("Smith@T42"));
            string text = null;
            Assert.Equal(StatusCode.Ok, qws.Screen.GetString(3, 8, ref text, 10));
            Assert.Equal("Smith     ", text);
            Assert.Equal(StatusCode.Ok, qws.Screen.GetString(5, 8, ref text, 5));
            Assert.Equal("42   ", text);
        }

        [Fact]
        public void EnterLocksTheKeyboardUntilTheHostAnswers()
        {
            Assert.Equal(StatusCode.Ok, qws.Session.SendKeys("@E"));
            // Right after "@E" the keyboard is expected to be locked, until
            // WaitForKeyboardUnlocked returns.
            Assert.NotEqual(StatusCode.Ok, qws.Session.TestForKeyboardUnlocked());
            Assert.Equal(StatusCode.Ok, qws.Session.WaitForKeyboardUnlocked());
            Assert.Equal(StatusCode.Ok, qws.Session.TestForKeyboardUnlocked());
        }

        [Fact]
        public void WaitForUpdateEndsWhenTheHostAnswers()
        {
            Assert.Equal(StatusCode.Ok, qws.Session.SendKeys("@E"));
            Stopwatch watch = Stopwatch.StartNew();
            // The host's answer has to end the wait well inside two seconds.
            Assert.Equal(StatusCode.PresentationSpaceChanged, qws.Session.WaitForUpdate('A', 3));
            Assert.True(watch.ElapsedMilliseconds < 2000);
            Assert.Equal(StatusCode.Ok, qws.Session.WaitForUpdate('A', 1));
            // A wait of zero is rejected by an exception, not by a status code.
            Assert.Throws<ArgumentOutOfRangeException>(() => qws.Session.WaitForUpdate('A', 0));
        }

        [Fact]
        public void WaitForStringFindsTextOnTheScreenOrTimesOut()
        {
            Assert.Equal(StatusCode.Ok, qws.Session.SendKeys("Waldo"));
            Assert.Equal(StatusCode.Ok, qws.WaitForString("Waldo", 5));
            Stopwatch watch = Stopwatch.StartNew();
            Assert.Equal(StatusCode.NoSuchField, qws.WaitForString("Nowhere", 1));
            // The failing wait has to last the full second before it gives up.
            Assert.True(watch.ElapsedMilliseconds >= 1000);
        }

        [Fact]
        public void ConnectRejectsSessionsThatAreNotThere()
        {
            // 'Q' is a valid letter with no running session, while '1' and a plain object are
            // rejected before any lookup.
            Assert.Equal(StatusCode.NotConnected, qws.Session.Connect('Q'));
            Assert.Throws<ArgumentOutOfRangeException>(() => qws.Session.Connect('1'));
            Assert.Throws<InvalidOleVariantTypeException>(() => qws.Session.Connect(new object()));
        }

        [Fact]
        public void SendKeysRefusesUnknownKeysAndProtectedPositions()
        {
            Assert.Equal(StatusCode.UndefinedKey, qws.Session.SendKeys("@x"));
            // Row 3, column 3 is inside the "Name:" label, so typing there locks the keyboard.
            Assert.Equal(StatusCode.Ok, qws.SetCursorPosition(3, 3));
            Assert.Equal(StatusCode.KeyboardLocked, qws.Session.SendKeys("a"));
            Assert.Equal(StatusCode.KeyboardLocked, qws.Session.TestForKeyboardUnlocked());
            // "@R" clears the lock, then "@T" moves to the field at column 8, where "b" follows
            // "Name: ".
            Assert.Equal(StatusCode.Ok, qws.Session.SendKeys("@R@Tb"));
            string text = null;
            Assert.Equal(StatusCode.Ok, qws.Screen.GetString(3, 2, ref text, 7));
            Assert.Equal("Name: b", text);
        }
    }
}

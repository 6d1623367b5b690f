/*
 * Exercises qws.Window on session A: setting and reading back coordinates and window status,
 * renaming, and how the foreground session follows a second emulator's start and hide. Every call
 * returns a StatusCode that the test compares.
 */
using System;
using System.Linq;
using TorroTo.Emulation;
using Xunit;

namespace TorroTo.Emulation.Tests
{
    public class WindowTests : FormSessionTests
    {
        [Fact]
        public void CoordinatesAreSetAndReadBack()
        {
            int x = 0, y = 0, cx = 0, cy = 0;
            Assert.Equal(StatusCode.Ok, qws.Window.SetCoordinates('A', 100, 50, 900, 550));
            Assert.Equal(StatusCode.Ok, qws.Window.GetCoordinates('A', ref x, ref y, ref cx, ref cy));
            Assert.Equal(new[] { 100, 50, 900, 550 }, new[] { x, y, cx, cy });
        }

        [Fact]
        public void StatusIsSetAndReadBack()
        {
            WinStat set = WinStat.Size | WinStat.Move | WinStat.ZOrder | WinStat.Maximize;
            Assert.Equal(StatusCode.Ok, qws.Window.SetStatus('A', (int)set, 50, 100, 400, 300, (int)ZOrder.Back));
            WindowStatus status = new WindowStatus();
            Assert.Equal(StatusCode.Ok, qws.Window.GetStatus('A', ref status));
            // The Size, Move and ZOrder flags only request changes and are not reported back,
            // while the resulting Show, Activate and Maximize states are.
            Assert.Equal(WinStat.Show | WinStat.Activate | WinStat.Maximize, status.Status);
            // The coordinates are cast to int so they compare with the int array.
            Assert.Equal(new[] { 50, 100, 400, 300 }, new[] { status.Coordinates.X, status.Coordinates.Y, status.Coordinates.Cx, status.Coordinates.Cy }.Select(v => (int)v));
            Assert.Equal(ZOrder.Back, status.Order);
        }

        [Fact]
        public void SetNameNeedsARunningSession()
        {
            Assert.Equal(StatusCode.Ok, qws.Window.SetName('A', "Window Title Test"));
            Assert.Equal(StatusCode.NotConnected, qws.Window.SetName('Q', "Window Title Test"));
        }

        [Fact]
        public void ForegroundSessionIsTheLastStartedWhileItShows()
        {
            using (new Emulator('B', "plain.screen"))
            {
                // Starting B makes it the foreground session.
                Assert.Equal('B', qws.ForegroundSession);
                Assert.Equal(StatusCode.Ok, qws.Window.SetStatus('B', (int)WinStat.Hide, 0, 0, 0, 0, 0));
                // Once B is hidden, no session is in the foreground, which is reported as '\0'.
                Assert.Equal('\0', qws.ForegroundSession);
            }
        }
    }
}

/*
 * Checks screen access through qws.Screen against the form session, plus a second emulator for
 * size lookups: reading the whole screen as text or as attribute/character pairs, reading and
 * writing strings, searching, and converting between row/column and linear positions. Reads and
 * writes use one-based row and column, and every call reports a StatusCode that each test asserts.
 */
using System;
using System.IO;
using System.Linq;
using TorroTo.Emulation;
using Xunit;

namespace TorroTo.Emulation.Tests
{
    public class ScreenTests : FormSessionTests
    {
        [Fact]
        public void GetScreenReadsTheHostScreenWithAttributesAsBlanks()
        {
            // Each line of the form file is read with its '|' and '[' markers turned into blanks
            // and padded to 80, then the lines are joined with no separators, because GetScreen is
            // expected to return one flat string with attribute positions shown as spaces.
            string expected = string.Concat(File.ReadAllLines(Path.Combine(Emulator.Folder, "screens", "form.screen"))
                .Select(line => line.Replace('|', ' ').Replace('[', ' ').PadRight(80)));
            string screen = null;
            Assert.Equal(StatusCode.Ok, qws.Screen.GetScreen(ref screen));
            Assert.Equal(expected, screen);
            // GetString takes row, column, the output string and a length; here it reads 9
            // characters starting at row 10, column 2.
            Assert.Equal(StatusCode.Ok, qws.Screen.GetString(10, 2, ref screen, 9));
            Assert.Equal("Customer:", screen);
        }

        [Fact]
        public void GetScreenWithAttribsGivesTwoBytesAPositionThenPlainTextAgain()
        {
            byte[] bytes;
            Assert.Equal(StatusCode.Ok, qws.Screen.GetScreenWithAttribs(out bytes));
            // There are two bytes per position on a 24 by 80 screen, giving 3840 bytes.
            Assert.Equal(2 * 24 * 80, bytes.Length);
            // Row 3, column 2 is zero-based position 2*80+1 = 161, so its pair starts at byte 322;
            // this is the same spot that GetString(3, 2) reads as "Name:" below.
            Assert.Equal((byte)'N', bytes[2 * (2 * 80 + 1)]);
            Assert.Equal((byte)'a', bytes[2 * (2 * 80 + 1) + 2]);
            string text = null;
            Assert.Equal(StatusCode.Ok, qws.Screen.GetString(3, 2, ref text, 5));
            Assert.Equal("Name:", text);
        }

        [Fact]
        public void SetStringWritesAndSearchFindsWhereTextStarts()
        {
            string text = null;
            Assert.Equal(StatusCode.Ok, qws.Screen.SetString(5, 8, "Zed"));
            Assert.Equal(StatusCode.Ok, qws.Screen.GetString(5, 8, ref text, 5));
            // Reading 5 characters after writing 3 shows blanks in the rest of the field.
            Assert.Equal("Zed  ", text);
            Assert.Equal(StatusCode.KeyboardLocked, qws.Screen.SetString(3, 16, "xyz"));
            // Search starts scanning from the row and column passed in and overwrites them with
            // the match position.
            int row = 1, column = 1;
            Assert.Equal(StatusCode.Ok, qws.Screen.Search(ref row, ref column, "Zed"));
            Assert.Equal(new[] { 5, 8 }, new[] { row, column });
            // This search begins at (5, 8), left from the previous match, and finds nothing.
            Assert.Equal(StatusCode.NoSuchField, qws.Screen.Search(ref row, ref column, "Easter"));
        }

        [Fact]
        public void SizesAndPositionConversionsFollowEachSession()
        {
            // The second session only lives inside this block and is disposed when it ends.
            using (new Emulator('B', "plain.screen"))
            {
                int rows = 0, columns = 0, position;
                Assert.Equal(StatusCode.Ok, qws.Session.Connect('A'));
                Assert.Equal(StatusCode.Ok, qws.Screen.GetScreenSize(ref rows, ref columns));
                Assert.Equal(new[] { 24, 80 }, new[] { rows, columns });
                // GetSessionSize looks up session B by letter while A is still the connected
                // session.
                Assert.True(qws.GetSessionSize('B', out rows, out columns));
                Assert.Equal(new[] { 32, 80 }, new[] { rows, columns });
                Assert.Equal(StatusCode.Ok, qws.Session.Connect('B'));
                Assert.Equal(StatusCode.Ok, qws.Screen.GetScreenSize(ref rows, ref columns));
                Assert.Equal(new[] { 32, 80 }, new[] { rows, columns });

                Assert.True(qws.RowColumnToPosition(32, 80, 'B', out position));
                // The position is (row-1)*columns+column, so 31*80+80 = 2560.
                Assert.Equal(2560, position);
                Assert.True(qws.PositionToRowColumn(2560, 'B', out rows, out columns));
                Assert.Equal(new[] { 32, 80 }, new[] { rows, columns });
                // On 80 columns, 85 = 1*80+5, which gives row 2, column 5.
                Assert.Equal(new ScreenPosition(2, 5), qws.PositionToCursor('A', 85));
                // 2560 is past the end of A's 24*80 = 1920 positions.
                Assert.Throws<ArgumentOutOfRangeException>(() => qws.PositionToCursor('A', 2560));
                Assert.True(qws.RowColumnToPosition(24, 80, "A", out position));
                Assert.Equal(1920, position);
            }
        }
    }
}

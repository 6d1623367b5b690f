/*
 * Drives field and cursor calls on form.screen through both the part objects and QWS3270's row and
 * column forms, and checks each against the same expected position, length, text or attribute.
 * NextAndPreviousFieldsFollowTheType runs eight cases through one method and mixes the two forms
 * within each case. The last test starts session B on plain.screen to check that field calls on a
 * screen with no fields give NoSuchField.
 */
using System;
using TorroTo.Emulation;
using Xunit;

namespace TorroTo.Emulation.Tests
{
    /// <summary>
    /// form.screen: row 3 holds the protected field "Name:" (3/2, 5 long), an unprotected field
    /// at 3/8 (10 long) and a protected field at 3/19 (142 long); row 5 an unprotected field at
    /// 5/8 (5 long); row 10 "Customer: Jane Sample".
    /// </summary>
    public class FieldTests : FormSessionTests
    {
        [Fact]
        public void CursorMovesWhereItIsSet()
        {
            ScreenPosition position;
            // Each cursor form (the part object, the row and column pair, and the property) must
            // read back exactly what it set.
            Assert.Equal(StatusCode.Ok, qws.Cursor.Set(new ScreenPosition(11, 44)));
            Assert.Equal(StatusCode.Ok, qws.Cursor.Get(out position));
            Assert.Equal(new ScreenPosition(11, 44), position);
            int row, column;
            Assert.Equal(StatusCode.Ok, qws.SetCursorPosition(24, 80));
            Assert.Equal(StatusCode.Ok, qws.GetCursorPosition(out row, out column));
            Assert.Equal(new ScreenPosition(24, 80), new ScreenPosition(row, column));
            qws.CursorPosition = new ScreenPosition(2, 1);
            Assert.Equal(new ScreenPosition(2, 1), qws.CursorPosition);
        }

        /// <summary>
        /// Tracing two cases: 'N' from 3/10 with Unprotected passes over the protected field at
        /// 3/19 and lands on 5/8, length 5; 'P' from 3/20 with Protected passes over 3/8 and gives
        /// 3/2, length 5.
        /// </summary>
        [Theory]
        [InlineData('N', 3, 3, FieldType.DontCare, 3, 8, 10)]
        [InlineData('N', 3, 10, FieldType.DontCare, 3, 19, 142)]
        [InlineData('N', 3, 3, FieldType.Protected, 3, 19, 142)]
        [InlineData('N', 3, 10, FieldType.Unprotected, 5, 8, 5)]
        [InlineData('P', 3, 20, FieldType.DontCare, 3, 8, 10)]
        [InlineData('P', 5, 9, FieldType.DontCare, 5, 2, 5)]
        [InlineData('P', 3, 20, FieldType.Protected, 3, 2, 5)]
        [InlineData('P', 5, 9, FieldType.Unprotected, 3, 8, 10)]
        public void NextAndPreviousFieldsFollowTheType(char direction, int row, int column, FieldType type, int fieldRow, int fieldColumn, int fieldLength)
        {
            ScreenPosition position = new ScreenPosition(row, column);
            int length = 0;
            // The next direction checks position through Field and length through QWS3270, and the
            // previous direction does the reverse, so every case covers both paths.
            if (direction == 'N')
            {
                Assert.Equal(StatusCode.Ok, qws.Field.GetNextPosition(ref position, type));
                Assert.Equal(StatusCode.Ok, qws.NextFieldLength(row, column, ref length, type));
            }
            else
            {
                // The length is read before PreviousFieldPosition rewrites row and column, so both
                // calls start from the same point.
                Assert.Equal(StatusCode.Ok, qws.Field.GetPreviousLength(position, ref length, type));
                Assert.Equal(StatusCode.Ok, qws.PreviousFieldPosition(ref row, ref column, type));
                // position is rebuilt from the row and column that AtPosition wrote back.
                position = new ScreenPosition(row, column);
            }
            Assert.Equal(new ScreenPosition(fieldRow, fieldColumn), position);
            Assert.Equal(fieldLength, length);
        }

        [Fact]
        public void ThisFieldIsTheOneHoldingThePosition()
        {
            ScreenPosition position = new ScreenPosition(3, 12);
            int length = 0;
            // A point inside a field gives the field's start: 3/12 lies in the 10-long field at
            // 3/8.
            Assert.Equal(StatusCode.Ok, qws.Field.GetPosition(ref position));
            Assert.Equal(new ScreenPosition(3, 8), position);
            Assert.Equal(StatusCode.Ok, qws.Field.GetLength(position, ref length));
            Assert.Equal(10, length);
            int row = 5, column = 10;
            Assert.Equal(StatusCode.Ok, qws.FieldPosition(ref row, ref column));
            Assert.Equal(StatusCode.Ok, qws.FieldLength(row, column, ref length));
            // FieldPosition rewrote row and column to 5/8 before FieldLength used them.
            Assert.Equal(new[] { 5, 8, 5 }, new[] { row, column, length });
        }

        [Fact]
        public void FieldTextIsReadWrittenSearchedAndItsAttributeRead()
        {
            string text = null;
            // Text shorter than the field reads back padded with blanks, and GetText at 3/12 still
            // reads from the field's start at 3/8.
            Assert.Equal(StatusCode.Ok, qws.Field.SetText(new ScreenPosition(3, 8), "Smith"));
            Assert.Equal(StatusCode.Ok, qws.Field.GetText(new ScreenPosition(3, 12), ref text, 10));
            Assert.Equal("Smith     ", text);
            Assert.Equal(StatusCode.Ok, qws.FieldTextSet(5, 8, "AB"));
            Assert.Equal(StatusCode.Ok, qws.FieldTextGet(5, 8, ref text, 5));
            Assert.Equal("AB   ", text);

            // The search is expected to miss from 1/1 but to find the text from 10/1, writing back
            // its start at 10/12.
            ScreenPosition position = new ScreenPosition(1, 1);
            Assert.Equal(StatusCode.NoSuchField, qws.Field.Search(ref position, "Jane Sample"));
            position = new ScreenPosition(10, 1);
            Assert.Equal(StatusCode.Ok, qws.Field.Search(ref position, "Jane Sample"));
            Assert.Equal(new ScreenPosition(10, 12), position);
            int row = 10, column = 1;
            Assert.Equal(StatusCode.Ok, qws.FieldSearch(ref row, ref column, "Jane Sample"));
            Assert.Equal(new[] { 10, 12 }, new[] { row, column });

            // 0xC0 is the byte expected for the unprotected field at 3/8, and 0xE0 for the
            // protected field that holds 3/3.
            byte attribute = 0;
            Assert.Equal(StatusCode.Ok, qws.Field.Attribute(new ScreenPosition(3, 8), ref attribute));
            Assert.Equal(0xC0, attribute);
            Assert.Equal(StatusCode.Ok, qws.FieldAttribute(3, 3, ref attribute));
            Assert.Equal(0xE0, attribute);
        }

        [Fact]
        public void FieldTextRulesProtectionAndLength()
        {
            // A protected field gives KeyboardLocked; six characters into the 5-long field at 5/8
            // give DataTruncated, and the later read shows that the first five were kept.
            Assert.Equal(StatusCode.KeyboardLocked, qws.Field.SetText(new ScreenPosition(3, 3), "x"));
            Assert.Equal(StatusCode.DataTruncated, qws.Field.SetText(new ScreenPosition(5, 8), "123456"));
            string text = null;
            // Asking for 3 of the 5 characters of "Name:" returns the first 3 with DataTruncated.
            Assert.Equal(StatusCode.DataTruncated, qws.Field.GetText(new ScreenPosition(3, 2), ref text, 3));
            Assert.Equal("Nam", text);
            Assert.Equal(StatusCode.Ok, qws.Field.GetText(new ScreenPosition(5, 8), ref text, 5));
            Assert.Equal("12345", text);
        }

        [Fact]
        public void FieldCallsOnAnUnformattedScreenFindNoField()
        {
            using (new Emulator('B', "plain.screen"))
            {
                // The field calls are made after an explicit Connect to B, the session on
                // plain.screen.
                Assert.Equal(StatusCode.Ok, qws.Session.Connect('B'));
                ScreenPosition position = new ScreenPosition(1, 1);
                int length = 0;
                byte attribute = 0;
                // The next position, the length and the attribute are each expected to give
                // NoSuchField when the screen has no fields.
                Assert.Equal(StatusCode.NoSuchField, qws.Field.GetNextPosition(ref position, FieldType.DontCare));
                Assert.Equal(StatusCode.NoSuchField, qws.Field.GetLength(position, ref length));
                Assert.Equal(StatusCode.NoSuchField, qws.Field.Attribute(position, ref attribute));
            }
        }
    }
}

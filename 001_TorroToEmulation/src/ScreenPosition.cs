/*
 * Mutable row and column pair. The public fields and the Row and Column properties read and write
 * the same storage. Being a struct, it is copied on assignment; its default is row 0, column 0.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public struct ScreenPosition
    {
        public int row;
        public int column;

        /// <summary>
        /// No range check: any int, including negatives, is stored.
        /// </summary>
        public ScreenPosition(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        public int Column
        {
            get { return column; }
            set { column = value; }
        }
    }
}

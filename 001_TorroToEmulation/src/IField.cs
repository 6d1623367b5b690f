/*
 * Field-level queries on the screen addressed by ScreenPosition: lengths, positions, text, search
 * and attribute bytes, each reporting its outcome as a StatusCode.
 */
using System;
using System.Runtime.InteropServices;
using TorroTo.Emulation;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public interface IField
    {
        StatusCode GetLength(ScreenPosition position, ref int length);
        StatusCode GetNextLength(ScreenPosition position, ref int length, FieldType fieldType);
        StatusCode GetPreviousLength(ScreenPosition position, ref int length, FieldType fieldType);

        /// <summary>
        /// ScreenPosition is a struct, so only ref lets a position result travel back to the
        /// caller.
        /// </summary>
        StatusCode GetPosition(ref ScreenPosition position);
        StatusCode GetNextPosition(ref ScreenPosition position, FieldType fieldType);
        StatusCode GetPreviousPosition(ref ScreenPosition position, FieldType fieldType);

        StatusCode GetText(ScreenPosition position, ref string fieldText, int toCopy);
        StatusCode SetText(ScreenPosition position, string fieldText);

        /// <summary>
        /// The position is ref: it goes in as a value and may come back changed.
        /// </summary>
        StatusCode Search(ref ScreenPosition position, string searchText);

        StatusCode Attribute(ScreenPosition position, ref byte attribute);
    }
}

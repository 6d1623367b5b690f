/*
 * Exposes field queries and edits as thin wrappers: each method passes its position, buffer and
 * FieldType straight to the Hllapi call of the same purpose and returns that StatusCode, so every
 * check and result comes from Hllapi.
 */
using System.Runtime.InteropServices;
using SHllapi;

namespace TorroTo.Emulation
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Field : IField
    {
        internal Field() { }

        public StatusCode GetLength(ScreenPosition position, ref int length)
        { return Hllapi.GetLength(position, ref length); }

        /// <summary>
        /// fieldType filters which following field counts: FieldTests expects the next DontCare
        /// field after 3/3 to be 3/8, but the next Protected one to be 3/19.
        /// </summary>
        public StatusCode GetNextLength(ScreenPosition position, ref int length, FieldType fieldType)
        { return Hllapi.GetNextLength(position, ref length, fieldType); }

        public StatusCode GetPreviousLength(ScreenPosition position, ref int length, FieldType fieldType)
        { return Hllapi.GetPreviousLength(position, ref length, fieldType); }

        /// <summary>
        /// position goes in as any point on the screen and comes back as the start of the field
        /// that holds it, so 3/12 on form.screen gives 3/8.
        /// </summary>
        public StatusCode GetPosition(ref ScreenPosition position)
        { return Hllapi.GetPosition(ref position); }

        public StatusCode GetNextPosition(ref ScreenPosition position, FieldType fieldType)
        { return Hllapi.GetNextPosition(ref position, fieldType); }

        public StatusCode GetPreviousPosition(ref ScreenPosition position, FieldType fieldType)
        { return Hllapi.GetPreviousPosition(ref position, fieldType); }

        public StatusCode GetText(ScreenPosition position, ref string fieldText, int toCopy)
        { return Hllapi.GetText(position, ref fieldText, toCopy); }

        public StatusCode SetText(ScreenPosition position, string fieldText)
        { return Hllapi.SetText(position, fieldText); }

        /// <summary>
        /// Calls SearchField, not the screen-wide Search that Screen.Search uses.
        /// </summary>
        public StatusCode Search(ref ScreenPosition position, string searchText)
        { return Hllapi.SearchField(ref position, searchText); }

        public StatusCode Attribute(ScreenPosition position, ref byte attribute)
        { return Hllapi.Attribute(position, ref attribute); }
    }
}

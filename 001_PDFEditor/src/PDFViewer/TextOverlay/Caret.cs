using System;

namespace PDFEditor.PDFViewer.TextOverlay
{
    /// <summary>
    /// The logical caret: its place in the text and on the wrapped lines, and where it is drawn.
    /// At a soft wrap one text position is both the end of a line (Option1) and the start of the
    /// next (Option2); IsOption2 tells which of the two is shown.
    /// </summary>
    public class Caret : ICloneable
    {
        // Fields, not properties, so that callers can set the members of each option in place.
        public CaretOption Option1;
        public CaretOption Option2;
        public bool IsOption2;
        /// <summary>
        /// Unzoomed drawing position of the caret in the text image.
        /// </summary>
        public float CaretX;
        public float CaretY;
        public bool NextIsNewLine;
        public bool PrevIsNewLine;

        /// <summary>
        /// The caret holds only values, so a member-wise copy is a full one.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

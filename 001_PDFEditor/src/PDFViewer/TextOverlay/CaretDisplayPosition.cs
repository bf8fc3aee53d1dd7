namespace PDFEditor.PDFViewer.TextOverlay
{
    /// <summary>
    /// One place on the wrapped lines where a text position can be shown.
    /// </summary>
    public struct CaretDisplayPosition
    {
        public bool IsOptionAvailable;
        public int VirtualLineIndex;
        public int CharacterIndexInLine;
        public int CharsInLine;
        /// <summary>
        /// Unzoomed x of the caret in the text image.
        /// </summary>
        public float CharacterX;
        public bool PrevIsNewLine;
        public bool NextIsNewLine;
    }

    /// <summary>
    /// The places a text position can be shown: Option1 on its own line, Option2 at the start of
    /// the next wrapped line, Option3 at the end of the previous one.
    /// </summary>
    public struct CaretDisplayPositionOptions
    {
        public CaretDisplayPosition Option1;
        public CaretDisplayPosition Option2;
        public CaretDisplayPosition Option3;
    }
}

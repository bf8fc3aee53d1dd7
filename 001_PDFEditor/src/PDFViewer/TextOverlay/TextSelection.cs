/*
 * Selection between two carets; a new one starts collapsed at one position.
 */
namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextSelection
    {
        public Caret StartIndex;
        public Caret StopIndex;
        public TextSelection(Caret position)
        {
            StartIndex = position;
            StopIndex = position;
        }
    }
}

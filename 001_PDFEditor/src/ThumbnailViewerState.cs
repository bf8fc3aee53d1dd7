using PDFEditor.PDFViewer.IO;

namespace PDFEditor
{
    /// <summary>
    /// What the thumbnail viewer shows for one document: its reader, the selected page and the
    /// scroll position. Each view keeps one, so switching tabs brings the strip back as it was.
    /// </summary>
    public class ThumbnailViewerState
    {
        public IFileReader Reader;
        public int SelectItem;
        public int ScrollOffset;
    }
}

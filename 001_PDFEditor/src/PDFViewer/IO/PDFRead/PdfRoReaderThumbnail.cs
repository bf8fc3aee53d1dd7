namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// Small pages for the thumbnail strip; CachedPDFReader shrinks them further.
    /// </summary>
    public class PdfRoReaderThumbnail : PdfRoReaderBase
    {
        /// <summary>
        /// A zoom in percent of the page's own size: 100 draws one pixel per point.
        /// </summary>
        private const double THUMBNAIL_DPI = 25;

        /// <summary>
        /// The file is loaded at once, so PageCount and PageSize are right on a new reader.
        /// </summary>
        public PdfRoReaderThumbnail(string filename)
            : base(filename, false, THUMBNAIL_DPI)
        {
            EnsureInitialised();
        }
    }
}

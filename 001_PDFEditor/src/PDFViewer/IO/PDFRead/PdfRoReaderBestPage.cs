namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// Sharper pages that replace the quick ones in the view.
    /// </summary>
    public class PdfRoReaderBestPage : PdfRoReaderBase
    {
        /// <summary>
        /// A zoom in percent of the page's own size: 100 draws one pixel per point.
        /// </summary>
        private const double BEST_PAGE_DPI = 150;

        /// <summary>
        /// The file is loaded at once, so PageCount and PageSize are right on a new reader.
        /// </summary>
        public PdfRoReaderBestPage(string filename)
            : base(filename, false, BEST_PAGE_DPI)
        {
            EnsureInitialised();
        }
    }
}

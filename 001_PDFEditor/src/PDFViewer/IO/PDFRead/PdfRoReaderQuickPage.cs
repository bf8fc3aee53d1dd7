namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// Pages at their own size, shown at once while a sharper image is read.
    /// </summary>
    public class PdfRoReaderQuickPage : PdfRoReaderBase
    {
        /// <summary>
        /// A zoom in percent of the page's own size: 100 draws one pixel per point.
        /// </summary>
        private const double QUICK_PAGE_DPI = 100;

        /// <summary>
        /// The file is loaded at once, so PageCount and PageSize are right on a new reader.
        /// </summary>
        public PdfRoReaderQuickPage(string filename)
            : base(filename, false, QUICK_PAGE_DPI)
        {
            EnsureInitialised();
        }
    }
}

namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// Pages for printing, rendered at the DPI the printer asks for.
    /// </summary>
    public class PdfRoReaderPrinterPage : PdfRoReaderBase
    {
        /// <summary>
        /// The file is loaded at once, so Dpi already holds the given value for the caller's
        /// comparison.
        /// </summary>
        public PdfRoReaderPrinterPage(string filename, double dpi)
            : base(filename, false, dpi)
        {
            EnsureInitialised();
        }
    }
}

using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.MainWindowControl
{
    /// <summary>
    /// Base of the main window's controllers. The main window hands each one the view of the
    /// selected tab, or null when no document is open.
    /// </summary>
    public abstract class ControllerBase : IController
    {
        protected IPdfViewContainer _pdfView;

        public IPdfViewContainer PdfView
        {
            get { return _pdfView; }
            set { _pdfView = value; }
        }

        public abstract void UpdateUI();

        public virtual void SaveState()
        {
        }

        public virtual bool CheckIsBussy()
        {
            return false;
        }
    }
}

/*
 * Shared helpers for file operations on tabbed documents: they find the PDF view stored in a tab
 * under the key "scrollablePdfView", and bring a tab to the front of its parent TabControl.
 */
namespace PDFEditor.MainWindowControl
{
    using PDFViewer.MainView;
    using System.Windows.Forms;

    public class FileOperationHandler
    {
        protected IPdfViewContainer GetTabPdfView(TabPage tab)
        {
            if (tab == null) return null;
            return (IPdfViewContainer)tab.Controls["scrollablePdfView"];
        }

        protected void EnsureSelected(TabPage tab)
        {
            ((TabControl)tab.Parent).SelectTab(tab);
        }

        public delegate void CollectEventHandler(object sender, FileOperationEventArgs e);
    }
}

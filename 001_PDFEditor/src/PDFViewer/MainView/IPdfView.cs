using System.Windows.Forms;

using PDFEditor.PDFViewer.UndoRedo;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Defines contract for all documents views. do not use it.
    /// </summary>
    public interface IPdfView : IUndoRedoDocument, IFillableDocument, IPagedDocument, IConfigurableDocumentView, IContainedDocumentView, IPdfDocumentView
    {
        /// <summary>
        /// Updates the visible state after a change to the document or view settings.
        /// </summary>
        void UpdateUI();
    }
}

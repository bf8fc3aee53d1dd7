/*
 * Combines the document view contracts except IContainedDocumentView, and adds the thumbnail
 * viewer's state.
 */
using PDFEditor.PDFViewer.UndoRedo;
using PDFEditor.PDFViewer.IO;

namespace PDFEditor.PDFViewer.MainView
{
    public interface IPdfViewContainer : IUndoRedoDocument, IFillableDocument, IPagedDocument, IConfigurableDocumentView, IPdfDocumentView
    {
        ThumbnailViewerState ThumbnailViewerState {get;set;}
    }
}

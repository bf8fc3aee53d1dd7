/*
 * Kinds of user operation on a control: changed, created or deleted.
 */
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.PDFViewer.UndoRedo
{
    public enum EUserOperationType
    {
        ControlChanged,
        ControlCreated,
        ControlDeleted
    }
}

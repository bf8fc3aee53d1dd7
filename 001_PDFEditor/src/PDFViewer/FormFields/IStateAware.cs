/*
 * Contract for taking a state snapshot, restoring it, and comparing it to the current state.
 */
namespace PDFEditor.PDFViewer.FormFields
{
    public interface IStateAware
    {
        object GetCurrentState();
        void SetCurrentState(object state);
        bool IsChanged(object oldState);
    }
}

using System;
using PDFEditor.PDFViewer.UndoRedo;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Undo and redo for a document through a shared StateManager.
    /// </summary>
    public interface IUndoRedoDocument
    {
        /// <summary>
        /// Occurs when StateChanged in StateManager
        /// </summary>
        event EventHandler<StateChangedEvenArgs> StateChanged;

        void Undo();
        void Redo();

        /// <summary>
        /// Sets Undo/Redo to not available by clearing the StateManager states.
        /// </summary>
        void ClearUndoRedoState();

        bool RedoAvailable { get; }
        bool UndoAvailable { get; }

        StateManager StateManager { get; set;}

        /// <summary>
        /// Notifies StateManager a control has been created.
        /// </summary>
        void ExtraControlCreated(string ID);
    }
}

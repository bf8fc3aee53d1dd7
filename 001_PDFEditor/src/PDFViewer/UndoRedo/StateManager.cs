/*
 * Keeps undo and redo entries on two stacks. A new entry goes on the undo stack and empties redo,
 * Undo moves the top entry to redo, and Redo moves it back. Each change to the stacks raises
 * StateChanged with both availability flags.
 */
using System;
using System.Collections.Generic;

namespace PDFEditor.PDFViewer.UndoRedo
{
    public class StateManager
    {
        private Stack<StateInformation> _undoStack = new Stack<StateInformation>();
        private Stack<StateInformation> _redoStack = new Stack<StateInformation>();
        public event EventHandler<StateChangedEvenArgs> StateChanged;

        public StateInformation Undo()
        {
            // An empty undo stack gives null and raises no event, so callers must check for null.
            if(_undoStack.Count == 0)
                return null;
            
            StateInformation info = _undoStack.Pop();
            // The entry is returned as well as moved so that the caller can replay it; the manager
            // itself does not touch the document.
            _redoStack.Push(info);
            FireStateChanged();
            return info;
        }

        public StateInformation Redo()
        {
            if(_redoStack.Count == 0)
                return null;

            StateInformation info = _redoStack.Pop();
            _undoStack.Push(info);
            FireStateChanged();
            return info;
        }

        public void AddState(StateInformation stateInfo)
        {
            _undoStack.Push(stateInfo);
            // Any new entry discards the redo history.
            _redoStack = new Stack<StateInformation>();
            FireStateChanged();
        }

        void FireStateChanged()
        {
            if (StateChanged != null)
            {
                bool undoAvail = (_undoStack.Count == 0) ? false : true;
                bool redoAvail = (_redoStack.Count == 0) ? false : true;

                StateChangedEvenArgs args = new StateChangedEvenArgs();
                args.RedoAvailable = redoAvail;
                args.UndoAvailable = undoAvail;

                // The event is raised with a null sender; handlers only get the flags.
                StateChanged(null, args);
            }
            
        }

        public bool UndoAvailable
        {
            get
            {
                return (_undoStack.Count == 0) ? false : true;
            }
        }

        public bool RedoAvailable
        {
            get
            {
                return (_redoStack.Count == 0) ? false : true;
            }
        }

        public void Reset()
        {
            _undoStack = new Stack<StateInformation>();
            _redoStack = new Stack<StateInformation>();
            FireStateChanged();
        }
    }
}

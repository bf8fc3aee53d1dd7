/*
 * Event data for undo and redo availability, and a record of an extra control's stretch, unzoomed
 * location, angle, text and style.
 */
using System;

namespace PDFEditor.PDFViewer.UndoRedo
{
    public class StateChangedEvenArgs : EventArgs
    {
        public bool UndoAvailable;
        public bool RedoAvailable;
    }

    public class ExtraFieldState
    {
        public double HorizontalStretchFactor;
        public double VerticalStretchFactor;


        public System.Drawing.Point LocationInUnZoomedPage;
        public int Angle;
        public string Text;
        public TextOverlay.StyleSettings StyleSettings;

    }
}

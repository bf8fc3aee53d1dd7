/*
 * Lists the mouse events that a zoom, stretch and move helper must handle, plus a settable
 * UserMovingControl flag.
 */
using System;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFieldExtra
{
    internal interface IZoomStretchMoveHelper
    {
        void OnMouseClick(MouseEventArgs e);
        void OnMouseDown(MouseEventArgs e);
        void OnMouseEnter(EventArgs e);
        void OnMouseLeave(EventArgs e);
        void OnMouseMove(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
        bool UserMovingControl {get;set;}
    }
}

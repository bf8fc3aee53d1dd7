/*
 * Extends the shared zoom, stretch and move mouse handling for text overlays. Dragging with the
 * left button hides the caret before the base manipulation runs. Hovering with no button inside
 * the dotted border picks between an arrow over a text line's highlight, where no alteration is
 * armed, and a move cursor elsewhere. Outside the border the base class chooses the cursor and
 * direction.
 */
using System;
using PDFEditor.PDFViewer.FormFieldExtra;
using System.Windows.Forms;
using System.Drawing;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextOverlayZoomStretchMoveHelper : ZoomStretchMoveHelper
    {
        public TextOverlayZoomStretchMoveHelper(IHelperClient client)
            : base(client)
        {

        }

        /// <summary>
        /// Only left-button drags and button-free moves are handled here; other buttons fall
        /// through with no effect.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e, TextOverlayDrawingData? drawingData, float zoomLevel)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    ((TextOverlay)_client).HideCaret();
                    PerformUseManipulation(e);
                    break;
                case MouseButtons.None:
                    Point cursorLocation = GetPointToClient();

                    UpdateCursorAndDirection(cursorLocation, drawingData, zoomLevel);
                    break;
            }
        }

        protected void UpdateCursorAndDirection(Point cursorLocation,
            TextOverlayDrawingData? drawingData, float zoomLevel)
        {
            // Outside the dotted border the base overload decides, so resize grabs keep their
            // usual cursors.
            if (!_client.LastCalculatedPieces.DottedBorder.Contains(cursorLocation))
            {
                UpdateCursorAndDirection(cursorLocation);
            }
            else
            {
                if (drawingData.HasValue)
                {
                    foreach (var item in drawingData.Value.Lines)
                    {
                        TextOverlayLine line = item;
                        RectangleF highlightRect = line.Highlight.Rectangle;
                        // Highlight rectangles are in unzoomed units and are scaled by zoom before
                        // the hit test; a highlight at (10, 20, 50, 12) at zoom 2 becomes (20, 40,
                        // 100, 24).
                        RectangleF zoomedHighlightRect = new RectangleF(zoomLevel * highlightRect.X,
                            zoomLevel * highlightRect.Y, zoomLevel * highlightRect.Width,
                                zoomLevel * highlightRect.Height);

                        if (zoomedHighlightRect.Contains(cursorLocation))
                        {
                            // Over text the direction is cleared, so a press there does not start
                            // a move.
                            _direction = EAlterationDirection.None;
                            _client.Control.Cursor = Cursors.Arrow;

                            return;
                        }
                    }
                }
                // Reached when no drawing data exists or no highlight contains the cursor, so the
                // rest of the border area drags the whole overlay.
                _direction = EAlterationDirection.Move;
                _client.Control.Cursor = Cursors.SizeAll;

            }
        }
    }
}

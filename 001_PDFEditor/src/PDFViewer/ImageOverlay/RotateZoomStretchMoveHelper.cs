/*
 * Adds rotation to the zoom, stretch and move mouse handling of an overlay control. When the
 * pointer is over the rotate grab of the client's last calculated pieces, the direction becomes
 * Rotate and the cursor VSplit. While dragging in that direction, each mouse move adds the
 * horizontal distance since the previous point to the client's RotationAngle and repaints. Other
 * grab areas and directions fall through to the base helper, and mouse-up clears the rotation
 * flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.ImageOverlay
{
    public class RotateZoomStretchMoveHelper : ZoomStretchMoveHelper, IRotateHelper
    {        
        protected bool _userRotate;

        public RotateZoomStretchMoveHelper(IRotateClient client):
            base(client)
        {
          
        }

	    public bool UserRotate
	    {
	        get
	        {
	            return _userRotate;
            }
        }

        /// <summary>
        /// One pixel of horizontal movement is one degree: moving 12 px right adds 12 and moving 7
        /// px left subtracts 7; vertical movement is ignored.
        /// </summary>
        private void UserRotatesImage(Point cursorLocation)
        {
            //Instead of absolute positions, it works better to use relative positions            
            int dxMouseMove = cursorLocation.X - _mousePreviousPointToClient.X;

            float degrees = dxMouseMove / 1;
            int dxRotation = (int)(degrees * 1f);                
            
            _userRotate = true;
            ((IRotateClient)_client).RotationAngle += dxRotation;

            _client.Control.Invalidate();               
        }

        public override void  OnMouseUp(MouseEventArgs e)
        {
            // Cleared before the base handler runs, so UserRotate reads false for anything that
            // call triggers.
            _userRotate = false;
            base.OnMouseUp(e);
        }

        protected override void UpdateCursorAndDirection(Point cursorLocation)
        {
            ImageOverlayPieces imagePieces;

            imagePieces = (ImageOverlayPieces)_client.LastCalculatedPieces;

            if (imagePieces.GrabRotate.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.Rotate;
                _client.Control.Cursor = Cursors.VSplit;
            }            
            else
                base.UpdateCursorAndDirection(cursorLocation);
        }

        protected override void PerformUseManipulation(MouseEventArgs e)
        {                       
            Point cursorLocation = new Point();            

            cursorLocation = GetParentPointToClient();

            if (_direction == EAlterationDirection.Rotate)
            {
                UserRotatesImage(cursorLocation);                
                // Storing the point after each step measures the next delta from here; without it
                // the angle would grow by the whole distance from the drag start on every move.
                _mousePreviousPointToClient = cursorLocation;                
            }
            else
            {
                base.PerformUseManipulation(e);
            }       
        }
    }
}

/*
 * Moves and resizes a form-field control with the mouse, reading and writing all geometry through
 * an IHelperClient. While no button is held, each mouse move hit-tests the cursor against the
 * client's last computed grab rectangles to choose an alteration direction and a matching cursor
 * shape. A left mouse-down freezes that direction, records the grab offset, the starting screen
 * reference point and the starting bounds, reports the mode to the client, and confines the screen
 * cursor to a direction-specific rectangle. Later left-button moves go to the resize or move
 * routine for that direction, which updates the control, the client's Value location and the
 * pieces before calling OnPiecesUpdated. Mouse-up releases the cursor confinement and resets the
 * client's mode to None.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFieldExtra
{
    public  class ZoomStretchMoveHelper: IZoomStretchMoveHelper
    {
        /// <summary>
        /// Cursor position in the parent's client coordinates, set on mouse-down and again after
        /// each left-drag move.
        /// </summary>
        protected Point _mousePreviousPointToClient;

        /// <summary>
        /// Supplies the control, its Value, the last computed pieces and the updater that every
        /// handler reads and writes.
        /// </summary>
        protected IHelperClient _client = null;
        /// <summary>
        /// Set only by the hover hit-test, which runs while no button is held, so it stays fixed
        /// for a whole left drag and decides both the dispatch and the cursor clip.
        /// </summary>
        protected EAlterationDirection _direction;
        /// <summary>
        /// Screen reference point for incremental deltas: set on mouse-down, then replaced by the
        /// S, SE, SW, NE, N, W and NW handlers after each step; E never replaces it, so E deltas
        /// count from mouse-down.
        /// </summary>
        protected Point _cursorOnScreenIni;
        /// <summary>
        /// Cursor position inside the control at mouse-down; subtracting it from the parent-client
        /// cursor gives the control location that keeps the grabbed point under the cursor.
        /// </summary>
        protected Point _mouseDownXY = new Point();
        /// <summary>
        /// Becomes true on the first Move drag step and false on mouse-up.
        /// </summary>
        protected bool _userMovingControl = false ;
        /// <summary>
        /// Parent-client cursor position captured on left mouse-down.
        /// </summary>
        protected Point _mouseDownPointToClient;
        /// <summary>
        /// Control bounds in parent coordinates at mouse-down; E sizes from it, and the W, SW, N,
        /// NE and NW clip rectangles use its right and bottom as the fixed opposite edges.
        /// </summary>
        protected Rectangle _rectIni;

        /// <summary>
        /// Last screen cursor position seen by IsCursorMoved; it starts at (0,0), so the first
        /// check reports movement unless the cursor sits at the screen origin.
        /// </summary>
        protected Point _prevCrsPos = new Point(0, 0);
        #region IZoomStretchMoveHelper Members

        /// <summary>
        /// Every handler dereferences the stored client, so it must be set before any mouse event
        /// arrives.
        /// </summary>
        public ZoomStretchMoveHelper(IHelperClient client)
        {
            _client = client;
        }

     

        #endregion

        #region IZoomStretchMoveHelper Members

  

        /// <summary>
        /// A left drag applies the frozen direction; a plain hover re-chooses the direction from
        /// the cursor in control-client coordinates; moves with other buttons held are ignored.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PerformUseManipulation(e);
            }
            else if (e.Button == MouseButtons.None)
            {

                UpdateCursorAndDirection(this.GetPointToClient());

            }

        }

        /// <summary>
        /// Runs the handler for the direction frozen at mouse-down, but only when the screen cursor
        /// really changed position, so repeated move events at one spot do not reapply a step.
        /// </summary>
        protected virtual void PerformUseManipulation(MouseEventArgs e)
        {
            Point pCrs, p;
            p = new Point();

            Point src = new Point(e.X, e.Y);
            Size dst = new Size(0, 0);

            pCrs = this.GetParentPointToClient();


            if (this.IsCursorMoved())
            {
                // None and Rotate reach the default branch and change nothing.
                switch (_direction)
                {
                    case EAlterationDirection.NW:
                        this.UserResizesNW();
                        break;
                    case EAlterationDirection.N:
                        this.UserResizesN();
                        break;
                    case EAlterationDirection.NE:
                        this.UserResizesNE();
                        break;
                    case EAlterationDirection.W:
                        this.UserResizesW();
                        break;
                    case EAlterationDirection.E:
                        this.UserResizesE();
                        break;
                    case EAlterationDirection.SW:
                        this.UserResizesSW();
                        break;
                    case EAlterationDirection.S:
                        this.UserResizesS();
                        break;
                    case EAlterationDirection.SE:
                        this.UserResizesSE();
                        break;
                    case EAlterationDirection.Move:
                        this.UserMove();

                        break;
                    default:
                        break;
                }
            }
               

            // Recorded after the handler runs; the parent's client coordinates do not shift when
            // the control moves.
            _mousePreviousPointToClient = pCrs;
        }

        /// <summary>
        /// Shows the move cursor on entry until the next hover hit-test picks a more specific one.
        /// </summary>
        public void OnMouseEnter(EventArgs e)
        {
            _client.Control.Cursor = Cursors.SizeAll;
        }

        /// <summary>
        /// Compares Cursor.Position with the stored position and stores it only on change: seeing
        /// (100,200) twice in a row returns true, then false.
        /// </summary>
        protected bool IsCursorMoved()
        {
            Point crsPos = Cursor.Position;
            if (crsPos.X != _prevCrsPos.X || crsPos.Y != _prevCrsPos.Y)
            {
                _prevCrsPos = crsPos;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Checks corners and edges in the fixed order NW, SE, N, S, W, E, NE, SW, with the first
        /// hit winning where rectangles overlap. cursorLocation must be in the same coordinates as
        /// LastCalculatedPieces; OnMouseMove passes control-client coordinates.
        /// </summary>
        protected virtual void UpdateCursorAndDirection(Point cursorLocation)
        {
            Rectangle nw = _client.LastCalculatedPieces.GrabResize_N_W;
            if (nw.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.NW;
                _client.Control.Cursor = Cursors.SizeNWSE;
                return;
            }
            Rectangle se = _client.LastCalculatedPieces.GrabResize_S_E;
            if (se.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.SE;
                _client.Control.Cursor = Cursors.SizeNWSE;
                return;
            }

            Rectangle n = _client.LastCalculatedPieces.GrabResize_N;
            if (n.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.N;
                _client.Control.Cursor = Cursors.SizeNS;
                return;
            }

            Rectangle s = _client.LastCalculatedPieces.GrabResize_S;
            if (s.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.S;
                _client.Control.Cursor = Cursors.SizeNS;
                return;
            }
            Rectangle w = _client.LastCalculatedPieces.GrabResize_W;
            if (w.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.W;
                _client.Control.Cursor = Cursors.SizeWE;
                return;
            }
            Rectangle e = _client.LastCalculatedPieces.GrabResize_E;
            if (e.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.E;
                _client.Control.Cursor = Cursors.SizeWE;
                return;
            }
            Rectangle ne = _client.LastCalculatedPieces.GrabResize_N_E;
            if (ne.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.NE;
                _client.Control.Cursor = Cursors.SizeNESW;
                return;
            }

            Rectangle sw = _client.LastCalculatedPieces.GrabResize_S_W;
            if (sw.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.SW;
                _client.Control.Cursor = Cursors.SizeNESW;
                return;
            }

            // The dotted border is tested after every grab rectangle, so a handle lying inside it
            // still resizes rather than moves.
            if (_client.LastCalculatedPieces.DottedBorder.Contains(cursorLocation))
            {
                _direction = EAlterationDirection.Move;
                _client.Control.Cursor = Cursors.SizeAll;
                return;
            }


            // With no hit, the direction is None, so a drag started here changes nothing except
            // the cursor clip set on mouse-down.
            _direction = EAlterationDirection.None;
            _client.Control.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Control-client coordinates, the space the hover hit-test compares against the pieces.
        /// </summary>
        protected Point GetPointToClient()
        {
            return _client.Control.PointToClient(_client.GetMousePosition());
        }

        /// <summary>
        /// Parent-client coordinates, the same space as Control.Location, used wherever a new
        /// location is derived.
        /// </summary>
        protected Point GetParentPointToClient()
        {
            return _client.Control.Parent.PointToClient(_client.GetMousePosition());
        }

        /// <summary>
        /// Handlers use only differences between two of these values as their size deltas.
        /// </summary>
        protected Point GetPointToScreen()
        {
            return _client.Control.PointToScreen(_client.GetMousePosition());

        }


        #endregion

        /// <summary>
        /// Grows or shrinks both dimensions by the cursor travel since the last step, clamped so
        /// neither falls below the zoomed minimum: height 50, min 20, deltaY −40 gives 10 &lt; 20,
        /// so deltaY becomes −30 and the height ends at 20.
        /// </summary>
        protected void UserResizesSE()
        {
            int deltaX, deltaY;
            deltaX = 0;
            deltaY = 0;

            Point mouseXY = this.GetPointToScreen();


            deltaX = mouseXY.X - _cursorOnScreenIni.X;
            deltaY = mouseXY.Y - _cursorOnScreenIni.Y;
            Size minSize = _client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);
            if (_client.Control.Size.Height + deltaY < minSize.Height)
            {
                deltaY = minSize.Height - _client.Control.Size.Height;
            }
            if (_client.Control.Size.Width + deltaX < minSize.Width)
            {
                deltaX = minSize.Width - _client.Control.Size.Width;
            }
            _client.Control.Size = new Size(_client.Control.Size.Width + deltaX, _client.Control.Size.Height + deltaY);
            // Advancing the reference makes the next step measure only new travel instead of
            // adding the old travel again.
            this._cursorOnScreenIni = mouseXY;

            // Pushes the new size into the client's Value and pieces before the client is told to
            // refresh.
            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, _client.Control.Size);

            _client.OnPiecesUpdated();
        }


        /// <summary>
        /// Changes only the height, keeping the width.
        /// </summary>
        protected void UserResizesS()
        {
            int deltaX = 0, deltaY = 0;
            Point mouseXY = this.GetPointToScreen();

            deltaX = mouseXY.X - _cursorOnScreenIni.X;
            deltaY = mouseXY.Y - _cursorOnScreenIni.Y;
            Size size = new Size(_client.Control.Size.Width, _client.Control.Size.Height + deltaY);
            // The reference moves before the minimum check, so a rejected step is dropped rather
            // than saved up: height 30, min 20, deltaY −15 returns early, and the next step
            // measures from the new position.
            this._cursorOnScreenIni = mouseXY;

            Size minSize = _client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);
            // Below the minimum the step is rejected, not clamped, so the height stays where it
            // was.
            if (_client.Control.Size.Height + deltaY < minSize.Height)
                return;

            // The updater receives the new size before the control is resized, the reverse of SE.
            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, size);

            _client.Control.Size = size;

            _client.OnPiecesUpdated();
        }
        /// <summary>
        /// The top edge follows the cursor minus the grab offset while the bottom stays fixed:
        /// location Y 100, height 80, parent cursor Y 95 and grab offset 5 give p.Y 90 and deltaY
        /// −10, so the height becomes 90.
        /// </summary>
        protected void UserResizesN()
        {
            Point p = new Point();
            p = this.GetParentPointToClient();
            Point MouseXY = this.GetPointToScreen();
            p.Offset(0, -_mouseDownXY.Y);
            int deltaY = p.Y - _client.Control.Location.Y;

            Size minSize = _client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);
            // A step that would leave the height under the zoomed minimum is skipped whole, not
            // clamped.
            if (_client.Control.Size.Height - deltaY < minSize.Height)
                return;

            _client.Control.Location = new Point(_client.Control.Location.X, p.Y);
            // The Value location is kept equal to the control location and remembered after each
            // top-edge change.
            _client.Value.Location = _client.Control.Location;
            _client.Value.RememberThisLocation(_client.Value.Location);

            _client.Control.Size = new Size(_client.Control.Size.Width, _client.Control.Size.Height - deltaY);


            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, _client.Control.Size);
            _cursorOnScreenIni = MouseXY;

            _client.OnPiecesUpdated();
        }
        /// <summary>
        /// Horizontal counterpart of N: the left edge follows the cursor minus the grab offset, and
        /// the width shrinks by the same amount so the right edge stays put.
        /// </summary>
        protected void UserResizesW()
        {
            Point p = new Point();
            p = this.GetParentPointToClient();
            Point MouseXY = this.GetPointToScreen();
            p.Offset(-_mouseDownXY.X, 0);
            int desiredY = p.Y;
            int  desiredX = p.X;
            int deltaX = desiredX - _client.Control.Location.X;
            int deltaY = desiredY - _client.Control.Location.Y;

            Size minSize = _client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);
            // A step that would leave the width under the zoomed minimum is skipped whole.
            if (_client.Control.Size.Width - deltaX < minSize.Width)
                return;

            _client.Control.Location = new Point(desiredX, _client.Control.Location.Y);
            _client.Value.Location = _client.Control.Location;
            _client.Value.RememberThisLocation(_client.Value.Location);

            _client.Control.Size = new Size(_client.Control.Size.Width - deltaX, _client.Control.Size.Height);

            _cursorOnScreenIni = MouseXY;

            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, _client.Control.Size);

            _client.OnPiecesUpdated();
        }




        #region IZoomStretchMoveHelper Members

        /// <summary>
        /// Restores the default cursor once the pointer leaves the control.
        /// </summary>
        public void OnMouseLeave(EventArgs e)
        {
            _client.Control.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Left button only. The grab offset, reference point and starting bounds must be captured
        /// before any drag step reads them, and _rectIni must be set before SetClip, which builds
        /// several clip rectangles from it.
        /// </summary>
        public void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _client.Control.Invalidate();
                _mouseDownXY = new Point(e.X, e.Y);
                _mouseDownPointToClient = this.GetParentPointToClient();
                _mousePreviousPointToClient = this.GetParentPointToClient();
                //Screen Location before going any farther.
                _cursorOnScreenIni = this.GetPointToScreen();
              
                _rectIni = new Rectangle(_client.Control.Location, _client.Control.Size);
                // Reports the direction chosen by the last hover; no new hit-test happens here.
                _client.SetAlterationMode(this._direction);
                this.SetClip();
            }
        }

        /// <summary>
        /// Runs for any button: clears the moving flag, releases the cursor confinement through an
        /// empty clip rectangle, and returns the client to mode None.
        /// </summary>
        public virtual void OnMouseUp(MouseEventArgs e)
        {  
            
            _userMovingControl = false;
            Cursor.Clip = new Rectangle();
            _client.SetAlterationMode( EAlterationDirection.None );

            _client.Control.Invalidate();
        }

        /// <summary>
        /// Makes this control the selected control on every click.
        /// </summary>
        public void OnMouseClick(MouseEventArgs e)
        {
            _client.Control.Select();
        }



        /// <summary>
        /// Lets callers tell whether the current drag has moved the control.
        /// </summary>
        public bool UserMovingControl
        {
            get { return _userMovingControl; }
            set { _userMovingControl = value ; }
        }
        #endregion

        #region "Rst"
        /// <summary>
        /// Moves the top-left corner to the cursor minus the grab offset, keeping the bottom-right
        /// corner fixed. Near the minimum size the deltas are clamped, and the corner moves only by
        /// them.
        /// </summary>
        protected void UserResizesNW()
        {
            #region "Calculation"

            Point p = new Point();
            p = this.GetParentPointToClient();
            Point MouseXY = this.GetPointToScreen();
            p.Offset(-_mouseDownXY.X, -_mouseDownXY.Y); 
            int desiredY = p.Y;
            int desiredX = p.X;
            int deltaX = desiredX - _client.Control.Location.X ;  
            int deltaY = desiredY - _client.Control.Location.Y ;
            #endregion

            Size minSize = this._client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);
            // Clamps rather than rejects: height 60, min 20, deltaY 50 gives 10 < 20, so deltaY
            // becomes 40, the top moves down 40 and the height ends at 20.
            if (this._client.Control.Size.Height - deltaY < minSize.Height)
            {
                deltaY = this._client.Control.Size.Height - minSize.Height;
            }
            if (this._client.Control.Size.Width - deltaX < minSize.Width)
            {
                deltaX = this._client.Control.Size.Width - minSize.Width;
            }

            // The location shifts by the clamped deltas, which can differ from the desired point.
            _client.Control.Location = new Point(_client.Control.Location.X + deltaX, _client.Control.Location.Y + deltaY);
            _client.Value.Location = _client.Control.Location;
            _client.Value.RememberThisLocation(_client.Value.Location);

            _client.Control.Size = new Size(this._client.Control.Size.Width - deltaX, this._client.Control.Size.Height - deltaY);

            _cursorOnScreenIni = MouseXY;

            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, this._client.Control.Size);
            
            _client.OnPiecesUpdated();
        }

        /// <summary>
        /// Combines W and S: the left edge follows the cursor minus the grab offset, and the height
        /// follows the vertical screen-cursor travel since the last step.
        /// </summary>
        protected void UserResizesSW()
        {
            #region "Calculation"
            Point p = new Point();
            p = this.GetParentPointToClient();

            p.Offset(-_mouseDownXY.X, 0 );


            int desiredY = p.Y;
            int desiredX = p.X;
            int deltaX = desiredX - _client.Control.Location.X;
            int deltaY = desiredY - _client.Control.Location.Y;

            Point MouseXY = this.GetPointToScreen();


            deltaY = MouseXY.Y - _cursorOnScreenIni.Y;

            #endregion

            Size minSize = this._client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);




            // The width later shrinks by deltaX, the distance this left edge moved, so the right
            // edge stays fixed.
            _client.Control.Location = new Point(desiredX, _client.Control.Location.Y);
            _client.Value.Location = _client.Control.Location;
            _client.Value.RememberThisLocation(_client.Value.Location);

            MouseXY = this.GetPointToScreen();


            deltaY = MouseXY.Y - _cursorOnScreenIni.Y;

            // Width changes by the left-edge shift and height by the incremental vertical travel,
            // so the bottom edge follows the cursor.
            _client.Control.Size = new Size(this._client.Control.Size.Width - deltaX, this._client.Control.Size.Height + deltaY );

            _cursorOnScreenIni = MouseXY;

            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, this._client.Control.Size);
            
            _client.OnPiecesUpdated();
        }

        /// <summary>
        /// Combines N and E: the top edge follows the cursor minus the grab offset, and the width
        /// grows by the horizontal screen-cursor travel since the last step.
        /// </summary>
        protected void UserResizesNE()
        {
            Point p = new Point();
            p = this.GetParentPointToClient();
            p.Offset(0, -_mouseDownXY.Y);

            int desiredY = p.Y;
            int desiredX = p.X;
            // Measured against the location before it is updated, so the height change equals how
            // far the top edge moves.
            int deltaY = desiredY - _client.Control.Location.Y ;
            int deltaX = desiredX - _client.Control.Location.X;

            _client.Control.Location = new Point( _client.Control.Location.X, desiredY );
            _client.Value.Location = _client.Control.Location;
            _client.Value.RememberThisLocation(_client.Value.Location);


            Point MouseXY = this.GetPointToScreen();


            deltaX = MouseXY.X - _cursorOnScreenIni.X;

            // Shrinking the height by deltaY keeps the bottom edge fixed while the top moves.
            _client.Control.Size = new Size(this._client.Control.Size.Width + deltaX, this._client.Control.Size.Height - deltaY);

            _cursorOnScreenIni = MouseXY;

            _client.PiecesAndValueUpdater.ForForcedResize(_client.Value, this._client.Control.Size);

            _client.OnPiecesUpdated();
        }

        /// <summary>
        /// Width equals the mouse-down width plus the total horizontal travel since mouse-down, and
        /// the height is reset to the mouse-down height: start width 100 and 30 px right gives 130.
        /// </summary>
        protected void UserResizesE()
        {
            int deltaX = 0, deltaY = 0;
            Point mouseXY = this.GetPointToScreen();

            deltaX = mouseXY.X - _cursorOnScreenIni.X;
            deltaY = mouseXY.Y - _cursorOnScreenIni.Y;
            Size minSize = this._client.PiecesAndValueUpdater.GetMinimumSizeBox(_client.Value.ZoomLevel);

            // Travel that would go under the minimum skips the step, leaving the last accepted
            // width: start 100, min 20, 90 px left gives 10 < 20.
            if (_rectIni.Width + deltaX < minSize.Width)
                return;

        

            _client.Control.Size = new Size(_rectIni.Width + deltaX, _rectIni.Height);
            this._client.PiecesAndValueUpdater.ForForcedResize(_client.Value, this._client.Control.Size);

            _client.OnPiecesUpdated();
        }








        /// <summary>
        /// Places the control so the grabbed point stays under the cursor: parent cursor (150,80)
        /// with grab offset (10,5) gives location (140,75). No bounds are applied here; the Move
        /// clip set on mouse-down limits where the cursor can go.
        /// </summary>
        protected void UserMove()
        {
            _userMovingControl = true;
            Point p = new Point();
            p = this.GetParentPointToClient();



            p.Offset( -_mouseDownXY.X, -_mouseDownXY.Y);
            // The Value location is set and remembered before the control itself is moved.
            _client.Value.Location = p;
            _client.Value.RememberThisLocation(_client.Value.Location);

            _client.Control.Location = p;
        }


        /// <summary>
        /// Runs once per left mouse-down and confines the screen cursor for the whole drag
        /// according to the frozen direction.
        /// </summary>
        private void SetClip()
        {
            switch (_direction)
            {
                case EAlterationDirection.NW:
                    Cursor.Clip = GetRectangle_Resize_NW();
                    break;
                case EAlterationDirection.N:
                    Cursor.Clip = GetRectangle_Resize_N();
                    break;
                case EAlterationDirection.NE:
                    Cursor.Clip = GetRectangle_Resize_NE();
                    break;
                case EAlterationDirection.W:
                    Cursor.Clip = GetRectangle_Resize_W();
                    break;
                case EAlterationDirection.E:
                   Cursor.Clip = GetRectangle_Resize_E();
                    break;
                case EAlterationDirection.SW:
                    Cursor.Clip = GetRectangle_Resize_SW();
                    break;
                case EAlterationDirection.S:
                    Cursor.Clip = GetRectangle_Resize_S();
                    break;
                case EAlterationDirection.SE:
                    Cursor.Clip = GetRectangle_Resize_SE();
                    break;
                // None borrows the N rectangle; Rotate clears the confinement.
                case EAlterationDirection.None:
                    Cursor.Clip = this.GetRectangle_Resize_N();
                    break;
                case EAlterationDirection.Rotate:
                    Cursor.Clip = new Rectangle();
                    break;
                case EAlterationDirection.Move:
                    Cursor.Clip = this.GetRectangle_Move(); 
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts from MovingSlack converted from parent to screen coordinates, shifts it by the
        /// cursor's position inside the control, then back by the dotted-border indent times zoom
        /// on both axes. It then shrinks by the control size and widens by (indent + N grab width)
        /// × zoom: a slack of 500×400, cursor (10,5), indent 4, grab width 6, zoom 1 and control
        /// 100×50 give (6,1,410,360).
        /// </summary>
        private Rectangle GetRectangle_Move()
        {
            Point p = this.GetPointToClient();
            Rectangle maxZoomBox = this._client.Control.Parent.RectangleToScreen
                ( _client.Value.MovingSlack );
            maxZoomBox.Offset(p.X, p.Y);
       
            Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;
            int indentX = lastDottedBorder.Left;
            int mWidth = this._client.LastCalculatedPieces.GrabResize_N.Width;
            maxZoomBox.Offset((int)( - indentX* _client.Value.ZoomLevel), (int)(- indentX * _client.Value.ZoomLevel));

            return new Rectangle( maxZoomBox.Location.X, maxZoomBox.Location.Y,  
                maxZoomBox.Width - _client.Control.Width + (int)((indentX + mWidth) * _client.Value.ZoomLevel* 1), 
                (maxZoomBox.Height - _client.Control.Height + (int)((indentX + mWidth) * _client.Value.ZoomLevel* 1)));
        }

        private Rectangle GetRectangle_Resize_E()
        {
            //Get Boundaries
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen(_client.Value.MovingSlack);
            // Screen position of the control's own top-left corner, the base for the left limit.
            Point location = _client.Control.PointToScreen(new Point(0, 0) );
            
                //Calculation
                int mWidth =(int)( this._client.MinSize.Width * this._client.Value.ZoomLevel);
                int mheight = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
                Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;

                int indentX = lastDottedBorder.Left;
                int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
                // The cursor may not go left of the control's left edge plus the dotted-border
                // indent and the zoomed minimum width; MinSize 40 at zoom 1.5 adds 60, and
                // products are truncated by the int cast.
                return Rectangle.FromLTRB(location.X + indentX + mWidth,
                    maxZoomBox.Top,
                    maxZoomBox.Right,
                    maxZoomBox.Bottom);
        }



        private Rectangle GetRectangle_Resize_SE()
        {
            //Get Boundaries
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen( _client.Value.MovingSlack);
            Point location = _client.Control.PointToScreen(new Point(0, 0));


            //Calculation
            int mWidth = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheight = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;
            
            int indentX = lastDottedBorder.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            // Like E on the horizontal axis, with the same rule vertically: the top limit is the
            // control's screen top plus the dotted-border top indent and the zoomed minimum
            // height.
            return Rectangle.FromLTRB(location.X + indentX + mWidth,
                location.Y + indentY + mheight,
                maxZoomBox.Right,
                maxZoomBox.Bottom);
        }


        private Rectangle GetRectangle_Resize_S()
        {
            //Get Boundaries
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen(
                _client.Value.MovingSlack);
            Point location = 
                _client.Control.PointToScreen(new Point(0, 0));



            //Calculation
            int mWidth = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheight = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;
            int indentX = lastDottedBorder.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            // Only the top is limited, by the control's screen top plus the dotted-border top
            // indent and the zoomed minimum height.
            return Rectangle.FromLTRB(maxZoomBox.Left,
                location.Y + indentY + mheight,
                maxZoomBox.Right,
                maxZoomBox.Bottom);
        }

        private Rectangle GetRectangle_Resize_SW()
        {
            //Get Boundaries
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen( _client.Value.MovingSlack);
            // Uses the mouse-down bounds, so the limits stay fixed while the control moves during
            // the drag.
            Point location = _client.Control.Parent.PointToScreen(_rectIni.Location) ;
            Point endPointScreen = _client.Control.Parent.
                                            PointToScreen(new Point( _rectIni.Right, _rectIni.Bottom ) );
            

            //Calculation
            int mWidthF = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheightF = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;

            int indentX = lastDottedBorder.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            int mWidth = lastDottedBorder.Width;
            int mheight = lastDottedBorder.Height;
            // Top limit: starting top plus the N grab's bottom plus the zoomed minimum height.
            // Right limit: starting right edge minus the E grab width minus the zoomed minimum
            // width.
            return Rectangle.FromLTRB(maxZoomBox.Left 
                , location.Y + this._client.LastCalculatedPieces.GrabResize_N.Y + this._client.LastCalculatedPieces.GrabResize_N.Height + mheightF,
                        endPointScreen.X -  this._client.LastCalculatedPieces.GrabResize_E.Width - mWidthF,
                        maxZoomBox.Bottom);
        }
        private Rectangle GetRectangle_Resize_W()
        {
            //Get Boundaries
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen(_client.Value.MovingSlack);
            Point location = _client.Control.Parent.PointToScreen(_rectIni.Location);
            Point endPointScreen = _client.Control.Parent.PointToScreen(new Point(_rectIni.Right, _rectIni.Bottom));
            

            //Calculation
            int mWidthF = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheightF = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;
            int indentX = lastDottedBorder.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            int mWidth = lastDottedBorder.Width;
            int mheight = lastDottedBorder.Height ;
            // Only the right side is limited: starting right edge minus the E grab width minus the
            // zoomed minimum width.
            return Rectangle.FromLTRB(maxZoomBox.Left,
                        maxZoomBox.Top,
                        endPointScreen.X - this._client.LastCalculatedPieces.GrabResize_E.Width - mWidthF,
                        maxZoomBox.Bottom);
        }


        private Rectangle GetRectangle_Resize_N()
        {
            //Get Boundaries
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen(_client.Value.MovingSlack);
            Point location = _client.Control.PointToScreen(new Point(0, 0));
            Point endPointScreen = _client.Control.Parent.PointToScreen(new Point(_rectIni.Right, _rectIni.Bottom));


            //Calculation
            int mWidthF = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheightF = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle lastDottedBorder = this._client.LastCalculatedPieces.DottedBorder;
           
            int indentX = lastDottedBorder.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            int mWidth = lastDottedBorder.Width;
            int mheight = lastDottedBorder.Height;


            // Only the bottom is limited: starting bottom edge minus the N grab height minus the
            // zoomed minimum height.
            return Rectangle.FromLTRB(maxZoomBox.Left,
                        maxZoomBox.Top,
                        maxZoomBox.Right,
                        endPointScreen.Y - this._client.LastCalculatedPieces.GrabResize_N.Height - mheightF);
        }



        private Rectangle GetRectangle_Resize_NE()
        {
            //Static boundires
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen(
                _client.Value.MovingSlack);
            Point location = _client.Control.PointToScreen(new Point(0, 0) );
            Point endPointScreen = _client.Control.Parent.
                                            PointToScreen(new Point(_rectIni.Right, _rectIni.Bottom));


            //static calculation
            int mWidthF = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheightF = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle dottedBox = this._client.LastCalculatedPieces.DottedBorder;
            int indentX = dottedBox.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            int mWidth = dottedBox.Width;
            int mheight = dottedBox.Height;

      
                // Left limit as in E, from the control's current screen left; bottom limit as in
                // N, from the mouse-down bottom edge.
                return Rectangle.FromLTRB(location.X + indentX + mWidthF, maxZoomBox.Top,
                     maxZoomBox.Right,
                    endPointScreen.Y - this._client.LastCalculatedPieces.GrabResize_N.Height - mheightF  );
            
        }


        private Rectangle GetRectangle_Resize_NW()
        {

            //Static boundires
            Rectangle maxZoomBox = _client.Control.Parent.RectangleToScreen(_client.Value.MovingSlack);
            Point location = _client.Control.PointToScreen(new Point(0, 0));
            Point endPointScreen = _client.Control.Parent.
                                            PointToScreen(new Point(_rectIni.Right, _rectIni.Bottom));


            //static calculation
            int mWidthF = (int)(this._client.MinSize.Width * this._client.Value.ZoomLevel);
            int mheightF = (int)(this._client.MinSize.Height * this._client.Value.ZoomLevel);
            Rectangle dottedBox = this._client.LastCalculatedPieces.DottedBorder;
            int indentX = dottedBox.Left;
            int indentY = this._client.LastCalculatedPieces.DottedBorder.Top;
            int mWidth = dottedBox.Width;
            int mheight = dottedBox.Height;


            // Right limit as in W and bottom limit as in N, both taken from the mouse-down bounds,
            // so the fixed bottom-right corner cannot be passed.
            return Rectangle.FromLTRB(maxZoomBox.Left, maxZoomBox.Top, 
                endPointScreen.X -  this._client.LastCalculatedPieces.GrabResize_E.Width - mWidthF,
                endPointScreen.Y - this._client.LastCalculatedPieces.GrabResize_N.Height - mheightF);
           
        }

        #endregion

    }
}

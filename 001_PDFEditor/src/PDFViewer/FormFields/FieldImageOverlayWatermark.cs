/*
 * Places a watermark image on a page as a form field, built on two values. The ImageOverlayValue
 * passed to ReadFromPDFField is kept as _sharedValue and subscribed to, while the field draws,
 * snapshots and edits a clone held in _value. Edits made through the control are normalized back
 * to page coordinates, detached from the page and imported into _sharedValue; its ValueImported
 * event makes the field rebuild its clone, control and widget. Drawing, hit testing and the undo
 * state snapshots otherwise work on the clone, and ZIndex is read from the shared value and
 * written to both.
 */
using System;
using System.Collections.Generic;
using PDFEditor.PDFViewer.ImageOverlay;
using System.Drawing;
using PDFEditor.PDFViewer.MainView;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFieldExtra;
using PDFEditor.PDFViewer.UndoRedo;

namespace PDFEditor.PDFViewer.FormFields
{
    public class FieldImageOverlayWatermark : IField, IDisposable, IStateAware
	{
        #region IField members


        private ImageOverlay.ImageOverlay _uc;

        /// <summary>
        /// Working copy cloned from _sharedValue; drawing, state snapshots and the open control all
        /// use this one.
        /// </summary>
        private ImageOverlayValue _value;


        /// <summary>
        /// The value received in ReadFromPDFField; it is never drawn directly, only cloned from and
        /// written to through Import.
        /// </summary>
        private ImageOverlayValue _sharedValue;

        private List<Widget> _widgets;

        private string _name;



        #endregion IField members
        /// <summary>
        /// Location is stored relative to the page's OriginalLeft/OriginalTop when a page is known,
        /// e.g. (150, 230) with OriginalLeft 20 and OriginalTop 30 becomes (130, 200); otherwise
        /// UserSelectedLocation is kept as it is.
        /// </summary>
        public object GetCurrentState()
        {
            ExtraFieldState mystate = new ExtraFieldState();
            ImageOverlayValue overlay = this._value;
            
            mystate.HorizontalStretchFactor = overlay.ImageWidthStretchFactor;
            mystate.VerticalStretchFactor = overlay.ImageHeightStretchFactor;
            if (_value.ContainerPage != null)
            {
                double adjustedleft = overlay.UserSelectedLocation.X - _value.ContainerPage.OriginalLeft;
                double adjustedtop = overlay.UserSelectedLocation.Y - _value.ContainerPage.OriginalTop;

                mystate.LocationInUnZoomedPage = new Point((int)adjustedleft, (int)adjustedtop);
            }
            else
            {
                mystate.LocationInUnZoomedPage = overlay.UserSelectedLocation;
            }
            mystate.Angle = overlay.Angle;

            return mystate;
        }

        /// <summary>
        /// The saved point is turned into a view position as current zoom times the point plus page
        /// padding, e.g. (130, 200) at zoom 2 with padding (10, 12) gives (270, 412) after int
        /// truncation; RecalcLocation then applies that zoom.
        /// </summary>
        public void SetCurrentState(object state)
        {
            _value.Angle = ((ExtraFieldState)state).Angle;
            _value.ImageWidthStretchFactor = ((ExtraFieldState)state).HorizontalStretchFactor;
            _value.ImageHeightStretchFactor = ((ExtraFieldState)state).VerticalStretchFactor;
            _value.RememberThisLocation(((ExtraFieldState)state).LocationInUnZoomedPage);
            Point rememberMe = ((ExtraFieldState)state).LocationInUnZoomedPage;
            double absolutex = _value.ZoomLevel * rememberMe.X + _value.PaddingLeft;
            double absolutey = _value.ZoomLevel * rememberMe.Y + _value.PaddingTop;

            _value.RememberThisLocation(new Point((int)absolutex, (int)absolutey));
            _value.RecalcLocation(_value.ZoomLevel);


        }

        /// <summary>
        /// Compares the snapshot with the current stretch, angle and page-relative position,
        /// rebuilding the position with the same subtraction and truncation as GetCurrentState.
        /// </summary>
        public bool IsChanged(object oldState)
        {
            ExtraFieldState myoldstate = (ExtraFieldState)oldState;
            ImageOverlayValue overlay = this._value;

            if (myoldstate.HorizontalStretchFactor != overlay.ImageWidthStretchFactor)
                return true;
            if (myoldstate.VerticalStretchFactor != overlay.ImageHeightStretchFactor)
                return true;
            if (myoldstate.Angle != overlay.Angle)
                return true;

            if (_value.ContainerPage != null)
            {
                double adjustedleft = overlay.UserSelectedLocation.X - _value.ContainerPage.OriginalLeft;
                double adjustedtop = overlay.UserSelectedLocation.Y - _value.ContainerPage.OriginalTop;

                Point comparewith = new Point((int)adjustedleft, (int)adjustedtop);
                if (myoldstate.LocationInUnZoomedPage != comparewith)
                    return true;
            }
            else
            {
                if (myoldstate.LocationInUnZoomedPage != overlay.UserSelectedLocation)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// _uc exists from construction, so ReadValueFromField can check its Parent before
        /// replacing it.
        /// </summary>
        public FieldImageOverlayWatermark()
        {
            this._uc = new ImageOverlay.ImageOverlay();
            
        }
        
        public EFieldType FieldType
        {
            get { return EFieldType.Watermark; }
        }

        public List<Widget> Widgets
        {
            get
            {
                return this._widgets;
            }
            set
            {
                this._widgets = value;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public object Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = (ImageOverlayValue)value;
            }
        }

        public int MaxLength
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool Multiline
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string MappingName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool IsPassword
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void ReadFromPDFField(object field, int pageNumber)
        {
            // Each call subscribes once more, so two calls on the same value make every import
            // rebuild the field twice.
            _sharedValue = (ImageOverlayValue)field;
            _sharedValue.ValueImported += new EventHandler(_sharedValue_ValueImported);
            ReadValueFromField(pageNumber);
            
        }

        /// <summary>
        /// Rebuilds everything from _sharedValue: a fresh clone, a new control and a single widget
        /// on pageNumber; earlier widgets are dropped from the list.
        /// </summary>
        private void ReadValueFromField(int pageNumber)
        {
            this._widgets = new List<Widget>();
            _value = (ImageOverlayValue) _sharedValue.Clone();
            
            // A clone still tied to a page has its location moved from the page's
            // OriginalLeft/OriginalTop basis to its OriginalX/OriginalY origin, computed at zoom
            // 1.0 with the clone's zoom restored afterwards.
            if (_value.ContainerPage != null)
            {
                double oldzoom = _value.ZoomLevel;
                _value.ZoomLevel = 1.0;
                _value.RememberThisLocation(new Point((int)(_value.UserSelectedLocation.X + _value.ContainerPage.OriginalX - _value.ContainerPage.OriginalLeft),
                    (int)(_value.UserSelectedLocation.Y + _value.ContainerPage.OriginalY - _value.ContainerPage.OriginalTop)));
                _value.ZoomLevel = oldzoom;
            }

            // With no page set, the next DrawOnForm anchors the clone to the page it paints.
            _value.ContainerPage = null;

            // The replaced control is released unless it is the one still open on the page, which
            // the view removes when it closes it.
            if (_uc.Parent == null)
            {
                _uc.Dispose();
            }
            _uc = new ImageOverlay.ImageOverlay();
            _uc.Value = _value;
            ExtraFieldWidget widget = new ExtraFieldWidget();
            widget.RootField = this;
            widget.PageNumber = pageNumber;
            // OriginalRectangle is placed at the clone's Location while the in-page rectangle uses
            // UserSelectedLocation; both take the clone's Rectangle size.
            widget.OriginalRectangle = new Rectangle(_value.Location.X, _value.Location.Y, _value.Rectangle.Width, _value.Rectangle.Height);
            widget.OriginalInPageRectangle = new Rectangle(_value.UserSelectedLocation.X, _value.UserSelectedLocation.Y, _value.Rectangle.Width, _value.Rectangle.Height);
            // The widget is stored on the value because the ValueImported handler reads its
            // PageNumber to rebuild on the same page.
            _value.Widget = widget;
            this._widgets.Add(widget);
        }

        /// <summary>
        /// Runs when _sharedValue raises ValueImported and reloads on the page of the current
        /// widget; it relies on _value.Widget, which ReadValueFromField always sets.
        /// </summary>
        void _sharedValue_ValueImported(object sender, EventArgs e)
        {

            
            ReadValueFromField(_value.Widget.PageNumber);
            
        }

        /// <summary>
        /// Called on each paint; each widget's zoomed rectangle and the clone's padding, zoom,
        /// widget and page are refreshed before drawing.
        /// </summary>
        public void DrawOnForm(Graphics g, double zoomLevel, Rectangle movingSlack, Zoomable containerPage, bool fillMode)
        {
            if (this._widgets == null)
                return;
            for (int i = 0; i < this._widgets.Count; i++)
            {
                Widget widget = this._widgets[i];
                Rectangle originalwidget = widget.OriginalRectangle;
                Zoomable zoomabletemp = new Zoomable(containerPage.OriginalX, containerPage.OriginalY, originalwidget.Width, originalwidget.Height, originalwidget.Left - containerPage.OriginalX, originalwidget.Top - containerPage.OriginalY);
                _value.PaddingLeft = containerPage.OriginalX;
                _value.PaddingTop = containerPage.OriginalY;
                widget.CurrentRectangle = zoomabletemp.GetDrawingRectangle(zoomLevel);
                _value.ZoomLevel = zoomLevel;
                widget.ContainerPage = containerPage;
                _value.Widget = widget;
                // First paint after a load or import: the in-page offset is anchored to this
                // page's OriginalX plus OriginalLeft at zoom 1.0, e.g. 5 + 20 + 100 = 125 for X,
                // and the paint zoom is then restored.
                if (_value.ContainerPage == null)
                {
                    _value.ZoomLevel = 1.0;
                    _value.RememberThisLocation(new Point(
                        (int)(containerPage.OriginalX + containerPage.OriginalLeft + widget.OriginalInPageRectangle.X),
                        (int)(containerPage.OriginalY + containerPage.OriginalTop + widget.OriginalInPageRectangle.Y)));
                    _value.ZoomLevel = zoomLevel;
                }
                // The page is set before RecalcLocation, so the recalculation already sees the
                // page being painted.
                _value.ContainerPage = containerPage;
                _value.RecalcLocation(zoomLevel);
                _value.MovingSlack = movingSlack;
                // No painting while the control is being moved or is open on the page as a live
                // control.
                if (!_uc.UserMovingControl && !_value.RealUserControl)
                {
                    _uc.DrawOnPage(g, _value, movingSlack, containerPage);
                }
            }
        }

        private void DrawWidget(Widget widget, Graphics g, double zoomLevel)
        {

        }






        /// <summary>
        /// Tests the click against the clone's current Location and the full zoomed control size
        /// from ImageOverlayPieces; the box does not depend on the widget, and a hit stores the
        /// page on the widget and returns it.
        /// </summary>
        public bool IsAnyWidgetImageClicked(Point point, double zoomLevel, Zoomable containerPage, out Widget widget)
        {
            widget = null;
            if (this._widgets == null)
                return false;
            for (int i = 0; i < this._widgets.Count; i++)
            {
                widget = this._widgets[i];
                ImageOverlayPieces pieces = ImageOverlayPieces.ForControlInitialization(this._value);

                Rectangle rect = new Rectangle(new Point(_value.Location.X, _value.Location.Y), pieces.FullControlZoomedSize);
                if (rect.Contains(point))
                {
                    widget.ContainerPage = containerPage;


                    return true;
                }
            }
            widget = null;
            return false;
        }

        /// <summary>
        /// Only this field's own widgets are accepted. RealUserControl stops DrawOnForm painting
        /// the image while the control is open, and the Modified handler pushes each edit to
        /// _sharedValue as it happens.
        /// </summary>
        public Control GetWinFormsControl(Widget widget)
        {
            if (widget.RootField != this)
                throw new InvalidOperationException("Wrong widget/field match");
            ImageOverlay.ImageOverlay uc = this._uc;

            uc.Visible = true;
            uc.Value = this._value;
            uc.Location = _value.Location;
            _value.RealUserControl = true;
            _value.Widget = widget;
            uc.Modified += new EventHandler(imageOverlay_Modified);
            return uc;
        }

        /// <summary>
        /// Each change in the open control is copied into _value, then a clone is normalized to
        /// page coordinates at zoom 1.0 with its page cleared and imported into _sharedValue;
        /// _value itself keeps its page for further drawing.
        /// </summary>
        void imageOverlay_Modified(object sender, EventArgs e)
        {
            ImageOverlay.ImageOverlay mycontrol = (ImageOverlay.ImageOverlay)sender;
            _value.RealUserControl = false;
            _value = (ImageOverlayValue)mycontrol.Value;
            ImageOverlayValue temp = (ImageOverlayValue)_value.Clone();
            if (temp.ContainerPage != null)
            {
                double oldzoom = temp.ZoomLevel;
                temp.ZoomLevel = 1.0;
                temp.RememberThisLocation(new Point((int)(temp.UserSelectedLocation.X + temp.ContainerPage.OriginalX - temp.ContainerPage.OriginalLeft),
                (int)(temp.UserSelectedLocation.Y + temp.ContainerPage.OriginalY - temp.ContainerPage.OriginalTop)));
                temp.ZoomLevel = oldzoom;
            }
            temp.ContainerPage = null;
            _sharedValue.Import(temp);
            // The control is still open, so RealUserControl is set back to true after the import
            // and painting stays off; the parent is repainted to show the change.
            _value.RealUserControl = true;
            mycontrol.Parent.Invalidate();
        }

        /// <summary>
        /// Ends editing; control must be an ImageOverlay with a parent. The same
        /// clone-and-normalize steps as imageOverlay_Modified run before the final import, and the
        /// parent is repainted.
        /// </summary>
        public object GetWinFormsControlValue(Control control)
        {
            ImageOverlay.ImageOverlay mycontrol = control as ImageOverlay.ImageOverlay;
            _value.RealUserControl = false;
            _value = (ImageOverlayValue)mycontrol.Value;
            ImageOverlayValue temp = (ImageOverlayValue)_value.Clone();
            if (temp.ContainerPage != null)
            {
                double oldzoom = temp.ZoomLevel;
                temp.ZoomLevel = 1.0;
                temp.RememberThisLocation(new Point((int)(temp.UserSelectedLocation.X + temp.ContainerPage.OriginalX - temp.ContainerPage.OriginalLeft),
                (int)(temp.UserSelectedLocation.Y + temp.ContainerPage.OriginalY - temp.ContainerPage.OriginalTop)));
                temp.ZoomLevel = oldzoom;
            }
            temp.ContainerPage = null;
            // Live editing ends here, so the next GetWinFormsControl adds the handler only once.
            mycontrol.Modified -= new EventHandler(imageOverlay_Modified);
            _sharedValue.Import(temp);
            control.Parent.Invalidate();
            return _value;
        }
        #region IDisposable Members

        /// <summary>
        /// The getter reads _sharedValue while the setter writes both, so the clone and the shared
        /// value keep the same ZIndex.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return _sharedValue.ZIndex;
            }
            set
            {
                _value.ZIndex = value;
                _sharedValue.ZIndex = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }



        ~FieldImageOverlayWatermark()
        {
            Dispose(false);
        }


        protected virtual void Dispose(bool disposing)
        {

        }
        #endregion



        /// <summary>
        /// Disposes the widget attached to the clone and clears the reference, so a second call
        /// finds it null.
        /// </summary>
        protected void DisposeValue()
        {
            if (_value.Widget != null)
            {
                _value.Widget.Dispose();
                _value.Widget = null;
            }
        }

        /// <summary>
        /// Releases the current control and sets _uc to null; a second call does nothing.
        /// </summary>
        protected void DisposeRealControl()
        {
            if (this._uc != null)
            {
                this._uc.Dispose();
                this._uc = null;
            }
        }

        /// <summary>
        /// Disposes each non-null widget and nulls its slot without shrinking the list.
        /// </summary>
        protected void DisposeWidgets()
        {
            if (this._widgets != null)
            {
                for (int i = 0; i < this._widgets.Count; i++)
                {
                    if (this._widgets[i] != null)
                    {
                        this._widgets[i].Dispose();
                        this._widgets[i] = null;
                    }
                }
            }
        }
    }
}

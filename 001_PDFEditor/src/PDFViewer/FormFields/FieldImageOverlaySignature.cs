/*
 * Places a signature image on a page as a form field, backed by one ImageOverlayValue and one
 * ImageOverlay control. ReadFromPDFField takes the value, detaches it from any page and builds a
 * single widget at the chosen spot. DrawOnForm then binds the value to the page being painted,
 * fixes its location at the current zoom and paints it through the control, unless the control is
 * open for editing. GetWinFormsControl and GetWinFormsControlValue switch between painting and the
 * live control through the value's RealUserControl flag. GetCurrentState, SetCurrentState and
 * IsChanged capture, restore and compare stretch, angle and page-relative position as
 * ExtraFieldState snapshots.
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
    public class FieldImageOverlaySignature : IField, IDisposable, IStateAware
	{
        #region IField members


        /// <summary>
        /// The one control this field paints with and hands out for editing; it is created in the
        /// constructor and set to null by DisposeRealControl.
        /// </summary>
        private ImageOverlay.ImageOverlay _uc;

        /// <summary>
        /// Holds position, zoom, stretch, angle and the page the overlay was last drawn on; every
        /// state, drawing and hit-test method reads this one instance.
        /// </summary>
        private ImageOverlayValue _value;

        /// <summary>
        /// Stays null until ReadFromPDFField or the Widgets setter fills it; drawing and hit tests
        /// return early while it is null.
        /// </summary>
        private List<Widget> _widgets;

        private string _name;

        #endregion IField members
        

        /// <summary>
        /// Position is stored relative to the page's OriginalLeft/OriginalTop once a page is known,
        /// e.g. UserSelectedLocation (150, 230) on a page with OriginalLeft 20 and OriginalTop 30
        /// gives (130, 200); before the first draw the raw location is kept.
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
        /// Turns the saved page-relative point back into a view position at the current zoom plus
        /// page padding: with ZoomLevel 1.5 and padding (10, 12), (130, 200) becomes (205, 312).
        /// The int casts truncate, so 1.5 × 131 + 10 = 206.5 is cut to 206. RecalcLocation then
        /// applies the point at that zoom.
        /// </summary>
        public void SetCurrentState(object state)
        {
            _value.Angle = ((ExtraFieldState)state).Angle;
            _value.ImageWidthStretchFactor = ((ExtraFieldState)state).HorizontalStretchFactor;
            _value.ImageHeightStretchFactor = ((ExtraFieldState)state).VerticalStretchFactor;
            Point rememberMe = ((ExtraFieldState)state).LocationInUnZoomedPage;
            double absolutex = _value.ZoomLevel * rememberMe.X + _value.PaddingLeft;
            double absolutey = _value.ZoomLevel * rememberMe.Y + _value.PaddingTop;

            _value.RememberThisLocation(new Point((int)absolutex, (int)absolutey));
            _value.RecalcLocation(_value.ZoomLevel);


        }

        /// <summary>
        /// Reports a change if stretch, angle or position differ from the snapshot; the position is
        /// rebuilt with the same page-relative subtraction and truncation as GetCurrentState, so an
        /// unmoved overlay compares equal.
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
        /// Creating the control here means _uc exists before ReadFromPDFField assigns it a value.
        /// </summary>
        public FieldImageOverlaySignature()
        {
            this._uc = new ImageOverlay.ImageOverlay();
            
        }
        public EFieldType FieldType
        {
            get { return EFieldType.Signature; }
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

        /// <summary>
        /// The setter requires an ImageOverlayValue; any other object fails the cast with
        /// InvalidCastException.
        /// </summary>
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

        /// <summary>
        /// These text-field settings are not supported by this field: get and set both throw
        /// NotImplementedException.
        /// </summary>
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

        /// <summary>
        /// Replaces any earlier widgets with one new widget on pageNumber, sized from the value's
        /// Rectangle and placed at UserSelectedLocation.
        /// </summary>
        public void ReadFromPDFField(object field, int pageNumber)
        {
            this._widgets = new List<Widget>();
            _value = (ImageOverlayValue)field;
            // A value already tied to a page has its location shifted from that page's
            // OriginalLeft/OriginalTop basis to its OriginalX/OriginalY origin. The point is
            // computed in unzoomed terms, so ZoomLevel is 1.0 for the call and the old zoom is put
            // back afterwards.
            if (_value.ContainerPage != null)
            {
                double oldzoom = _value.ZoomLevel;
                _value.ZoomLevel = 1.0;
                _value.RememberThisLocation(new Point((int)(_value.UserSelectedLocation.X + _value.ContainerPage.OriginalX - _value.ContainerPage.OriginalLeft),
                (int)(_value.UserSelectedLocation.Y + _value.ContainerPage.OriginalY - _value.ContainerPage.OriginalTop)));
                _value.ZoomLevel = oldzoom;
            }
            // Clearing ContainerPage marks the value as not yet placed, which makes the next
            // DrawOnForm anchor it to the page it is painted on.
            _value.ContainerPage = null;
            _uc.Value = _value;
            ExtraFieldWidget widget = new ExtraFieldWidget();
            widget.RootField = this;
            widget.PageNumber = pageNumber;
            widget.OriginalRectangle = new Rectangle(_value.UserSelectedLocation.X, _value.UserSelectedLocation.Y, _value.Rectangle.Width, _value.Rectangle.Height);
            widget.OriginalInPageRectangle = new Rectangle(_value.UserSelectedLocation.X, _value.UserSelectedLocation.Y, _value.Rectangle.Width, _value.Rectangle.Height);
            this._widgets.Add(widget);
        }

        /// <summary>
        /// Runs on every paint: each widget's zoomed rectangle is recomputed from the page origin,
        /// and the value's padding, zoom, widget and page are updated before the image is drawn.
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
                // First draw after loading: the in-page offset is anchored to this page's origin
                // and margins at zoom 1.0, e.g. page OriginalX 5, OriginalLeft 20 and offset X 100
                // give X 125; the paint zoom is restored after.
                if (_value.ContainerPage == null)
                {
                    _value.ZoomLevel = 1.0;
                    _value.RememberThisLocation(new Point(
                        (int)(containerPage.OriginalX + containerPage.OriginalLeft + widget.OriginalInPageRectangle.X),
                        (int)(containerPage.OriginalY + containerPage.OriginalTop + widget.OriginalInPageRectangle.Y)));
                    _value.ZoomLevel = zoomLevel;
                }
                // RecalcLocation runs before ContainerPage is assigned, so on the first draw the
                // value still has no page during the recalculation.
                _value.RecalcLocation(zoomLevel);
                _value.ContainerPage = containerPage;
                _value.MovingSlack = movingSlack;
                // Painting is left out while the control is being moved or is open on the page
                // (RealUserControl).
                if (!_uc.UserMovingControl && ! _value.RealUserControl)
                {
                    _uc.DrawOnPage(g, _value, movingSlack, containerPage);
                }
            }
        }

        private void DrawWidget(Widget widget, Graphics g, double zoomLevel)
        {
            
        }
        




        /// <summary>
        /// The hit box is the overlay's current Location with the full zoomed control size from
        /// ImageOverlayPieces; it comes from _value, not from the widget, so every widget is tested
        /// against the same box. On a hit the widget gets the page and is returned through widget.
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
        /// Only a widget made by this field is accepted. Setting RealUserControl makes DrawOnForm
        /// stop painting the image while the control is shown.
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
            return uc;
        }

        /// <summary>
        /// control must be an ImageOverlay; the edited value replaces _value and RealUserControl is
        /// cleared so DrawOnForm paints the overlay again.
        /// </summary>
        public object GetWinFormsControlValue(Control control)
        {
            ImageOverlay.ImageOverlay mycontrol = control as ImageOverlay.ImageOverlay;
            _value = (ImageOverlayValue)mycontrol.Value;

            _value.RealUserControl = false;

            return _value;
        }
        #region IDisposable Members

        /// <summary>
        /// Forwards to _value, so a value must be loaded first.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return _value.ZIndex;
            }
            set
            {
                _value.ZIndex = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }



        /// <summary>
        /// The finalizer passes false, which releases nothing.
        /// </summary>
        ~FieldImageOverlaySignature()
        {
            Dispose(false);
        }


        protected virtual void Dispose(bool disposing)
        {
            // As in FieldTextOverlay: only an explicit Dispose releases the control; a second one
            // finds _uc null.
            if (disposing)
            {
                DisposeRealControl();
            }
        }
        #endregion



        /// <summary>
        /// Disposes the widget the value refers to and clears the reference, so a second call finds
        /// it null.
        /// </summary>
        protected void DisposeValue()
        {
            if (_value.Widget != null)
            {
                _value.Widget.Dispose();
                _value.Widget = null;
            }
        }

        protected void DisposeRealControl()
        {
            if (this._uc != null)
            {
                this._uc.Dispose();
                this._uc = null;
            }
        }

        /// <summary>
        /// Each widget is disposed and its slot set to null; the list keeps its length, so later
        /// loops over Widgets meet null entries.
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

using System.Linq;
using PDFEditor.PDFViewer.FormFields;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.PDFViewer.FormFieldExtra
{
    /// <summary>
    /// Main value transporter, each tool will change this, taking part in evetns.
    /// </summary>
    public class FormFieldExtraValue : IZIndexable
    {

        protected ExtraFieldCreationParameters _creationParameters;
        protected int _zIndex;

        public ExtraFieldCreationParameters CreationParameters
        {
            get { return _creationParameters; }
            set { _creationParameters = value; }
        }
        public int ZIndex
        {
            get { return _zIndex; }
            set { _zIndex = value; }
        }

        protected Widget _widget;
        protected Zoomable _containerPage;
        protected string _id;
        protected bool _realUserControl;
        protected Rectangle _rectangle;
        protected int _paddingLeft;
        protected int _paddingTop;
        protected double _zoomLevel;
        protected Point _location;//location to display this pic on the given container
        protected Rectangle _movingSlack;
        protected Size _fullControlOriginalSize;

        /// <summary>
        /// Assists in remembering user location.
        /// It has to be in unzoomed format, so when the user zooms back, return wher eit was.
        /// </summary>
        protected Point _userSelectedLocation;
        /// <summary>
        /// The offset that lets the field follow the page instead of the view centre when zooming.
        /// </summary>
        protected PointF _inContainerPadding;

        #region properties
        public Widget Widget
        {
            get { return _widget; }
            set { _widget = value; }
        }
        public Zoomable ContainerPage
        {
            get { return _containerPage; }
            set { _containerPage = value; }
        }
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// This is true is this value is added by
        /// user via a toolbar.
        ///
        /// When painting (if this is true) the:
        /// - controls grab handles
        /// - controls dotted border
        /// - controls std resize borders
        /// are also painted AFTER drawing the given xtra field value
        /// </summary>
        public bool RealUserControl
        {
            get { return _realUserControl; }
            set { _realUserControl = value; }
        }
        public int PaddingLeft
        {
            get { return _paddingLeft; }
            set { _paddingLeft = value; }
        }
        public int PaddingTop
        {
            get { return _paddingTop; }
            set { _paddingTop = value; }
        }
        public Point Location
        {
            get { return _location; }
            set { _location = value; }
        }
        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set { _zoomLevel = value; }
        }
        public Rectangle MovingSlack
        {
            get { return _movingSlack; }
            set { _movingSlack = value; }
        }
        public Rectangle Rectangle
        {
            get { return _rectangle; }
            set { _rectangle = value; }
        }
        /// <summary>
        /// When zooming back from max zoom to:
        /// 100% 75% 50% 20%,
        /// it doesnt look like it is on the page,
        /// because it is all centered on high zoom.
        /// Now we introduce this 'border' so it can
        /// be loclaized and always follow the page,
        /// no metter where the user classed the mouse to zoom.
        /// </summary>
        public PointF InContainerPadding
        {
            get { return _inContainerPadding; }
            set { _inContainerPadding = value; }
        }
        public Size FullControlOriginalSize
        {
            get { return _fullControlOriginalSize; }
            set { _fullControlOriginalSize = value; }
        }
        public Point UserSelectedLocation { get { return _userSelectedLocation; } }
        /// <summary>
        /// The remembered location is already stored without padding, so it is given as it is.
        /// </summary>
        public Point UnpaddedUserSelectedLocation { get { return _userSelectedLocation; } }

        #endregion
        /// <summary>
        /// Stores the location unpadded and divided by the current zoom, so it can be scaled to any
        /// later zoom. Example: X=250, padding 50, zoom 2.0 gives 100. A zoom of 0 divides by zero.
        /// </summary>
        public void RememberThisLocation(Point location)
        {

            //this is the current zoomlevel.
            //we have to calculate the location in non-zoomed world.
            double unzoomedLocationX = ((location.X - _paddingLeft) / _zoomLevel);
            double unzoomedLocationY = ((location.Y - _paddingTop) / _zoomLevel);
            _userSelectedLocation = new Point((int)unzoomedLocationX, (int)unzoomedLocationY);
        }

        /// <summary>
        /// Changes the downright location.
        /// Used for zoom in/out
        /// </summary>
        /// <param name="newZoomLevel"></param>
        public void RecalcLocation(double newZoomLevel)
        {
            // With no zoom known yet there is no scale to convert from, so the location is left
            // unchanged.
            if (_zoomLevel == 0)
            {
                return;
            }

            double remeberLocX, remeberLocY, remeberZoomedLocX, remeberZoomedLocY;

            // Padding is added here and taken off again on the next line, so the net result is
            // unpadded X times the new zoom, plus padding.
            remeberLocX = UserSelectedLocation.X + PaddingLeft;
            remeberLocY = UserSelectedLocation.Y + PaddingTop;
            //now we expand the zero location by the new zoomLevel
            remeberZoomedLocX = (remeberLocX - PaddingLeft) * newZoomLevel + PaddingLeft;
            remeberZoomedLocY = (remeberLocY - PaddingTop) * newZoomLevel + PaddingTop;



            Location = new Point((int)remeberZoomedLocX, (int)remeberZoomedLocY);
            // The zoom is updated last so that any later RememberThisLocation divides by the zoom
            // the new Location was built for.
            _zoomLevel = newZoomLevel;
        }



    }//end class

}//end ns

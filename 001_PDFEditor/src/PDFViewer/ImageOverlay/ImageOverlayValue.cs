/*
 * Holds the state of one image overlay on top of the base field value: the image, a whole-number
 * rotation angle in degrees, stretch factors for each axis applied to the image's own width and
 * height, and a scaled unzoomed rectangle. A factory builds a default value with a fresh GUID Id.
 * Clone produces a separate value with the same field contents, while Import overwrites this
 * instance in place and then raises ValueImported, so holders of this instance see the new state.
 */
using System;
using System.Drawing;
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.ImageOverlay
{
	public class ImageOverlayValue: FormFieldExtraValue, ICloneable
	{
        protected Image _image;        
        protected int _angle;        
        /// <summary>
        /// Both factors default to 1, so a new value is laid out at the image's pixel size until
        /// StrinkToFitInPage or a forced resize changes them.
        /// </summary>
        protected double _imageWidthStretchFactor = 1;   //of value.image        
        protected double _imageHeightStretchFactor = 1;   //of value.image
        protected Rectangle _scalledUnzoomedImageRectangle;
                  
        /// <summary>
        /// Angle 0 and a 100x30 rectangle at the origin, with the stretch factors left at 1; each
        /// call gets a distinct Id from Guid.NewGuid.
        /// </summary>
        public static ImageOverlayValue CreateDefaultFormFieldExtraValue(Image image)
        {            
            return new ImageOverlayValue()
            {
                Image = image,
                Id = Guid.NewGuid().ToString(),                                                
                Angle = 0,
                Rectangle = new Rectangle(0,0,100,30),
                RealUserControl = false,                
            };
        }
              
        #region Properties

        public double ImageWidthStretchFactor
        {
            get
            {
                return _imageWidthStretchFactor;
            }
            set
            {
                _imageWidthStretchFactor = value;
            }
        }

        public double ImageHeightStretchFactor
        {
            get
            {
                return _imageHeightStretchFactor;
            }

            set
            {
                _imageHeightStretchFactor = value;
            }
        }

        public Image Image
        {
            get { return _image;}
            set { _image = value;}
        }

        public int Angle
        {
            get { return _angle; }
            set { _angle = value;}
        }
                
        public Rectangle ScalledUnzoomedImageRectangle
        {
            get { return _scalledUnzoomedImageRectangle; }
            set { _scalledUnzoomedImageRectangle = value; }
        }

        #endregion  
        
         #region ICloneable Members

        /// <summary>
        /// Copies field by field into a new instance. The Image object itself is shared, not
        /// duplicated, so disposing it through one value affects the other.
        /// </summary>
        public object Clone()
        {
            return new ImageOverlayValue()
                {
                    _angle = _angle,
                    _containerPage = _containerPage,
                    _widget = _widget,
                    _fullControlOriginalSize = _fullControlOriginalSize,
                    _id = _id,
                    _image = _image,
                    _imageHeightStretchFactor = _imageHeightStretchFactor,
                    _imageWidthStretchFactor = _imageWidthStretchFactor,
                    _inContainerPadding = _inContainerPadding,
                    _location = _location,
                    _movingSlack = _movingSlack,
                    _paddingLeft = _paddingLeft,
                    _paddingTop = _paddingTop,
                    _realUserControl = _realUserControl,
                    _rectangle = _rectangle,
                    _scalledUnzoomedImageRectangle = _scalledUnzoomedImageRectangle,
                    _userSelectedLocation = _userSelectedLocation,
                    _zoomLevel = _zoomLevel,

                    CreationParameters = CreationParameters
                };
        }

        /// <summary>
        /// Overwrites every listed field, including _zIndex, with the other value's, so an update
        /// reaches the instance a control already holds rather than replacing it. The event fires
        /// only after all fields are set, and its sender is null.
        /// </summary>
        public void Import(ImageOverlayValue value)
        {
            _angle = value._angle;
            _containerPage = value._containerPage;
            _widget = value._widget;
            _fullControlOriginalSize = value._fullControlOriginalSize;
            _id = value._id;
            _image = value._image;
            _imageHeightStretchFactor = value._imageHeightStretchFactor;
            _imageWidthStretchFactor = value._imageWidthStretchFactor;
            _inContainerPadding = value._inContainerPadding;
            _location = value._location;
            _movingSlack = value._movingSlack;
            _paddingLeft = value._paddingLeft;
            _paddingTop = value._paddingTop;
            _realUserControl = value._realUserControl;
            _rectangle = value._rectangle;
            _scalledUnzoomedImageRectangle = value._scalledUnzoomedImageRectangle;
            _userSelectedLocation = value._userSelectedLocation;
            _zoomLevel = value._zoomLevel;
            _zIndex = value._zIndex;

            _creationParameters = value._creationParameters;

            if (ValueImported != null)
            {
                ValueImported(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised at the end of Import, after this instance holds the imported state.
        /// </summary>
        public event EventHandler ValueImported;

        #endregion
    }
}

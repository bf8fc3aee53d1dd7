/*
 * Holds the state of one text overlay: its image, the width and height stretch factors, a rotation
 * angle, an optional drawing data record, style settings and the text behind it. The pieces
 * updater reads the image, factors and angle to compute layout and writes the factors back after a
 * forced resize. The static factory builds a default value with a fresh GUID id, angle 0 and a 100
 * x 30 rectangle.
 */
using PDFEditor.PDFViewer.FormFieldExtra;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextOverlayValue : FormFieldExtraValue
    {
        protected Image _image;
        /// <summary>
        /// Multipliers on the image's pixel size; the default of 1 leaves the image unstretched.
        /// </summary>
        protected double _imageWidthStretchFactor = 1;
        protected double _imageHeightStretchFactor = 1;
        /// <summary>
        /// Whole degrees; the pieces updater converts it to radians before computing the rotated
        /// bounding box.
        /// </summary>
        protected int _angle;
        protected Rectangle _scalledUnzoomedImageRectangle;
        /// <summary>
        /// Nullable, so an overlay can exist without drawing data; the move helper checks HasValue
        /// before reading its lines.
        /// </summary>
        private TextOverlayDrawingData? _drawingData;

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
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }
        public int Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                _angle = value;
            }
        }
        public Rectangle ScalledUnzoomedImageRectangle
        {
            get
            {
                return _scalledUnzoomedImageRectangle;
            }
            set
            {
                _scalledUnzoomedImageRectangle = value;
            }
        }

        public TextOverlayDrawingData? DrawingData
        {
            get
            {
                return _drawingData;
            }
            set
            {
                _drawingData = value;
            }
        }

        /// <summary>
        /// The value is marked as not being a real user control, and its id is a new GUID string on
        /// each call.
        /// </summary>
        public static TextOverlayValue CreateDefaultFormFieldExtraValue(Image image)
        {
            return new TextOverlayValue() { Image = image, 
                                            Id = Guid.NewGuid().ToString(), 
                                            Angle = 0, 
                                            Rectangle = new Rectangle(0,0,100,30),
                                            RealUserControl = false };
        }
        private StyleSettings _styleSettings;
        public StyleSettings StyleSettings
        {
            get
            {
                return _styleSettings;
            }
            set
            {
                _styleSettings = value;
            }
        }
        private string _textbehind;
        public string Textbehind
        {
            get
            {
                return _textbehind;
            }
            set
            {
                _textbehind = value;
            }
        }
    }
}

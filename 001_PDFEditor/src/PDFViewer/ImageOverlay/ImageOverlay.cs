/*
 * A WinForms control that shows an image overlay on a page: the image is stretched to a target
 * size, rotated about its centre, zoomed, and framed by a dotted border with grab handles. Mouse
 * input is forwarded to a RotateZoomStretchMoveHelper. Painting reads the current
 * ImageOverlayValue, asks the pieces updater for a layout, and renders through DrawOnBitmap.
 * OnPaint picks a draw style from the alteration mode and the size, and keeps the last rendering
 * in _image for repaints that need no new drawing. DrawOnPage runs the same pipeline without the
 * border or handles to draw onto a page's Graphics.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.ImageOverlay
{
    public partial class ImageOverlay : Control, IRotateClient, IHelperClient
    {
        /// <summary>
        /// Built in the constructor with this control as its client; the mouse handlers and
        /// UserMovingControl delegate to it, and DrawOnBitmap reads its UserRotate flag.
        /// </summary>
        RotateZoomStretchMoveHelper _zoomStretchMoveHelper = null;
        /// <summary>
        /// Computes the layout pieces from a value; DrawOnBitmap chooses which of its methods to
        /// call.
        /// </summary>
        protected IPiecesAndValueUpdater _piecesAndValueUpdater;

        public ImageOverlay()
        {
            InitializeComponent();
            this.ResizeRedraw = true;
            this.DoubleBuffered = true; //All painting in WM_PAINT is buffered
            // Must come before the transparent BackColor below, because Control rejects a
            // transparent background colour unless this style is on.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
            Size = new Size(100, 100);
            _piecesAndValueUpdater = new ImageOverlayPiecesAndValueUpdater();
            _zoomStretchMoveHelper = new RotateZoomStretchMoveHelper(this);

            this.Resize += new EventHandler(ImageOverlay_Resize);
        }

        void ImageOverlay_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starting at -1 makes the first DrawOnBitmap call take the ForControlInitialization
        /// branch for any zoom level other than -1.
        /// </summary>
        double _lastZoomLevel = -1;
        /// <summary>
        /// Layout from the most recent DrawOnBitmap call, whether that call drew for the screen or
        /// for DrawOnPage.
        /// </summary>
        ImageOverlayPieces _pieces = null;
        ImageOverlayValue _value = null;

        /// <summary>
        /// Updated only in the resize branch of GetDrawStyle, so a repeated paint at the same size
        /// can reuse _image.
        /// </summary>
        Size _lastDrawnSize = new Size();
        /// <summary>
        /// Last rendering made by OnPaint; the No style paints this again instead of rendering
        /// anew.
        /// </summary>
        Bitmap _image;
        
        enum EDrawStyle {ForContentChanged, ForResize, No}
        /// <summary>
        /// Decides how much redrawing a paint needs. An empty size draws nothing new, None and
        /// Rotate redraw the content, and Move reuses the cached image. Any other alteration mode
        /// compares the size with the last drawn one: resizing from 100x100 to 120x100 gives
        /// ForResize and records 120x100, and another paint at 120x100 then gives No.
        /// </summary>
        EDrawStyle GetDrawStyle(Size currentSize)
        {
            EDrawStyle retval = EDrawStyle.ForContentChanged;

            if (currentSize.Height == 0 || currentSize.Width == 0)
            {
                return EDrawStyle.No;
            }

            if (this._alteration == EAlterationDirection.None)
            {
                return EDrawStyle.ForContentChanged;
            }
            else if (this._alteration == EAlterationDirection.Move)
            {
                return EDrawStyle.No;
            }
            else if (this._alteration == EAlterationDirection.Rotate)
            {
                return EDrawStyle.ForContentChanged;
            }
            else
            {
                if (currentSize.Height == _lastDrawnSize.Height && currentSize.Width == _lastDrawnSize.Width)
                {
                    return EDrawStyle.No;
                }
                else if (this._lastDrawnSize != currentSize)
                {
                    retval = EDrawStyle.ForResize;
                }
                // Any size that differs from the last drawn one ends up as ForResize, and it is
                // stored here for the next comparison.
                _lastDrawnSize = currentSize;
                return retval;
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // _value is read on every branch below, so a value must be assigned before the first
            // paint.
            EDrawStyle style = this.GetDrawStyle(Size);

            switch (style)
            {
                // ForContentChanged and ForResize run the same steps: render a fresh bitmap with
                // the border and handles, keep a copy in _image, and paint it.
                case EDrawStyle.ForContentChanged:
                    using (Bitmap formWithMark = this.DrawOnBitmap(_value, true))
                    {
                        // Keeps the control's on-screen position in step with the value's location
                        // before painting.
                        if(this.Location != _value.Location)
                        {
                            this.Location = _value.Location;
                        }
                      
                        if (formWithMark == null)
                        {
                            return;
                        }

                        // The clone is kept in _image because formWithMark is disposed at the end
                        // of this using block, and the No branch redraws _image later. The one it
                        // replaces is let go.
                        if (_image != null)
                            _image.Dispose();
                        _image = (Bitmap)formWithMark.Clone();
                        pe.Graphics.DrawImage(_image, 0,0);
                    }
                    break;
                case EDrawStyle.ForResize:
                    using (Bitmap formWithMark = this.DrawOnBitmap(_value, true))
                    {
                        if (this.Location != _value.Location)
                        {
                            this.Location = _value.Location;
                        }

                        if (formWithMark == null)
                        {
                            return;
                        }

                        if (_image != null)
                            _image.Dispose();
                        _image = (Bitmap)formWithMark.Clone();
                        pe.Graphics.DrawImage(_image, 0, 0);
                    }
                    break;
                // Relies on _image from an earlier content or resize paint. The white clear
                // matches the White BackColor that SetAlterationMode sets while an alteration is
                // active, and the cached image is drawn over it unchanged.
                case EDrawStyle.No:
                    if (this.Location != _value.Location)
                    {
                        this.Location = _value.Location;
                    }
                    pe.Graphics.Clear(Color.White);
                    pe.Graphics.DrawImage(_image, 0, 0);
                    break;
            }


            // While an alteration is in progress, every paint raises Modified so listeners see the
            // change as it happens; ending the alteration through SetAlterationMode raises it once
            // more.
            if (this._alteration != EAlterationDirection.None && Modified != null)
            {
                this.Modified.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Reports each location change while moving, in addition to the Modified raised by
            // each paint in Move mode.
            if (this._alteration == EAlterationDirection.Move && Modified != null)
            {
                this.Modified.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Renders the overlay at the value's location onto a page Graphics without the border or
        /// handles. It goes through DrawOnBitmap, so it also updates _lastZoomLevel and _pieces,
        /// and it may resize this control.
        /// </summary>
        public void DrawOnPage(Graphics g, FormFieldExtraValue myvalue,
                                        Rectangle movingSlack, PDFEditor.PDFViewer.MainView.Zoomable containerPage)
        {
            Size s = this.Size;
            // Nothing is drawn while the control has no area, in the same way that an empty size
            // gives the No style.
            if (s.Width < 1 || this.Size.Height < 1)
            {
                return;
            }

            ImageOverlayValue value = (ImageOverlayValue)myvalue;

            using(Bitmap formWithMark = this.DrawOnBitmap(value, false))
            {
                if (formWithMark == null)
                {
                    return;
                }
                g.DrawImage(formWithMark, value.Location.X, value.Location.Y);
            }
        }
        /// <summary>
        /// Builds a bitmap of the whole zoomed control. It picks a layout, stretches the image,
        /// pads it onto a larger canvas, rotates it about the centre, zooms it, and copies the
        /// central region into the dotted border area. The caller owns the returned bitmap and
        /// disposes it.
        /// </summary>
        private Bitmap DrawOnBitmap(ImageOverlayValue value, bool realControl)
        {
            ImageOverlayPieces pieces;
            // A zoom change or an active user rotation recomputes the layout and resizes the
            // control to fit it; otherwise the layout follows the control's current size.
            if (this._lastZoomLevel != value.ZoomLevel)
            {
                pieces = (ImageOverlayPieces)this._piecesAndValueUpdater.ForControlInitialization(value);
                Size = pieces.FullControlZoomedSize;
            }
            else if (_zoomStretchMoveHelper.UserRotate)
            {
                pieces = (ImageOverlayPieces)this._piecesAndValueUpdater.ForUserRotate(value);
                Size = pieces.FullControlZoomedSize;
            }
            else if (this._pieces == null)
            {
                pieces = (ImageOverlayPieces)this._piecesAndValueUpdater.ForViewPortSize(value, Size);
            }
            else
            {
                pieces = (ImageOverlayPieces)this._piecesAndValueUpdater.ForViewPortSize(value, Size);
            }

            // Recorded after the branch choice, so the next call compares against this zoom.
            this._lastZoomLevel = value.ZoomLevel;
            this._pieces = pieces;

            using (Bitmap bmp = new Bitmap(pieces.FullControlZoomedSize.Width, pieces.FullControlZoomedSize.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // The image is stretched to the unzoomed target size first, so rotation and
                    // zoom work on the already sized image.
                    using (Image stretchedImagePlain = ScaleToFit(value.Image, pieces.UnzoomedStretchedImage))
                    {
                        // Pads the image onto a canvas twice the longest side of the rotated size;
                        // a rotated size of 80x60 gives 160x160. When the image is no larger than
                        // that side, rotating it about the centre keeps its corners inside the
                        // canvas.
                        using (Image borderedImagePlain = RotateableImage_Waste(stretchedImagePlain, pieces.UnzoomedStretchedRotatationImage))
                        {
                            // RotateImage keeps the size of its input, so without the padding
                            // above the rotated corners would be cut off.
                            using (Image stretchedImageRotated = RotateImage(borderedImagePlain, new PointF(borderedImagePlain.Width / 2.0f, borderedImagePlain.Height / 2.0f), value.Angle))
                            {
                                // Zooms the rotated canvas as a whole; at zoom 1.5 a 160x160
                                // canvas becomes 240x240.
                                using (Image stretchedImageRotatedZoomed = ScaleToFit(stretchedImageRotated, new Size((int)(stretchedImageRotated.Width * value.ZoomLevel), (int)(stretchedImageRotated.Height * value.ZoomLevel))))
                                {
                                    // Passes the centre of the zoomed canvas and the zoomed
                                    // rotation size to CreateCenteredRectangle; that rectangle is
                                    // the source region copied into the dotted border.
                                    Rectangle imageRectangle = FormFieldExtraPieces.CreateCenteredRectangle(stretchedImageRotatedZoomed.Width / 2, stretchedImageRotatedZoomed.Height / 2, pieces.ZoomedStretchedRotatationImage.Width, pieces.ZoomedStretchedRotatationImage.Height);

                                    // This final copy samples nearest-neighbour pixels without
                                    // blending; the high-quality smoothing has already been
                                    // applied in ScaleToFit.
                                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                                    g.PixelOffsetMode = PixelOffsetMode.Half;
                                    g.DrawImage(stretchedImageRotatedZoomed, pieces.DottedBorder, imageRectangle, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }
                    // The border and handles appear only on the on-screen control; DrawOnPage
                    // passes false, so they stay out of the page output.
                    if (realControl)
                    {
                        ControlPaint.DrawBorder(g, pieces.DottedBorder, Color.Gray, ButtonBorderStyle.Dotted);

                        ControlPaint.DrawGrabHandle(g, pieces.GrabRotate, true, true);

                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_N, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_N_E, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_E, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_S_E, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_S, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_S_W, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_W, true, true);
                        ControlPaint.DrawGrabHandle(g, pieces.GrabResize_N_W, true, true);
                    }
                }
                // Cloned because bmp is disposed when the using block ends.
                return (Bitmap)bmp.Clone();
            }
        }

        /// <summary>
        /// True when the measured text fits within both the height and the width of the proposed
        /// size.
        /// </summary>
        static bool FontFits(Graphics g, string text, Font font, Size proposedSize)
        {
            SizeF fit = g.MeasureString(text, font);
            if (fit.Height <= proposedSize.Height && fit.Width <= proposedSize.Width)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Searches in 10% steps for a font size that fits the text in proposedSize. The font
        /// passed in is disposed during the search in both branches, so the caller must not use it
        /// afterwards; the result is always a new Font.
        /// </summary>
        static Font FindBestFitFont(Graphics g, string text, Font font, Size proposedSize)
        {
            // Empty or whitespace text is measured as a single space, so it still has a height to
            // compare.
            if (String.IsNullOrWhiteSpace(text))
            {
                text = " ";
            }
            float enlargeRatio = 0.1f;
            Font oldFont;

            if (FontFits(g, text, font, proposedSize))
            {
                // Grows the font until it overflows, then steps back by 10% from the first size
                // that failed. For example, if 10pt and 11pt fit but 12.1pt does not, the result
                // is 12.1 * 0.9 = 10.89pt.
                while (FontFits(g, text, font, proposedSize))
                {
                    oldFont = font;
                    font = new Font(oldFont.Name, oldFont.Size * (1f + enlargeRatio), oldFont.Style);
                    oldFont.Dispose(); oldFont = null;
                }
                return new Font(font.Name, font.Size * (1.0f - enlargeRatio), font.Style);
            }
            else
            {
                oldFont = font;
                // Shrinks the font by 10% per step until the text fits, then returns a copy of
                // that font.
                while (!FontFits(g, text, font, proposedSize))
                {
                    oldFont = font;
                    font = new Font(oldFont.Name, oldFont.Size * (1f - enlargeRatio), oldFont.Style);
                    oldFont.Dispose(); oldFont = null;
                }
                return new Font(font.Name, font.Size, font.Style);
            }
        }
        /// <summary>
        /// Stretches the whole image to exactly the given size, so the aspect ratio follows the
        /// target and not the source.
        /// </summary>
        private static Bitmap ScaleToFit(Image image, Size size)
        {
            int width = size.Width;
            int height = size.Height;
            // Bitmap needs a positive width and height, so a zero or negative target size becomes
            // 1 pixel.
            if (width < 1)
            {
                width = 1;
            }
            if (height < 1)
            {
                height = 1;
            }
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                // Copies the source DPI so DrawImage does not rescale the image by a resolution
                // mismatch.
                // libgdiplus gives the bitmaps it makes no resolution (0), which SetResolution
                // refuses; those are left at theirs.
                if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                {
                    bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                }
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
                }
                return (Bitmap)bitmap.Clone();
            }
        }

        /// <summary>
        /// Places the image on a canvas of the rotated size, offset by half the gap to the longest
        /// side. For a rotatedSize of 80x60 and a 60x40 image, the image goes at (10, 20) on an
        /// 80x60 canvas.
        /// </summary>
        private static Bitmap RotateableImage(Image image, Size rotatedSize)
        {
            if (image == null)
            {
                return null;
            }

            double longestSide = rotatedSize.Width > rotatedSize.Height ? rotatedSize.Width : rotatedSize.Height;
            double leftOffset = (longestSide - image.Width) / 2.0;
            double topOffset = (longestSide - image.Height) / 2.0;

            using (Bitmap bitmap = new Bitmap(rotatedSize.Width, rotatedSize.Height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    Rectangle destDimensions = new Rectangle((int)leftOffset, (int)topOffset, image.Width, image.Height);
                    Rectangle sourceDimensions = new Rectangle(0, 0, image.Width, image.Height);
                    graphics.DrawImage(image, destDimensions, sourceDimensions, GraphicsUnit.Pixel);
                }
                return (Bitmap)bitmap.Clone();
            }
        }

        /// <summary>
        /// Centres the image on a square canvas filled with solid green, whose side is the longest
        /// side of the rotated size. For a rotatedSize of 80x60 and a 60x40 image, this gives an
        /// 80x80 canvas with the image at (10, 20).
        /// </summary>
        private static Bitmap RotateableImage_Sqare(Image image, Size rotatedSize)
        {
            if (image == null)
            {
                return null;
            }

            double size = rotatedSize.Width > rotatedSize.Height ? rotatedSize.Width : rotatedSize.Height;
            double leftOffset = (size - image.Width) / 2.0;
            double topOffset = (size - image.Height) / 2.0;

            using (Bitmap bitmap = new Bitmap((int)size, (int)size))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    Rectangle destDimensions = new Rectangle((int)leftOffset, (int)topOffset, image.Width, image.Height);
                    Rectangle sourceDimensions = new Rectangle(0, 0, image.Width, image.Height);
                    graphics.FillRectangle(new SolidBrush(Color.Green), 0, 0, bitmap.Width, bitmap.Height);
                    graphics.DrawImage(image, destDimensions, sourceDimensions, GraphicsUnit.Pixel);
                }
                return (Bitmap)bitmap.Clone();
            }
        }

        /// <summary>
        /// Used by DrawOnBitmap: the image is centred through CreateCenteredRectangle on a square
        /// canvas twice the longest side of the rotated size.
        /// </summary>
        private static Bitmap RotateableImage_Waste(Image image, Size rotatedSize)
        {
            if (image == null)
            {
                return null;
            }

            double size = rotatedSize.Width > rotatedSize.Height ? rotatedSize.Width : rotatedSize.Height;
            double leftOffset = (size - image.Width) / 2.0;
            double topOffset = (size - image.Height) / 2.0;

            // A rotated size below one pixel is raised to 1, so the smallest canvas is a valid 2x2
            // Bitmap.
            if (size < 1.0)
            {
                size = 1.0;
            }

            // The cast to int applies before the doubling, so a size of 80.0 gives a 160x160
            // canvas.
            using (Bitmap bitmap = new Bitmap((int)size * 2, (int)size * 2))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    Rectangle destDimensions = FormFieldExtraPieces.CreateCenteredRectangle(bitmap.Width/2, bitmap.Height/2, image.Width, image.Height);
                    Rectangle sourceDimensions = new Rectangle(0, 0, image.Width, image.Height);
                    graphics.DrawImage(image, destDimensions, sourceDimensions, GraphicsUnit.Pixel);
                }
                return (Bitmap)bitmap.Clone();
            }
        }

        /// <summary>
        /// Passes straight through to the helper, which holds the moving state.
        /// </summary>
        public bool UserMovingControl
        {
            get
            {
                return _zoomStretchMoveHelper.UserMovingControl;
            }
            set
            {
                _zoomStretchMoveHelper.UserMovingControl = value;
            }
        }       

        /// <summary>
        /// Rotates by angle degrees about offset by translating there, rotating, and translating
        /// back. The output has the input's size, so parts rotated outside it are clipped; a null
        /// image throws ArgumentNullException.
        /// </summary>
        public static Bitmap RotateImage(Image image, PointF offset, float angle)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            using (Bitmap bmp = new Bitmap(image.Width, image.Height))
            {
                // libgdiplus gives the bitmaps it makes no resolution (0), which SetResolution
                // refuses; those are left at theirs.
                if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                {
                    bmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                }
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.TranslateTransform(offset.X, offset.Y);
                    g.RotateTransform(angle);
                    g.TranslateTransform(-offset.X, -offset.Y);
                    g.DrawImage(image, new PointF(0, 0));
                }
                return (Bitmap)bmp.Clone();
            }
        }

        
        /// <summary>
        /// Each mouse handler runs the base Control handler first, so the control's own event
        /// subscribers are notified, and then passes the event to the helper.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this._zoomStretchMoveHelper.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this._zoomStretchMoveHelper.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this._zoomStretchMoveHelper.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this._zoomStretchMoveHelper.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            this._zoomStretchMoveHelper.OnMouseClick(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this._zoomStretchMoveHelper.OnMouseMove(e);
        }

        /// <summary>
        /// The angle is stored on the value, so the next DrawOnBitmap call rotates the image by it.
        /// </summary>
        public int RotationAngle
        {
            get { return this._value.Angle; }
            set
            {
                this._value.Angle = value;
            }
        }
    }
}

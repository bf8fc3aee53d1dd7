/*
 * Hosts an editable text annotation as a WinForms PictureBox that is drawn onto a PDF page view.
 * Mouse and key input are split between two helpers: the subscribed Mouse* handlers and the key
 * and focus overrides go to TextOverlayHelper (text, caret, selection), while the OnMouse*
 * overrides go to TextOverlayZoomStretchMoveHelper (moving and resizing). DrawOnBitmap is the
 * shared rendering path. It recomputes layout pieces for the current TextOverlayValue and zoom,
 * renders the text through the helper's TextDrawManager, scales it by the zoom, and adds a dotted
 * border and grab handles when drawing the live control. After most input, EnsureFullTextVisiblity
 * grows or shrinks the control's height so every text line fits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextOverlay : PictureBox, IHelperClient, IDisposable, ITextOverlayClient, ITextOverlayHelperClient, IZoomStretchMove
    {
        #region Constructor, Destructor

        public void InitCursor()
        {

        }

        /// <summary>
        /// Nesting counter for SuspendAutoSize/ResumeAutoSize, so calls must be paired. While it is
        /// above zero, EnsureFullTextVisiblity returns without resizing.
        /// </summary>
        private int suspendCount = 0;

        public bool IsAutoSizeSuspended { get { return suspendCount > 0; } }

        public void SuspendAutoSize()
        {
            suspendCount += 1;
        }
 
        public void ResumeAutoSize()
        {
            suspendCount -= 1;
        }

        /// <summary>
        /// Current move or resize state. GetDrawStyle reads it to decide between a full redraw and
        /// repainting the cached image.
        /// </summary>
        EAlterationDirection _alteration = EAlterationDirection.None;
        /// <summary>
        /// Uses a white background while the control is being altered and a transparent one
        /// otherwise. The change is wrapped in SuspendLayout/ResumeLayout so it lays out once.
        /// </summary>
        public void SetAlterationMode(EAlterationDirection alteration)
        {
            _alteration = alteration;
            this.SuspendLayout();
            if (_alteration == EAlterationDirection.None)
            {
                BackColor = Color.Transparent;
            }
            else
            {
                BackColor = Color.White; // transparency problems
            }
            this.ResumeLayout();
        }
        
        private TextOverlayZoomStretchMoveHelper _zoomStretchMoveHelper;
        protected IPiecesAndValueUpdater _piecesAndValueUpdater;
        private StyleSettings _styleSettings;
        private string _textBehind = string.Empty;
        private Caret _caret;
        /// <summary>
        /// Top-left of the dotted border in control pixels, written on each DrawOnBitmap and
        /// exposed through CareIndent.
        /// </summary>
        private PointF _careIndent = new PointF();
        private TextOverlayHelper _textOverlayHelper;
        /// <summary>
        /// Zoom used for the last layout. It starts at 0, so the first DrawOnBitmap with a nonzero
        /// zoom takes the ForControlInitialization path and resizes the control.
        /// </summary>
        private double _lastZoomLevel;
      

        /// <summary>
        /// Selectable and TabStop let the control take focus, so key events reach
        /// OnKeyDown/OnKeyPress. The transparent-background style must be set before BackColor is
        /// set to Transparent, because WinForms rejects a transparent BackColor without it.
        /// </summary>
        public TextOverlay()
        {
            this.SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
            InitializeComponent();
            // These handlers send the raw mouse events to the text helper. The OnMouse* overrides
            // further down send the same events to the move/resize helper.
            MouseClick += TextOverlay_MouseClick;
            MouseDown += TextOverlay_MouseDown;
            MouseMove += TextOverlay_MouseMove;
            MouseUp += TextOverlay_MouseUp;
            ResizeRedraw = true;
            DoubleBuffered = true;

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;

            Size = new Size(150, 50);
            _piecesAndValueUpdater = new TextOverlayPiecesAndValueUpdater();
            _zoomStretchMoveHelper = new TextOverlayZoomStretchMoveHelper(this);
            _styleSettings = StyleSettings.Default();
            _textBehind = "My annotation";

            // The text helper is created last and receives this control as its client.
            _textOverlayHelper = new TextOverlayHelper(this);
        }

        /// <summary>
        /// Runs the standard dispose pattern through Dispose(bool), then suppresses the finalizer
        /// because cleanup has already run.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TextOverlay()
        {
            Dispose(false);
        }

        public void ResetCaret()
        {
            _textOverlayHelper.ResetCaret();
        }

        public void RefreshCaret()
        {
            _textOverlayHelper.RefreshCaret();
        }

        public void HideCaret()
        {
            _textOverlayHelper.CaretManager.Hide();
        }

        #endregion
        #region user events

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Takes focus on click so that later keystrokes are routed to this control.
            Select();
        }

        void TextOverlay_MouseClick(object sender, MouseEventArgs e)
        {
            _textOverlayHelper.MouseClick(e);
        }

        void TextOverlay_MouseMove(object sender, MouseEventArgs e)
        {
            _textOverlayHelper.MouseMove(e);
        }

        void TextOverlay_MouseDown(object sender, MouseEventArgs e)
        {
            _textOverlayHelper.MouseDown(e);
        }

        void TextOverlay_MouseUp(object sender, MouseEventArgs e)
        {
            _textOverlayHelper.MouseUp(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // The helper is notified before base raises the GotFocus event.
            _textOverlayHelper.OnGotFocus();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            _textOverlayHelper.OnLostFocus();
            base.OnLostFocus(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Base raises the event first, the helper then edits the text, and finally the height
            // is refitted to the new line count. The same order is used in OnKeyUp and OnKeyDown.
            base.OnKeyPress(e);
            _textOverlayHelper.OnKeyPress(e);
            EnsureFullTextVisiblity();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            _textOverlayHelper.OnKeyUp(e);
            EnsureFullTextVisiblity();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Keys the helper claims are treated as input keys and reach OnKeyDown instead of
            // being used for dialog navigation.
            return _textOverlayHelper.IsInputKey(keyData) || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            _textOverlayHelper.OnKeyDown(e);
            EnsureFullTextVisiblity();
        }
        #endregion

        /// <summary>
        /// Sets the height to fit all lines at the current zoom and keeps the width. Example:
        /// Font.Height 15 and LineSpacing 1.2 give 18 per line. Three lines with vertical padding 4
        /// give (3+1)*18 - 4 + 2 = 70, and at zoom 1.5 that becomes 105 pixels. The value is
        /// resized only if the size actually changes.
        /// </summary>
        private void EnsureFullTextVisiblity()
        {
            if (IsAutoSizeSuspended == true)
            {
                return;
            }


            // Virtual lines are rebuilt first so that the line count reflects the text after the
            // latest edit.
            _textOverlayHelper.TextDrawManager.ResetVirtualLines();
            int totalLinesCount = _textOverlayHelper.TextDrawManager.GetAllLinesAsDisplayable().Count();
            var visibleLinesCount = _textOverlayHelper.TextDrawManager.GetVisibleLinesCount();

            float singleLineHeight = StyleSettings.Font.Height * StyleSettings.LineSpacing;
            float paddingAndBorder = _textOverlayHelper.TextDrawManager.GetVerticalPadding();
            float neededHeight = ((totalLinesCount + 1) * singleLineHeight) - paddingAndBorder + 2; // + 2 for the borders

            neededHeight *= (float)Value.ZoomLevel;

            double newHeight = neededHeight;
            // Scrolls back to the first line, because the resized control is meant to show every
            // line.
            _textOverlayHelper.TextDrawManager.FirstVisibleLineIndex = 0;
            Size expandSize;
            Size oldSize = Size;
            expandSize = new Size(oldSize.Width, (int)newHeight);
            if(Control.Size.Width != expandSize.Width ||Control.Size.Height != expandSize.Height)
            {
                // The value's layout is updated for the new size before the control itself is
                // resized.
                PiecesAndValueUpdater.ForForcedResize(Value, expandSize);
                Control.Size = expandSize;
                OnPiecesUpdated();
            }

            // Pending window messages, including the resize and repaint, are processed so the
            // caret is placed against the new layout.
            Application.DoEvents();
            _textOverlayHelper.CaretPositionManager.UpdateCaret();
        }

        /// <summary>
        /// Chooses how OnPaint produces its pixels. ForContentChanged and ForResize both rebuild
        /// the bitmap, while No repaints the cached copy.
        /// </summary>
        private enum EDrawStyle
        {
            ForContentChanged,
            ForResize,
            No
        }

        /// <summary>
        /// Zero width or height never draws. With no alteration, every paint redraws. While moving,
        /// the cached image is reused. During a resize, a redraw happens only when the size differs
        /// from the last one drawn, and that size is then remembered.
        /// </summary>
        private EDrawStyle GetDrawStyle(Size currentSize)
        {
            EDrawStyle drawStyle = EDrawStyle.ForContentChanged;
            if (currentSize.Height == 0 || currentSize.Width == 0)
            {
                return EDrawStyle.No;
            }

            if (_alteration == EAlterationDirection.None)
            {
                return EDrawStyle.ForContentChanged;
            }
            else if (_alteration == EAlterationDirection.Move)
            {
                return EDrawStyle.No;
            }
            //default alteration

            if (currentSize.Height == _lastDrawnSize.Height && currentSize.Width == _lastDrawnSize.Width)
            {
                return EDrawStyle.No;
            }
            if (_lastDrawnSize != currentSize)
            {
                drawStyle = EDrawStyle.ForResize;
            }
            _lastDrawnSize = currentSize;
            return drawStyle;
        }

        /// <summary>
        /// Updated only on the resize path of GetDrawStyle, and compared against the current Size
        /// there.
        /// </summary>
        private Size _lastDrawnSize;
        /// <summary>
        /// Last rendered bitmap, owned by this control. Each new render disposes the previous one
        /// before replacing it.
        /// </summary>
        private Image _image;

        /// <summary>
        /// Each redraw keeps a copy in _image, letting go of the one before. The No style paints
        /// that copy over white instead of drawing the text again, and shows plain white before
        /// anything has been cached.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            var drawStyle = GetDrawStyle(Size);

            switch (drawStyle)
            {
                case EDrawStyle.ForResize:
                    // Rebuilds the bitmap at the current size and moves the control to the value's
                    // stored location if they differ. The clone is kept in _image before it is
                    // painted, because the using block disposes the fresh image.
                    using (var image = DrawOnBitmap(_value, true))
                    {
                        if (Location != _value.Location)
                        {
                            Location = _value.Location;
                        }
                        if (image != null)
                        {
                            if (_image != null)
                                _image.Dispose();
                            _image = (Image)image.Clone();
                            if (_image != null)
                            {
                                pe.Graphics.DrawImage(_image, 0, 0);
                            }
                        }
                    }
                    break;
                case EDrawStyle.ForContentChanged:
                    using (var image = DrawOnBitmap(_value, true))
                    {
                        if (Location != _value.Location)
                        {
                            Location = _value.Location;
                        }
                        if (image != null)
                        {
                            if (_image != null)
                                _image.Dispose();
                            _image = (Image)image.Clone();
                            if (_image != null)
                            {
                                pe.Graphics.DrawImage(_image, 0, 0);
                            }
                        }
                    }
                    break;
                case EDrawStyle.No:
                    pe.Graphics.Clear(Color.White);
                    if (_image != null)
                    {
                        pe.Graphics.DrawImage(_image, 0, 0);
                    }
                    break;
                default:
                    // Renders into BackgroundImage instead of painting directly, and does not
                    // touch the _image cache.
                    using (var image = DrawOnBitmap(_value, true))
                    {
                        if (Location != _value.Location)
                        {
                            Location = _value.Location;
                        }
                        if (image != null)
                        {
                            BackgroundImage = (Image)image.Clone();
                        }
                    }
                    break;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
         

        #region drawing

        /// <summary>
        /// Layout pieces from the most recent DrawOnBitmap. TargetRectangle and
        /// LastCalculatedPieces read them.
        /// </summary>
        private TextOverlayPieces _pieces;
        private TextOverlayValue _value;

        /// <summary>
        /// Draws the annotation content onto an outside page Graphics at the value's location,
        /// without the border or handles. It is skipped while the control has no area.
        /// </summary>
        public void DrawOnPage(Graphics g, FormFieldExtraValue myvalue, Rectangle movingSlack)
        {
            if (Size.Width < 1 || Size.Height < 1)
            {
                return;
            }
            var value = (TextOverlayValue)myvalue;

            using (var image = DrawOnBitmap(value, false))
            {
                if (image == null)
                {
                    return;
                }
                g.DrawImage(image, value.Location.X, value.Location.Y);
            }
        }

        /// <summary>
        /// Returns a new image that the caller must dispose, or null when the client area or target
        /// rectangle is empty. realControl adds the dotted border and the eight grab handles. Each
        /// call replaces _pieces and pushes the helper's updated DrawingData into the value.
        /// </summary>
        private Image DrawOnBitmap(TextOverlayValue value, bool realControl)
        {
            if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1)
            {
                return null;
            }

            TextOverlayPieces pieces;

            // A zoom change rebuilds the pieces from the value and resizes the control to the full
            // zoomed size. This Size assignment can itself trigger a resize and a repaint.
            if (_lastZoomLevel != value.ZoomLevel)
            {
                pieces = (TextOverlayPieces)_piecesAndValueUpdater.ForControlInitialization(value);
                // it was automatically expanded by ForTypedValue, set the new Size
                Size = pieces.FullControlZoomedSize;
            }
            else if (_pieces == null)
            {
                pieces = (TextOverlayPieces)_piecesAndValueUpdater.ForViewPortSize(value, Size);
            }
            else
            {
                // this case happens before every OnSizeChanged, so always when resizing, so it is very important
                pieces = (TextOverlayPieces)_piecesAndValueUpdater.ForViewPortSize(value, Size);
            }
            _lastZoomLevel = value.ZoomLevel;

            _pieces = pieces;

            // Drawing data must be updated after _pieces is replaced, because the helper reads the
            // new layout through LastCalculatedPieces.
            _textOverlayHelper.TextDrawManager.UpdateDrawingData();
            value.DrawingData = _textOverlayHelper.TextDrawManager.DrawingData;

            // The canvas is the full zoomed control size, clamped to at least 1x1 so Bitmap
            // accepts it.
            int stretchedSourceImageWidth = pieces.FullControlZoomedSize.Width;
            if (stretchedSourceImageWidth < 1)
            {
                stretchedSourceImageWidth = 1;
            }
            int stretchedSourceImageHeight = pieces.FullControlZoomedSize.Height;
            if (stretchedSourceImageHeight < 1)
            {
                stretchedSourceImageHeight = 1;
            }
            var output = new Bitmap(stretchedSourceImageWidth, stretchedSourceImageHeight);
            try
            {
                // TargetRectangle now reflects the pieces just assigned. Returning here still
                // disposes output in the finally block.
                if (TargetRectangle.Width< 1 || TargetRectangle.Height < 1)
                {
                    return null;
                }

                using (var graphics = Graphics.FromImage(output))
                {
                    using (var sourceImage = _textOverlayHelper.TextDrawManager.Draw(realControl))
                    {
                        // The unzoomed text render is stretched by the zoom. Example: a 200x80
                        // render at zoom 1.5 becomes 300x120.
                        using (var stretchedSourceImage = ScaleToFit(sourceImage, new Size((int)(sourceImage.Width * value.ZoomLevel), (int)(sourceImage.Height * value.ZoomLevel))))
                        {
                            // A rectangle with the size of the zoomed stretched image is built
                            // around the midpoint of the stretched render. Only that region is
                            // copied into the dotted border area.
                            Rectangle cropRectangle = FormFieldExtraPieces.CreateCenteredRectangle(
                                    stretchedSourceImage.Width / 2,
                                    stretchedSourceImage.Height / 2,
                            pieces.ZoomedStretchedRotatationImage.Width, pieces.ZoomedStretchedRotatationImage.Height);
                            _careIndent = new PointF(pieces.DottedBorder.X, pieces.DottedBorder.Y);
                            // rotatedsuORIGINALImg_zoom is bigger ,rectangle will CROP it
                            graphics.DrawImage(stretchedSourceImage, pieces.DottedBorder, cropRectangle, GraphicsUnit.Pixel);
                            // contains originalImg_zoomstretched (drawn text, image)
                        }
                    }

                    if (realControl)
                    {
                        ControlPaint.DrawBorder(graphics, pieces.DottedBorder, Color.Gray, ButtonBorderStyle.Dotted);

                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_N, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_N_E, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_E, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_S_E, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_S, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_S_W, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_W, true, true);
                        ControlPaint.DrawGrabHandle(graphics, pieces.GrabResize_N_W, true, true);
                    }
                }
                // A clone is returned because output is disposed in the finally block.
                return (Image)output.Clone();
            }
            finally
            {
                if (output != null)
                {
                    output.Dispose();
                }

            }
        }

        /// <summary>
        /// Draws only the border and the handles from the updater's last pieces. It also overwrites
        /// _pieces with them.
        /// </summary>
        private void DrawOnBitmap_LIGHT(TextOverlayValue value, Graphics g)
        {
            _pieces = (TextOverlayPieces)_piecesAndValueUpdater.LastCalculatedPieces;

            ControlPaint.DrawBorder(g, _pieces.DottedBorder, Color.Gray, ButtonBorderStyle.Dotted);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_N, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_N_E, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_E, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_S_E, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_S, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_S_W, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_W, true, true);
            ControlPaint.DrawGrabHandle(g, _pieces.GrabResize_N_W, true, true);
        }

        /// <summary>
        /// The text fits only if its measured width and height are both within the proposed size.
        /// </summary>
        private static bool FontFits(Graphics g, string text, Font font, Size proposedSize)
        {
            SizeF stringSize = g.MeasureString(text, font);
            if ((stringSize.Height <= proposedSize.Height) && (stringSize.Width <= proposedSize.Width))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scales the font in 10% steps. When the text fits, the font grows until it no longer fits
        /// and is then reduced one step. Example: 10pt fits and 11pt does not, so the result is 11
        /// * 0.9 = 9.9pt. When the text does not fit, the font shrinks by 10% steps until it fits.
        /// Blank text is measured as a single space. The font passed in is disposed inside the
        /// loops, and a new Font is returned.
        /// </summary>
        private static Font FindBestFitFont(Graphics g, string text, Font font, Size proposedSize)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                text = " ";
            }
            float step = 0.1f;
            // resize the font to be as big as possible, but still fit in the proposed size.
            if (FontFits(g, text, font, proposedSize))
            {
                while (FontFits(g, text, font, proposedSize))
                {
                    Font old = font;
                    font = new Font(old.Name, (old.Size * (1 + step)), old.Style);
                    old.Dispose();
                    old = null;
                }
                return new Font(font.Name, (font.Size * (1 - step)), font.Style);
            }
            else
            {
                Font old = font;
                while (FontFits(g, text, font, proposedSize) == false)
                {
                    old = font;
                    font = new Font(old.Name, (old.Size * (1 - step)), old.Style);
                    old.Dispose();
                    old = null;
                }
                return new Font(font.Name, (font.Size), font.Style);
            }
        }

        /// <summary>
        /// Stretches the image to exactly the given size without keeping its aspect ratio. Each
        /// dimension is clamped to at least 1 because Bitmap rejects zero. Example: 200x50 scaled
        /// to 300x75.
        /// </summary>
        private static Bitmap ScaleToFit(Image image, Size size)
        {
            // Prepare the image for scaling.
            int width = size.Width;
            int height = size.Height;

            // Ensure no dimension can be less than 1 pixel or an exception will be thrown.
            if (width < 1)
            {
                width = 1;
            }

            if (height < 1)
            {
                height = 1;
            }

            using (Bitmap img = new Bitmap(width, height))
            {
                // Copies the source DPI so the result keeps the same physical size.
                // libgdiplus gives the bitmaps it makes no resolution (0), which SetResolution
                // refuses; those are left at theirs.
                if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                {
                    img.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                }

                using (Graphics gr = Graphics.FromImage(img))
                {
                    gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                    gr.DrawImage(image, 0, 0, img.Width, img.Height);
                }
                return (Bitmap)img.Clone();
            }
        }

        /// <summary>
        /// Places the image on a canvas of rotatedSize, offset on both axes from the larger side of
        /// rotatedSize. Example: rotatedSize 100x60 and image 80x40 give a maximum of 100, so the
        /// image is placed at (10,30).
        /// </summary>
        private static Bitmap RotateableImage(Image image, Size rotatedSize)
        {
            if (image == null)
            {
                return null;
            }
            double maxBoundWidthOrHeight;
            double new_x;
            double new_y;
            maxBoundWidthOrHeight = rotatedSize.Width > rotatedSize.Height ? rotatedSize.Width : rotatedSize.Height;

            new_x = (maxBoundWidthOrHeight * 1 - image.Width) / 2;
            new_y = (maxBoundWidthOrHeight * 1 - image.Height) / 2;

            using (Bitmap bmp = new Bitmap(rotatedSize.Width, rotatedSize.Height))
            {
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    Rectangle destinationRectangle = new Rectangle((int)new_x, (int)new_y, image.Width, image.Height);
                    Rectangle sourceRectangle = new Rectangle(0, 0, image.Width, image.Height);
                    gr.DrawImage(image, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);
                }
                return (Bitmap)bmp.Clone();
            }
        }

        // square image
        private static Bitmap RotateableImage_Sqare(Image image, Size rotatedSize)
        {
            if (image == null)
            {
                return null;
            }
            double maxBoundWidthOrHeight;
            double new_x;
            double new_y;
            maxBoundWidthOrHeight = rotatedSize.Width > rotatedSize.Height ? rotatedSize.Width : rotatedSize.Height;

            new_x = (maxBoundWidthOrHeight * 1 - image.Width) / 2;
            new_y = (maxBoundWidthOrHeight * 1 - image.Height) / 2;
            int dime = (int)maxBoundWidthOrHeight;
            using (Bitmap bmp = new Bitmap(dime, dime))
            {
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    Rectangle destinationRectangle = new Rectangle((int)new_x, (int)new_y, image.Width, image.Height);
                    Rectangle sourceRectangle = new Rectangle(0, 0, image.Width, image.Height);

                    gr.FillRectangle(new SolidBrush(Color.Green), 0, 0, bmp.Width, bmp.Height);
                    gr.DrawImage(image, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);
                }
                return (Bitmap)bmp.Clone();
            }
        }

        /// <summary>
        /// Builds a canvas twice the larger side of rotatedSize, clamped so the canvas is at least
        /// 2x2, and centers the image on its midpoint. Example: rotatedSize 100x60 gives a 200x200
        /// canvas.
        /// </summary>
        private static Bitmap RotateableImage_Waste(Image image, Size rotatedSize)
        {
            if (image == null)
            {
                return null;
            }

            double maxBoundWidthOrHeight = rotatedSize.Width > rotatedSize.Height ? rotatedSize.Width : rotatedSize.Height;

            double new_x = (maxBoundWidthOrHeight * 1 - image.Width) / 2;
            double new_y = (maxBoundWidthOrHeight * 1 - image.Height) / 2;

            if (maxBoundWidthOrHeight < 1)
            {
                maxBoundWidthOrHeight = 1;
            }

            using (Bitmap bmp = new Bitmap(((int)(maxBoundWidthOrHeight)) * 2, (((int)(maxBoundWidthOrHeight)) * 2)))
            {
                using (Graphics gr = Graphics.FromImage(bmp))
                {
                    Rectangle destinationRectangle = FormFieldExtraPieces.CreateCenteredRectangle(bmp.Width / 2, bmp.Height / 2, image.Width, image.Height);
                    Rectangle sourceRectangle = new Rectangle(0, 0, image.Width, image.Height);

                    gr.DrawImage(image, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);
                }

                return (Bitmap)bmp.Clone();
            }
        }

        /// <summary>
        /// Rotates the image by angle degrees about offset. It translates the origin to offset,
        /// rotates, and translates back. The output keeps the input's size, so any part rotated
        /// outside those bounds is cut off. A null image throws ArgumentNullException.
        /// </summary>
        public static Bitmap RotateImage(Image image, PointF offset, float angle)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            using (Bitmap output = new Bitmap(image.Width, image.Height))
            {
                // libgdiplus gives the bitmaps it makes no resolution (0), which SetResolution
                // refuses; those are left at theirs.
                if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                {
                    output.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                }

                using (Graphics graphics = Graphics.FromImage(output))
                {
                    graphics.TranslateTransform(offset.X, offset.Y);
                    graphics.RotateTransform(angle);
                    graphics.TranslateTransform(-offset.X, -offset.Y);
                    graphics.DrawImage(image, new PointF(0, 0));
                    return (Bitmap)output.Clone();
                }
            }
        }
        #endregion

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _zoomStretchMoveHelper.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _zoomStretchMoveHelper.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // base raises MouseDown, which runs the text helper's handler first, and then the
            // move/resize helper sees the event. The other mouse overrides use the same order.
            base.OnMouseDown(e);
            _zoomStretchMoveHelper.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _zoomStretchMoveHelper.OnMouseUp(e);
            // After a move or resize finishes, the height is refitted to the text, and the caret
            // is repositioned if text is being edited.
            EnsureFullTextVisiblity();

            if (_textOverlayHelper != null && _textOverlayHelper.EditMode)
            {
                RefreshCaret();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            _zoomStretchMoveHelper.OnMouseClick(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // In edit mode the move/resize helper also receives the drawing data and zoom. This
            // path needs a Value to have been assigned.
            if (_textOverlayHelper.EditMode == false)
            {
                _zoomStretchMoveHelper.OnMouseMove(e);
            }
            else
            {
                _zoomStretchMoveHelper.OnMouseMove(e, _textOverlayHelper.TextDrawManager.DrawingData, (float)_value.ZoomLevel);
            }
        }

        /// <summary>
        /// The getter returns 0 when no value is assigned. The setter changes only _lastZoomLevel,
        /// so a value different from the value's zoom forces the next DrawOnBitmap onto the
        /// initialization path.
        /// </summary>
        public float Zoom
        {
            get { return _value == null ? 0f : (float)_value.ZoomLevel; }
            set { _lastZoomLevel = value; }
        }



        /// <summary>
        /// Before the first draw this is the client area. Afterwards it starts at the dotted
        /// border's corner and has the pieces' unzoomed stretched size.
        /// </summary>
        public Rectangle TargetRectangle
        {
            get
            {
                if (_pieces == null)
                {
                    return ClientRectangle;
                }
                return new Rectangle(_pieces.DottedBorder.Location, _pieces.UnzoomedStretchedImage);
            }
        }

        public bool UserMovingControl
        {
            get { return _zoomStretchMoveHelper.UserMovingControl; }
            set { _zoomStretchMoveHelper.UserMovingControl = value; }
        }

        public string TextBehind
        {
            get { return _textBehind; }
            set { _textBehind = value; }
        }

        public bool EditMode
        {
            get
            {
                return _textOverlayHelper.EditMode;
            }
            set
            {
                _textOverlayHelper.EditMode = value;
            }
        }

        /// <summary>
        /// Disposes the component container only on an explicit dispose, never from the finalizer,
        /// then defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #region ITextOverlayClient
        /// <summary>
        /// Replacing the style refits the height, since the font and line spacing determine line
        /// height.
        /// </summary>
        public StyleSettings StyleSettings
        {
            get
            {
                return _styleSettings;
            }
            set
            {
                _styleSettings = value;
                EnsureFullTextVisiblity();
            }
        }

        public Caret Caret
        {
            get
            {
                return _caret;
            }
            set
            {
                _caret = value;
            }
        }

        public TextSelection GetSelection()
        {
            return _textOverlayHelper.GetSelection();
        }

        public TextOverlayClientOptions OperationOptions
        {
            get
            {
                return _textOverlayHelper.OperationOptions;
            }
            set
            {
                _textOverlayHelper.OperationOptions = value;
            }
        }

        /// <summary>
        /// Set by each DrawOnBitmap to the dotted border's top-left. A value written here lasts
        /// only until the next draw.
        /// </summary>
        public PointF CareIndent
        {
            get
            {
                return _careIndent;
            }
            set
            {
                _careIndent = value;
            }
        }
        #endregion

        #region ITextOverlayHelperClient

        void ITextOverlayClient.Invalidate()
        {
            this.Invalidate();
        }

        public FormFieldExtraPieces LastCalculatedPieces { get { return _pieces; } }
        public IPiecesAndValueUpdater PiecesAndValueUpdater { get { return _piecesAndValueUpdater; } }
        /// <summary>
        /// Fixed lower bound of 10x10 reported to the helpers.
        /// </summary>
        public Size MinSize { get { return new Size(10, 10); } }

        /// <summary>
        /// Called after a forced resize. It scrolls the text back to its first line.
        /// </summary>
        public void OnPiecesUpdated()
        {
            _textOverlayHelper.TextDrawManager.FirstVisibleLineIndex = 0;
        }

      
        public ITextOverlayClient TextOverlayClient
        {
            get { return this; }
        }

        #endregion
        public Point GetMousePosition()
        {
            return MousePosition;
        }
        #region exposing

        public IZoomStretchMove ZoomStretchMoveClient
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The setter casts to TextOverlayValue, so any other FormFieldExtraValue type throws
        /// InvalidCastException, while null is stored as is.
        /// </summary>
        public FormFieldExtraValue Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = (TextOverlayValue)value;

            }
        }

        #endregion


        public Control Control
        {
            get
            {
                return this;
            }
        }
    }
}

/*
 * Draws one page tile of a thumbnail strip: a white cell, the page image scaled to fit inside
 * 25-pixel margins, a border, an optional selection highlight and the 1-based page number at the
 * bottom. The image comes from an IFileReader the first time Draw finds a cached thumbnail for the
 * page. A clone of it is kept in _item and reused on later draws until ContentItemIndex changes,
 * which disposes it. TryFitContainer and SetTop place the tile before drawing, and only Dispose()
 * releases the kept clone.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFEditor.PDFViewer.IO;

namespace PDFEditor.PDFViewer.MainView
{
    public class TileThumbnail : ITileThumbnail, IDisposable
    {
        /// <summary>
        /// Height is width times this, so TryFitContainer makes the tile square.
        /// </summary>
        private const double ASPECT_RATIO = 1.0;
        private const int MIN_WIDTH = 150;
        private const int PADDING = 25;

        /// <summary>
        /// Tile bounds in drawing coordinates; the constructor's 150x160 holds until
        /// TryFitContainer resizes it.
        /// </summary>
        private Rectangle _rectange;
        private int _contentItemIndex;
        private Rectangle _thumbnail;
        /// <summary>
        /// Clone of the page's thumbnail, owned by this tile; null until the first Draw that finds
        /// a cached thumbnail, and reset whenever the page index changes.
        /// </summary>
        private GraphicItem _item;

        /// <summary>
        /// -1 matches no page index, so nothing is highlighted until the owner sets a selection.
        /// </summary>
        private int _selectedItemIndex = -1;

        public TileThumbnail()
        {
            _rectange = new Rectangle(0, 0, MIN_WIDTH, 160);
            _thumbnail = new Rectangle(0, 0, 100, 103);
        }

        public Rectangle Rectangle
        {
            get { return _rectange; }
            set { _rectange = value; }
        }

        public int ContentItemIndex
        {
            get { return _contentItemIndex; }
            set
            {
                // Setting the same index keeps the cached image; a new index disposes it so the
                // next Draw fetches the new page.
                if (_contentItemIndex == value)
                {
                    return;
                }

                _contentItemIndex = value;
                if (_item != null)
                {
                    _item.Dispose();
                }
                _item = null;
            }
        }

        public int SelectedItemIndex
        {
            get { return _selectedItemIndex; }
            set { _selectedItemIndex = value; }
        }

        /// <summary>
        /// With no cached thumbnail and queryImages true, the tile stays a blank white cell; with
        /// queryImages false, an empty page frame sized from page 0 is drawn so the layout looks
        /// complete.
        /// </summary>
        public void Draw(Graphics g, IFileReader graphicReader, bool queryImages)
        {
            g.FillRectangle(Brushes.White, _rectange);
            if (graphicReader == null)
            {
                return;
            }

            if (_item == null)
            { // Only once
                // query thumbnail image from thumbnails cache
                if (graphicReader.IsThumbnailAvailable(_contentItemIndex))
                {
                    // The fetched item is disposed at the end of the using block, so a clone is
                    // kept for later draws while the original is drawn this time.
                    using (GraphicItem item = graphicReader.GetThumbnail(_contentItemIndex))
                    {
                        if (item == null)
                        {
                            return;
                        }

                        _item = (GraphicItem)item.Clone();

                        // draw leaf
                        DrawContentItem(g, item, true);
                        DrawContentItemName(g);
                    }
                }
                else
                {   //
                    // No thumbnail for this page yet: while images are being queried, draw nothing more
                    //
                    if (queryImages)
                    {
                        return;
                    }

                    // draw a blank placeholder sized like the first thumbnail
                    if (_contentItemIndex < graphicReader.PageCount)
                    {
                        using (GraphicItem item = graphicReader.GetThumbnail(0))
                        {
                            DrawContentItem(g, item, false);
                            DrawContentItemName(g);
                        }
                    }
                }
            }
            else
            { // draw cached leaves
                DrawContentItem(g, _item, true);
                DrawContentItemName(g);
            }
        }

        private void DrawContentItemName(Graphics g)
        {
            using (Font font = new Font("Arial", 8.0f))
            {
                // The index is 0-based, so page 0 shows as "1"; the n0 format adds group
                // separators, e.g. 1,234.
                string contentItemName = string.Format("{0:n0}", _contentItemIndex + 1);
                using (SolidBrush brush = new SolidBrush(Color.Black))
                {
                    using (StringFormat sf = new StringFormat())
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Far;
                        // Centred horizontally and bottom-aligned, the label sits 2 px above the
                        // tile's bottom edge, inside the bottom padding.
                        Rectangle rect = new Rectangle(_rectange.Location, new Size(_rectange.Width, _rectange.Height - 2));
                        g.DrawString(contentItemName, font, brush, rect, sf);
                    }
                }
            }
        }

        private void DrawContentItem(Graphics g, GraphicItem item, bool drawImage)
        {
            // The image is fitted by the larger of the two scale ratios so it keeps its aspect
            // ratio. For a 150x150 tile and a 600x800 page: the area is 100x100, scaleX is 6,
            // scaleY is 8, scale is 8, the image is 75x100, the left offset is (150-75)/2 = 37 and
            // the top offset is 150-100-25 = 25.
            int maxWidth = _rectange.Width - 50; // 25 px padding at left and 25px - right
            int maxHeight = _rectange.Height - PADDING - PADDING;
            double scaleX = 1.0 * item.FullSize.Width / maxWidth;
            double scaleY = 1.0 * item.FullSize.Height / maxHeight;
            double scale = (scaleY > scaleX) ? scaleY : scaleX;

            Size thumbSize = new Size((int)(1.0 * item.FullSize.Width / scale), (int)(1.0 * item.FullSize.Height / scale));

            int thumbLeft = _rectange.Left + (_rectange.Width - thumbSize.Width) / 2;
            // Images are bottom-aligned: their bottom edge sits PADDING above the tile bottom, so
            // shorter images leave extra space at the top.
            int thumbTop = _rectange.Top + _rectange.Height - thumbSize.Height - PADDING;
            Rectangle imageRect = new Rectangle(new Point(thumbLeft, thumbTop), thumbSize);
            // The highlight frame extends 12 px left, 13 right, 25 above and 24 below the image;
            // in the example above it is 100x149 and starts at the tile's top edge.
            Rectangle pageRect = new Rectangle(imageRect.Left - 12, imageRect.Top - PADDING, imageRect.Width + PADDING, imageRect.Height + PADDING + PADDING - 1);

            // The highlight appears only when SelectedItemIndex equals this tile's page index; the
            // image border below is drawn in both cases.
            if (_contentItemIndex == _selectedItemIndex)
            {
                // draw selection rect, background and border
                using (LinearGradientBrush brush = new LinearGradientBrush(pageRect, Color.FromArgb(224, 227, 230), Color.White, LinearGradientMode.Vertical))
                {
                    using (Pen pen = new Pen(Color.FromArgb(213, 215, 216)))
                    {
                        g.FillRectangle(brush, pageRect);
                        g.DrawRectangle(pen, pageRect);
                    }
                }
            }

            if (drawImage)
            {
                g.DrawImage(item.Image, imageRect);
            }
            else
            {
                using (Brush brush = new SolidBrush(Color.White))
                {
                    g.FillRectangle(brush, imageRect);
                }
            }

            // draw image border
            using (Pen pen = new Pen(Color.FromArgb(165, 168, 172)))
            {
                g.DrawRectangle(pen, imageRect);
            }
        }

        public void TryFitContainer(Size containerSize, Size scrollbarsSize)
        {
            // Containers wider than the minimum give the tile their width less the scrollbar;
            // narrower ones keep 150 px, so the tile can overhang.
            if (containerSize.Width > MIN_WIDTH)
            {
                _rectange.Width = containerSize.Width - scrollbarsSize.Width;
            }
            else
            {
                _rectange.Width = MIN_WIDTH;
            }

            _rectange.Height = (int)(ASPECT_RATIO * _rectange.Width);

            // In the first branch this is 0; in the second it can go negative, e.g. container 120
            // and scrollbar 17 give (120-17-150)/2 = -23, spreading the overhang over both sides.
            int left = (containerSize.Width - scrollbarsSize.Width - _rectange.Width) / 2;
            _rectange.Location = new Point(left, _rectange.Top);
        }

        public void SetTop(int top)
        {
            // Only the vertical position changes; width, height and left stay as TryFitContainer
            // set them.
            _rectange.Location = new Point(_rectange.Left, top);
        }

        ~TileThumbnail()
        {
            Dispose(false);
        }

        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so it touches no managed objects and leaves the cached image
        /// alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_item != null)
                {
                    _item.Dispose();
                    _item = null;
                }
            }
        }
        #endregion
    }
}

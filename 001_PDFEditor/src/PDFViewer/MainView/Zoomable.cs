/*
 * Describes a rectangle by its unzoomed width, height and top-left offset, plus a fixed origin
 * that does not scale. GetDrawingRectangle scales the size and offset by the zoom and adds the
 * fixed origin. With X=5, Y=7, left 10, top 20, width 200, height 300 and zoom 1.5, it gives (20,
 * 37, 300, 450). The static helpers convert points between zoom levels, and every result is
 * truncated to int.
 */
using System;
using System.Drawing;

namespace PDFEditor.PDFViewer.MainView
{
    public class Zoomable
    {
        private double _originalWidth;
        private double _originalHeight;

        private double _originalLeft;
        private double _originalTop;
        private int _originalX;
        private int _originalY;
        private object _reference;

        public double OriginalHeight
        {
            get { return _originalHeight; }
        }

        public double OriginalLeft
        {
            get { return _originalLeft; }
        }

        public double OriginalTop
        {
            get { return _originalTop; }
        }

        public int OriginalX
        {
            get { return _originalX; }

        }

        public int OriginalY
        {
            get { return _originalY; }

        }

        /// <summary>
        /// Truncated to int, while OriginalHeight stays a double.
        /// </summary>
        public int OriginalWidth
        {
            get { return (int)_originalWidth; }
        }

        public Zoomable(int originalX, int originalY, double originalWidth, double originalHeight, double originalLeft, double originalTop)
        {
            _originalWidth = originalWidth;
            _originalHeight = originalHeight;
            _originalX = originalX;
            _originalY = originalY;
            _originalLeft = originalLeft;
            _originalTop = originalTop;
        }

        public Size GetSizeForZoom(double zoomLevel)
        {
            return new Size(
                    (int)(_originalWidth * zoomLevel),
                    (int)(_originalHeight * zoomLevel));
        }
        public Point GetTLForZoom(double zoomLevel)
        {
            return new Point(
                    (int)(_originalLeft * zoomLevel),
                    (int)(_originalTop * zoomLevel));

        }

        /// <summary>
        /// Converts a zoomed point back to zoom 1 by dividing by the current zoom.
        /// </summary>
        public static Point DeZoomTL(double left, double top, double currentZoomLevel)
        {
            double leftR = left / currentZoomLevel;
            double topR = top / currentZoomLevel;
            return new Point((int)leftR, (int)topR);
        }

        public static Point ZoomTL(double left, double top, double nextZoomLevel)
        {
            double leftR = left * nextZoomLevel;
            double topR = top * nextZoomLevel;
            return new Point((int)leftR, (int)topR);
        }

        /// <summary>
        /// Multiplies before dividing and truncates only once. Taking 5 from zoom 2 to zoom 3 gives
        /// 7, but DeZoomTL followed by ZoomTL would give 6.
        /// </summary>
        public static Point ChangeTLZoom(double left, double top, double currentZoomLevel, double nextZoomLevel)
        {
            double leftR = left * nextZoomLevel / currentZoomLevel;
            double topR = top * nextZoomLevel / currentZoomLevel;
            return new Point((int)leftR, (int)topR);
        }

        public Rectangle GetDrawingRectangle(double zoomLevel)
        {
            Size sz = GetSizeForZoom(zoomLevel);
            Point tl = GetTLForZoom(zoomLevel);
            return new Rectangle(
                                    _originalX + tl.X,
                                    _originalY + tl.Y,
                                    sz.Width, sz.Height);
        }

        /// <summary>
        /// Moves the fixed origin, which GetDrawingRectangle adds without scaling.
        /// </summary>
        public void PlaceFixedAt(int originalX, int originalY)
        {
            _originalX = originalX;
            _originalY = originalY;
        }

        /// <summary>
        /// Sets the unzoomed offset that GetTLForZoom scales.
        /// </summary>
        public void PlaceRelativeAt(int originalLeft, int originalTop)
        {
            _originalLeft = originalLeft;
            _originalTop = originalTop;
        }

        public void SetFullSize(double originalWidth, double originalHeight)
        {
            _originalWidth = originalWidth;
            _originalHeight = originalHeight;
        }
        /// <summary>
        /// Caller-supplied object carried along with the rectangle; the code here never reads it.
        /// </summary>
        public Object Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

    }


}

// Stands in for the commercial O2S.Components.PDF4NET library: drawing images, text and filled rectangles onto a page
// through PDFsharp's XGraphics. Only the members the editor calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using O2S.Components.PDF4NET.Graphics.Fonts;
using PdfSharp.Drawing;

namespace O2S.Components.PDF4NET.Graphics
{
    /// <summary>An RGB colour; transparency is set on the canvas.</summary>
    public class PDFRgbColor
    {
        private readonly System.Drawing.Color _color;

        public PDFRgbColor(System.Drawing.Color color)
        {
            _color = color;
        }

        internal XColor WithOpacity(double opacity)
        {
            return XColor.FromArgb((int)Math.Round(255 * opacity), _color.R, _color.G, _color.B);
        }
    }

    /// <summary>A solid fill.</summary>
    public class PDFBrush
    {
        public PDFBrush(PDFRgbColor color)
        {
            Color = color;
        }

        internal PDFRgbColor Color { get; }
    }

    /// <summary>Only its type is used: callers pass no pen, so text is filled, not outlined.</summary>
    public class PDFPen
    {
    }

    public enum PDFKeepAspectRatio
    {
        /// <summary>The image fills the given width and height exactly.</summary>
        None
    }

    /// <summary>A bitmap, transparency kept.</summary>
    public class PDFImage
    {
        private readonly MemoryStream _png = new MemoryStream();
        private XImage _image;

        public PDFImage(Bitmap bitmap)
        {
            bitmap.Save(_png, ImageFormat.Png);
        }

        internal XImage Image
        {
            get
            {
                if (_image == null)
                {
                    _png.Position = 0;
                    _image = XImage.FromStream(_png);
                }
                return _image;
            }
        }
    }

    /// <summary>
    /// A page's canvas, in the page's shown space (see PDFPage): points from its top-left corner, y going down, angles in
    /// degrees counterclockwise as seen. What is drawn on it is kept until the page takes it.
    /// </summary>
    public class PDFGraphics
    {
        private readonly List<Action<XGraphics>> _drawing = new List<Action<XGraphics>>();
        private double _opacity = 1;

        /// <summary>0 is opaque, 100 invisible; applies to the fills that follow.</summary>
        public void SetTransparency(double percent)
        {
            _opacity = 1 - percent / 100;
        }

        public void DrawRectangle(PDFBrush brush, RectangleF rectangle)
        {
            XBrush fill = new XSolidBrush(brush.Color.WithOpacity(_opacity));
            _drawing.Add(graphics => graphics.DrawRectangle(fill, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height));
        }

        /// <summary>One line of text whose top-left corner is at (x, y).</summary>
        public void DrawText(string text, PDFFontBase font, PDFPen pen, PDFBrush brush, double x, double y)
        {
            if (string.IsNullOrEmpty(text))
                return;
            XFont xFont = font.ToXFont();
            XBrush fill = new XSolidBrush(brush.Color.WithOpacity(_opacity));
            _drawing.Add(graphics => graphics.DrawString(text, xFont, fill, x, y, XStringFormats.TopLeft));
        }

        /// <summary>
        /// Draws the image width by height with its top-left corner at (x, y), turned about that corner by angle degrees
        /// counterclockwise (360 - a for an image turned clockwise by a).
        /// </summary>
        public void DrawImage(PDFImage image, double x, double y, double width, double height, double angle, PDFKeepAspectRatio keepAspectRatio)
        {
            _drawing.Add(graphics =>
            {
                XGraphicsState state = graphics.Save();
                graphics.RotateAtTransform(-angle, new XPoint(x, y));
                graphics.DrawImage(image.Image, x, y, width, height);
                graphics.Restore(state);
            });
        }

        /// <summary>Draws what was drawn on the canvas with the page's graphics, set to the shown space.</summary>
        internal void DrawOn(XGraphics graphics)
        {
            foreach (Action<XGraphics> draw in _drawing)
                draw(graphics);
        }
    }
}

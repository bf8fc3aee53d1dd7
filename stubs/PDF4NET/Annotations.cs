// Stands in for the commercial O2S.Components.PDF4NET library: a rectangle annotation, kept as a plain holder since the
// editor only reads back its rectangle and never adds it to a page.
using System.Drawing;
using O2S.Components.PDF4NET.Graphics;

namespace O2S.Components.PDF4NET.Annotations
{
    public class PDFRectangleAnnotation
    {
        /// <summary>Title and contents are not kept: nothing reads them.</summary>
        public PDFRectangleAnnotation(string title, string contents)
        {
        }

        public RectangleF Rectangle { get; set; }

        public PDFRgbColor Color { get; set; }

        public PDFRgbColor InteriorColor { get; set; }
    }
}

using System.Drawing;
using PDFEditor.PDFViewer.TextOverlay;

namespace PDFEditor.PDFViewer.Maths
{
    /// <summary>
    /// Places the parts of a text overlay in the page.
    /// </summary>
    public class TextOverlayPrintingParameters
    {
        /// <summary>
        /// rectangle is in the overlay's text image at zoom 1; the text image sits at the
        /// overlay's location plus its padding, as the text itself is written.
        /// </summary>
        public static RectangleF GetGlyphRectangleInPage(RectangleF rectangle, TextOverlayValue textOverlay)
        {
            rectangle.Offset(
                textOverlay.UserSelectedLocation.X + textOverlay.InContainerPadding.X,
                textOverlay.UserSelectedLocation.Y + textOverlay.InContainerPadding.Y);
            return rectangle;
        }
    }
}

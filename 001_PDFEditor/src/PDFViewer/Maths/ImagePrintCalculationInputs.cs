using System.Drawing;

namespace PDFEditor.PDFViewer.Maths
{
    /// <summary>
    /// An image overlay as it is drawn on screen at zoom 1: what GetPrintingImageParameters needs
    /// to place it on the page.
    /// </summary>
    public class ImagePrintCalculationInputs
    {
        public Image Image;
        /// <summary>
        /// Clockwise rotation in degrees, as on screen.
        /// </summary>
        public int ImageAngle;
        public int ImageOriginalHeight;
        public int ImageOriginalWidth;
        public double ImageHeightStretchFactor;
        public double ImageWidthStretchFactor;
        /// <summary>
        /// Top-left corner of the overlay's control in the page.
        /// </summary>
        public Point ContainerLocation;
        /// <summary>
        /// Offset of the image's bounding box inside the control.
        /// </summary>
        public PointF InContainerPadding;
    }
}

using System;
using System.Drawing;

namespace PDFEditor.PDFViewer.Maths
{
    /// <summary>
    /// Where an image overlay goes in the page, in page points with the origin at the top left:
    /// the image's own top-left corner, its stretched size, and its rotation about that corner in
    /// degrees counter-clockwise (the screen turns it clockwise in a y-down space).
    /// </summary>
    public class ImagePrintingParameters
    {
        public PointF ImageTLPoint;
        public double ImageWidth;
        public double ImageHeight;
        public double ImageAngle;

        /// <summary>
        /// On screen the stretched image is turned about its centre, and the box that bounds it
        /// sits at ContainerLocation + InContainerPadding.
        /// </summary>
        public static ImagePrintingParameters GetPrintingImageParameters(ImagePrintCalculationInputs inputs)
        {
            double w = inputs.ImageOriginalWidth * inputs.ImageWidthStretchFactor;
            double h = inputs.ImageOriginalHeight * inputs.ImageHeightStretchFactor;
            double angle = Math.PI * inputs.ImageAngle / 180;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);

            double boundingWidth = Math.Abs(cos) * w + Math.Abs(sin) * h;
            double boundingHeight = Math.Abs(sin) * w + Math.Abs(cos) * h;
            double centreX = inputs.ContainerLocation.X + inputs.InContainerPadding.X + boundingWidth / 2;
            double centreY = inputs.ContainerLocation.Y + inputs.InContainerPadding.Y + boundingHeight / 2;

            // The unturned corner (-w/2, -h/2) from the centre, turned clockwise with y down.
            ImagePrintingParameters parameters = new ImagePrintingParameters();
            parameters.ImageTLPoint = new PointF(
                (float)(centreX - w / 2 * cos + h / 2 * sin),
                (float)(centreY - w / 2 * sin - h / 2 * cos));
            parameters.ImageWidth = w;
            parameters.ImageHeight = h;
            parameters.ImageAngle = (360 - inputs.ImageAngle % 360) % 360;
            return parameters;
        }
    }
}

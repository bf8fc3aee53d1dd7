using System;
using System.Drawing;

namespace PDFEditor.PDFViewer.FormFieldExtra
{
    public abstract class FormFieldExtraPiecesAndValueUpdater : IPiecesAndValueUpdater
    {
        /// <summary>
        /// Handle side in pixels at 100% zoom; the half size is kept as a float so centring does
        /// not round at 3.
        /// </summary>
        protected const int DRAG_HANDLE_SIZE = 7;
        protected const float HALF_DRAG_HANDLE_SIZE = 3.5F;

        protected FormFieldExtraPieces _lastCalculatedPieces;

        /// <summary>
        /// The minimum box is three handles wide and high so the handles can never overlap.
        /// Example: zoom 2.0 gives 42x42.
        /// </summary>
        public virtual Size GetMinimumSizeBox(double zoomLevel)
        {
            //this is the total size.
            return new Size(
                (int)(zoomLevel * (DRAG_HANDLE_SIZE * 3)),
                (int)(zoomLevel * (DRAG_HANDLE_SIZE * 3))
                );
        }

        /// <summary>
        /// Centres a handle on (left, top) and scales it with the zoom. Example: left 100, top 50,
        /// zoom 2.0 gives the rectangle (93, 43, 7x2=14, 14).
        /// </summary>
        protected static Rectangle CreateGrabHadle(double left, double top, double zoomLevel)
        {
            double zoomedHalfSize = HALF_DRAG_HANDLE_SIZE * zoomLevel;
            return new Rectangle(
                (int)(left - zoomedHalfSize),
                (int)(top - zoomedHalfSize),
                (int)(2 * zoomedHalfSize),
                (int)(2 * zoomedHalfSize));
        }

        protected static double GetZoomedHalfDragHandleSize(FormFieldExtraValue value)
        {
            return HALF_DRAG_HANDLE_SIZE * value.ZoomLevel;
        }


        /// <summary>
        /// Example: 90 degrees gives PI/2, about 1.5708.
        /// </summary>
        public static double DegreeToRadians(int degrees)
        {
            return (Math.PI * degrees) / 180;
        }

        /// <summary>
        /// Within about 6 degrees of 45, 135 and so on the divisor of the bounding-box solve
        /// (cos²−sin², that is cos 2a) is near 0 and the box says next to nothing of the image's
        /// shape, so the image keeps its own shape (width by height) and is fitted into the box;
        /// elsewhere the solved size stays.
        /// </summary>
        protected static void FitNearHalfRightAngle(Size rotatedBox, double radians, double width, double height, ref double solvedWidth, ref double solvedHeight)
        {
            if (Math.Abs(Math.Cos(2 * radians)) < 0.2)
            {
                double fit = Math.Min(rotatedBox.Width / (Math.Abs(Math.Cos(radians)) * width + Math.Abs(Math.Sin(radians)) * height),
                    rotatedBox.Height / (Math.Abs(Math.Sin(radians)) * width + Math.Abs(Math.Cos(radians)) * height));
                solvedWidth = fit * width;
                solvedHeight = fit * height;
            }
        }

        /// <summary>
        /// Stays null until a derived class assigns it.
        /// </summary>
        public FormFieldExtraPieces LastCalculatedPieces { get { return _lastCalculatedPieces; } }

        public abstract FormFieldExtraPieces ForViewPortSize(FormFieldExtraValue value, Size fullContainerZoomedSize);
        public abstract FormFieldExtraPieces ForForcedResize(FormFieldExtraValue value, Size fullContainerZoomedSize);
        public abstract FormFieldExtraPieces ForControlInitialization(FormFieldExtraValue value);

        /// <summary>
        /// Only image overlays can be rotated; a rotation otherwise lays the control out anew.
        /// </summary>
        public virtual FormFieldExtraPieces ForUserRotate(FormFieldExtraValue value)
        {
            return ForControlInitialization(value);
        }

    }//end class

}//end ns

/*
 * Holds a computed layout for an extra field: the sizes of its image at each stage (cut out
 * unzoomed, stretched, rotated, zoomed) and the rectangles of its dotted border and eight grab
 * handles. Instances are returned by the updater's ForViewPortSize, ForForcedResize,
 * ForControlInitialization and ForUserRotate methods and kept as its LastCalculatedPieces. The
 * class only stores these values and computes none of them. Its one helper,
 * CreateCenteredRectangle, builds a rectangle from a centre point.
 */
using System.Drawing;

namespace PDFEditor.PDFViewer.FormFieldExtra
{
    public class FormFieldExtraPieces
    {
        protected Size _unzoomedUnstretchedOriginalImage;//original size cut out of the image AFTER all rotations, it is valid for 100% zoomed result!
        protected Size _unzoomedStretchedImage;//the size of the stretch of that cut something!Real image size of extra deisered control, IN PAGE container.
        protected Size _unzoomedStretchedRotatationImage;//to calclulate rotation display
        /// <summary>
        /// Zoomed counterpart of the stretched image size above.
        /// </summary>
        protected Size _zoomedStretchedImage;
        protected Size _zoomedStretchedRotatationImage;
        /// <summary>
        /// Size of the whole control at the current zoom, alongside the unzoomed size in the next
        /// field.
        /// </summary>
        protected Size _fullControlZoomedSize;
        protected Size _fullControlOriginalSize;

        /// <summary>
        /// Rectangle of the dotted border drawn around a user-added control.
        /// </summary>
        protected Rectangle _dottedBorder;

        /// <summary>
        /// Eight grab-handle rectangles, one per suffix; the updater's CreateGrabHadle builds
        /// squares like these centred on a point, with sides of the drag handle size times the zoom
        /// level.
        /// </summary>
        protected Rectangle _grabResize_N;
        protected Rectangle _grabResize_N_E;
        protected Rectangle _grabResize_E;
        protected Rectangle _grabResize_S_E;
        protected Rectangle _grabResize_S;
        protected Rectangle _grabResize_S_W;
        protected Rectangle _grabResize_W;
        protected Rectangle _grabResize_N_W;

        #region Properties

        public Size FullControlOriginalSize
        {
            get { return _fullControlOriginalSize; }
            set { _fullControlOriginalSize = value; }
        }

        public Size UnzoomedUnstretchedOriginalImage
        {
            get { return _unzoomedUnstretchedOriginalImage; }
            set { _unzoomedUnstretchedOriginalImage = value; }
        }

        public Size UnzoomedStretchedImage
        {
            get { return _unzoomedStretchedImage; }
            set { _unzoomedStretchedImage = value; }
        }

        public Size UnzoomedStretchedRotatationImage
        {
            get { return _unzoomedStretchedRotatationImage; }
            set { _unzoomedStretchedRotatationImage = value; }
        }

        public Size ZoomedStretchedImage
        {
            get { return _zoomedStretchedImage; }
            set { _zoomedStretchedImage = value; }
        }

        public Size ZoomedStretchedRotatationImage
        {
            get { return _zoomedStretchedRotatationImage; }
            set { _zoomedStretchedRotatationImage = value; }
        }

        public Size FullControlZoomedSize
        {
            get { return _fullControlZoomedSize; }
            set { _fullControlZoomedSize = value; }
        }

        public Rectangle DottedBorder
        {
            get { return _dottedBorder; }
            set { _dottedBorder = value; }
        }

        public Rectangle GrabResize_N
        {
            get { return _grabResize_N; }
            set { _grabResize_N = value; }
        }

        public Rectangle GrabResize_N_E
        {
            get { return _grabResize_N_E; }
            set { _grabResize_N_E = value; }
        }

        public Rectangle GrabResize_E
        {
            get { return _grabResize_E; }
            set { _grabResize_E = value; }
        }

        public Rectangle GrabResize_S_E
        {
            get { return _grabResize_S_E; }
            set { _grabResize_S_E = value; }
        }

        public Rectangle GrabResize_S
        {
            get { return _grabResize_S; }
            set { _grabResize_S = value; }
        }

        public Rectangle GrabResize_S_W
        {
            get { return _grabResize_S_W; }
            set { _grabResize_S_W = value; }
        }

        public Rectangle GrabResize_W
        {
            get { return _grabResize_W; }
            set { _grabResize_W = value; }
        }

        public Rectangle GrabResize_N_W
        {
            get { return _grabResize_N_W; }
            set { _grabResize_N_W = value; }
        }
        #endregion Properties

        /// <summary>
        /// Subtracts half the size from the centre and truncates toward zero. For centre (100, 50)
        /// and size 21 by 10, the result starts at (89, 45) with width 21 and height 10, since 100
        /// - 10.5 = 89.5 truncates to 89. A negative corner such as -3.5 becomes -3, not -4.
        /// </summary>
        public static Rectangle CreateCenteredRectangle(double X, double Y, double fullWidth, double fullHeight)
        {
            return new Rectangle(
                (int)(X - fullWidth / 2), (int)(Y - fullHeight / 2),
                (int)fullWidth, (int)fullHeight);
        }

    }//end class

}//end ns

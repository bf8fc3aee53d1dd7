/*
 * Computes the layout pieces of a rotated, stretched image overlay surrounded by drag handles.
 * Sizes are computed in two directions: from the value's image, stretch factors, angle and zoom
 * when a control is initialized, or backwards from a given container size on viewport changes and
 * forced resizes. Each public entry point then places the dotted border and eight resize grabs and
 * sets the value's InContainerPadding to the unzoomed half handle size. The resulting pieces are
 * also cached in _lastCalculatedPieces.
 */
using System;
using PDFEditor.PDFViewer.FormFieldExtra;
using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextOverlayPiecesAndValueUpdater : FormFieldExtraPiecesAndValueUpdater
    {
        /// <summary>
        /// The minimum box is 21 units square scaled by zoom and truncated; at zoom 2 it is 42 x
        /// 42.
        /// </summary>
        public override Size GetMinimumSizeBox(double zoomLevel)
        {
            return new Size((int)(zoomLevel * 21), (int)(zoomLevel * 21));
        }

        /// <summary>
        /// Keeps the given container size (forced flag true for the grabs) but leaves the value's
        /// stretch factors unchanged, unlike ForForcedResize.
        /// </summary>
        public override FormFieldExtraPieces ForViewPortSize(FormFieldExtraValue myvalue, Size fullContainerZoomedSize)
        {
            TextOverlayValue textOverlayValue = (TextOverlayValue)myvalue;

            double zoomedHalfDragHandleSize = FormFieldExtraPiecesAndValueUpdater.GetZoomedHalfDragHandleSize(textOverlayValue);

            TextOverlayPieces allSizes = PropertiesFromSize(ref fullContainerZoomedSize, textOverlayValue, zoomedHalfDragHandleSize, false);
            CreateGrabsAndBorder(allSizes, textOverlayValue, zoomedHalfDragHandleSize, true);
            textOverlayValue.InContainerPadding = new PointF(TextOverlayPiecesAndValueUpdater.HALF_DRAG_HANDLE_SIZE, TextOverlayPiecesAndValueUpdater.HALF_DRAG_HANDLE_SIZE);
            _lastCalculatedPieces = allSizes;
            return _lastCalculatedPieces;
        }

        /// <summary>
        /// Same as ForViewPortSize except that the recovered image size is written back into the
        /// value's stretch factors.
        /// </summary>
        public override FormFieldExtraPieces ForForcedResize(FormFieldExtraValue myvalue, Size fullContainerZoomedSize)
        {
            TextOverlayValue textOverlayValue = (TextOverlayValue)myvalue;

            double zoomedHalfDragHandleSize = FormFieldExtraPiecesAndValueUpdater.GetZoomedHalfDragHandleSize(textOverlayValue);

            TextOverlayPieces allSizes = PropertiesFromSize(ref fullContainerZoomedSize, textOverlayValue, zoomedHalfDragHandleSize, true);
            CreateGrabsAndBorder(allSizes, textOverlayValue, zoomedHalfDragHandleSize, true);
            textOverlayValue.InContainerPadding = new PointF(TextOverlayPiecesAndValueUpdater.HALF_DRAG_HANDLE_SIZE, TextOverlayPiecesAndValueUpdater.HALF_DRAG_HANDLE_SIZE);
            _lastCalculatedPieces = allSizes;
            return _lastCalculatedPieces;
        }


        /// <summary>
        /// Derives every size from the value's own properties, so the full control size comes from
        /// the image plus handles rather than from a container.
        /// </summary>
        public override FormFieldExtraPieces ForControlInitialization(FormFieldExtraValue myvalue)
        {
            TextOverlayValue textOverlayValue = (TextOverlayValue)myvalue;

            double zoomedHalfDragHandleSize = FormFieldExtraPiecesAndValueUpdater.GetZoomedHalfDragHandleSize(textOverlayValue);

            TextOverlayPieces allSizes = SizesFromProperties(textOverlayValue, zoomedHalfDragHandleSize);
            CreateGrabsAndBorder(allSizes, textOverlayValue, zoomedHalfDragHandleSize, false);
            textOverlayValue.InContainerPadding = new PointF(TextOverlayPiecesAndValueUpdater.HALF_DRAG_HANDLE_SIZE, TextOverlayPiecesAndValueUpdater.HALF_DRAG_HANDLE_SIZE);
            _lastCalculatedPieces = allSizes;

            return _lastCalculatedPieces;
        }


        /// <summary>
        /// The border is inset by the zoomed half handle size on both axes and is as large as the
        /// zoomed rotated image. Grabs sit at its corners and edge midpoints. For example, half
        /// handle 5 and image 100 x 40 give border (5, 5, 100, 40), the N grab at (55, 5) and the
        /// S_E grab at (105, 45).
        /// </summary>
        private static void CreateGrabsAndBorder(TextOverlayPieces pieces,
            TextOverlayValue value, double zoomedHalfDragHandleSize, bool containerResizeForced)
        {

            int imgZoomedWidth = pieces.ZoomedStretchedRotatationImage.Width;
            int imgZoomedHeight = pieces.ZoomedStretchedRotatationImage.Height;

            // Only when the container size is not imposed is the full size rebuilt from the image;
            // with half handle 5 and image 100 x 40 it becomes 110 x 50.
            if (!containerResizeForced)
            {
                pieces.FullControlZoomedSize = new Size((int)(zoomedHalfDragHandleSize * 2 + imgZoomedWidth),
                                                                  (int)(zoomedHalfDragHandleSize * 2 + imgZoomedHeight));
            }

            pieces.DottedBorder = new Rectangle(new Point((int)(zoomedHalfDragHandleSize * 1), (int)(zoomedHalfDragHandleSize * 1)),
                                                          new Size(imgZoomedWidth, imgZoomedHeight));

            pieces.GrabResize_N = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width / 2, pieces.DottedBorder.Top, value.ZoomLevel);
            pieces.GrabResize_N_E = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width, pieces.DottedBorder.Top, value.ZoomLevel);
            pieces.GrabResize_E = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width, pieces.DottedBorder.Top + pieces.DottedBorder.Height / 2, value.ZoomLevel);
            pieces.GrabResize_S_E = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width, pieces.DottedBorder.Top + pieces.DottedBorder.Height, value.ZoomLevel);
            pieces.GrabResize_S = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width / 2, pieces.DottedBorder.Top + pieces.DottedBorder.Height, value.ZoomLevel);
            pieces.GrabResize_S_W = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left, pieces.DottedBorder.Top + pieces.DottedBorder.Height, value.ZoomLevel);
            pieces.GrabResize_W = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left, pieces.DottedBorder.Top + pieces.DottedBorder.Height / 2, value.ZoomLevel);
            pieces.GrabResize_N_W = FormFieldExtraPiecesAndValueUpdater.CreateGrabHadle(pieces.DottedBorder.Left, pieces.DottedBorder.Top, value.ZoomLevel);

            //important for the control setting (manipulating) the container size etc:
            value.FullControlOriginalSize = pieces.FullControlOriginalSize;
        }

    /// <summary>
    /// Builds sizes forward. The stretched size is factor times image size, truncated, and the
    /// rotated size is the axis-aligned bounding box of that rectangle turned by the value's angle.
    /// </summary>
    private static TextOverlayPieces SizesFromProperties(
            TextOverlayValue value,
            double zoomedHalfDragHandleSize)
        {


            int angle = value.Angle;
            double radian = FormFieldExtraPiecesAndValueUpdater.DegreeToRadians(angle);

            TextOverlayPieces allSizes = new TextOverlayPieces();
            allSizes.UnzoomedUnstretchedOriginalImage = new Size(value.Image.Width, value.Image.Height);
            allSizes.UnzoomedStretchedImage = new Size((int)(value.ImageWidthStretchFactor * value.Image.Width),
                                                         (int)(value.ImageHeightStretchFactor * value.Image.Height));

            // The bounding box uses absolute sine and cosine so every quadrant gives positive
            // sizes. At 30 degrees a 100 x 40 image gives 86.6 + 20 = 106 wide and 50 + 34.6 = 84
            // high; at 90 degrees it gives 40 x 100.
            double x = Math.Abs(Math.Cos(radian)) * allSizes.UnzoomedStretchedImage.Width +
                        Math.Abs(Math.Sin(radian)) * allSizes.UnzoomedStretchedImage.Height;

            double y = Math.Abs(Math.Sin(radian)) * allSizes.UnzoomedStretchedImage.Width +
                        Math.Abs(Math.Cos(radian)) * allSizes.UnzoomedStretchedImage.Height;

            allSizes.UnzoomedStretchedRotatationImage = new Size((int)x, (int)y);

            // image zoomed
            allSizes.ZoomedStretchedImage = new Size((int)(value.ZoomLevel * allSizes.UnzoomedStretchedImage.Width),
                                                    (int)(value.ZoomLevel * allSizes.UnzoomedStretchedImage.Height));

            // Zooming uses the untruncated bounding box, so at zoom 2 the 30 degree example gives
            // 213 x 169 rather than twice the truncated 106 x 84.
            double zoomedX = x * value.ZoomLevel;
            double zoomedY = y * value.ZoomLevel;

            allSizes.ZoomedStretchedRotatationImage = new Size((int)zoomedX, (int)zoomedY);

            // This size uses the unzoomed rotated image together with the unzoomed handle size.
            allSizes.FullControlOriginalSize = new Size((int)(HALF_DRAG_HANDLE_SIZE * 2 + allSizes.UnzoomedStretchedRotatationImage.Width),
                                                                  (int)(HALF_DRAG_HANDLE_SIZE * 2 + allSizes.UnzoomedStretchedRotatationImage.Height));




            return allSizes;
        }

        /// <summary>
        /// Works backwards from a zoomed container size. It removes zoom and handles to get the
        /// rotated box, then recovers the unrotated stretched size.
        /// </summary>
        private static TextOverlayPieces PropertiesFromSize(ref Size fullContainerZoomedSize,
            TextOverlayValue value, double zoomedHalfDragHandleSize, bool forceStretch)
        {
            int angle = value.Angle;
            double radian = FormFieldExtraPiecesAndValueUpdater.DegreeToRadians(angle);

            TextOverlayPieces allSizes = new TextOverlayPieces();
            allSizes.FullControlZoomedSize = fullContainerZoomedSize;
            allSizes.FullControlOriginalSize = new Size((int)(allSizes.FullControlZoomedSize.Width / value.ZoomLevel),
                        (int)(allSizes.FullControlZoomedSize.Height / value.ZoomLevel));

            allSizes.ZoomedStretchedRotatationImage = new Size((int)(allSizes.FullControlZoomedSize.Width - zoomedHalfDragHandleSize * 2),
                                                              (int)(allSizes.FullControlZoomedSize.Height - zoomedHalfDragHandleSize * 2));
            allSizes.UnzoomedStretchedRotatationImage = new Size((int)(allSizes.ZoomedStretchedRotatationImage.Width / value.ZoomLevel),
                                                                (int)(allSizes.ZoomedStretchedRotatationImage.Height / value.ZoomLevel));

            // Solves the bounding-box equations backwards to recover the unrotated size. At 45
            // degrees the divisor is 0 and the result is not a finite number. Near 45 degrees
            // small changes give very large values, so there the fit below takes over.
            double x = (allSizes.UnzoomedStretchedRotatationImage.Width * Math.Abs(Math.Cos(radian)) - allSizes.UnzoomedStretchedRotatationImage.Height * Math.Abs(Math.Sin(radian)))
                 / (Math.Abs(Math.Cos(radian)) * Math.Abs(Math.Cos(radian)) - (Math.Abs(Math.Sin(radian)) * Math.Abs(Math.Sin(radian))));

            // From W = cw + sh and H = sw + ch this solves h = (Ws - Hc) / (s² - c²). At 0 degrees
            // it returns W and H unchanged, and at 90 degrees it swaps them.
            double y = (allSizes.UnzoomedStretchedRotatationImage.Width * Math.Abs(Math.Sin(radian)) - allSizes.UnzoomedStretchedRotatationImage.Height * Math.Abs(Math.Cos(radian)))
                 / (Math.Abs(Math.Sin(radian)) * Math.Abs(Math.Sin(radian)) - Math.Abs(Math.Cos(radian)) * Math.Abs(Math.Cos(radian)));

            // x and y go by reference so the fit may replace them. The current stretched image
            // size is passed as the reference size.
            FitNearHalfRightAngle(allSizes.UnzoomedStretchedRotatationImage, radian, value.ImageWidthStretchFactor * value.Image.Width,
                value.ImageHeightStretchFactor * value.Image.Height, ref x, ref y);

            allSizes.UnzoomedStretchedImage = new Size((int)x, (int)y);

            // The new stretch factor is the recovered size over the original image size; for
            // example, a 50-pixel-wide image recovered at 100 pixels gets a width factor of 2.0.
            if (forceStretch)
            {
                double stretchedImageWidth = (1.0 * allSizes.UnzoomedStretchedImage.Width) / value.Image.Width;
                double stretchedImageHeight = (1.0 * allSizes.UnzoomedStretchedImage.Height) / value.Image.Height;

                value.ImageWidthStretchFactor = stretchedImageWidth;
                value.ImageHeightStretchFactor = stretchedImageHeight;
            }

            allSizes.UnzoomedUnstretchedOriginalImage = new Size(value.Image.Width, value.Image.Height);
            allSizes.ZoomedStretchedImage = new Size((int)(value.ZoomLevel * allSizes.UnzoomedStretchedImage.Width),
                                                    (int)(value.ZoomLevel * allSizes.UnzoomedStretchedImage.Height));

            return allSizes;
        }
    }
}

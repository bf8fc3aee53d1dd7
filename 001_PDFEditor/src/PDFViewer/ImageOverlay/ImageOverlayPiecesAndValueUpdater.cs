/*
 * Works out the layout pieces of an image overlay control for four triggers. Control
 * initialization and user rotation derive every size from the value's image, stretch factors,
 * angle and zoom. Viewport sizing and forced resize instead start from a given zoomed container
 * size and work back to the image size, and a forced resize also rewrites the value's stretch
 * factors. Each path then places the dotted image border, the rotate grab and eight resize grabs
 * in CreateGrabsAndBorder, sets InContainerPadding to 17.5 on both axes, and stores the pieces in
 * _lastCalculatedPieces before returning them.
 */
using System;
using System.Drawing;
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.ImageOverlay
{
    public class ImageOverlayPiecesAndValueUpdater : FormFieldExtraPiecesAndValueUpdater
    {
        /// <summary>
        /// The stretch factors are kept and the bounding box is recomputed for the current angle,
        /// so the control grows or shrinks with the rotated image.
        /// </summary>
        public override FormFieldExtraPieces ForUserRotate(FormFieldExtraValue myvalue)
        {
            ImageOverlayValue foValue = (ImageOverlayValue)myvalue;

            double zoomedHalfDragHandleSize = GetZoomedHalfDragHandleSize(foValue);
            ImageOverlayPieces pieces = SizesFromProperties(foValue, zoomedHalfDragHandleSize);
            CreateGrabsAndBorder(pieces, foValue, zoomedHalfDragHandleSize, false);           
           
            foValue.InContainerPadding = new PointF(17.5f, 17.5f);
            
            _lastCalculatedPieces = pieces;
            return _lastCalculatedPieces;
        }

        /// <summary>
        /// The container size is imposed: the image box follows it while the value's stretch
        /// factors stay as they were (forceStretch false), and the border and grabs keep the given
        /// size (containerResizeForced true).
        /// </summary>
        public override FormFieldExtraPieces ForViewPortSize(FormFieldExtraValue myvalue, Size fullContainerZoomedSize)
        {
            ImageOverlayValue foValue = (ImageOverlayValue)myvalue;
            double zoomedHalfDragHandleSize = GetZoomedHalfDragHandleSize(foValue);

            ImageOverlayPieces pieces = PropertiesFromSize(ref fullContainerZoomedSize, foValue, zoomedHalfDragHandleSize,false);           
            CreateGrabsAndBorder(pieces, foValue, zoomedHalfDragHandleSize, true);

            foValue.InContainerPadding = new PointF(17.5f, 17.5f);
           
            _lastCalculatedPieces = pieces;
            return _lastCalculatedPieces;
        }

        /// <summary>
        /// Same as the viewport path except that forceStretch is true, so the size recovered from
        /// the container is written back into the value's stretch factors.
        /// </summary>
        public override FormFieldExtraPieces ForForcedResize(FormFieldExtraValue myvalue, Size fullContainerZoomedSize)
        {
            ImageOverlayValue foValue = (ImageOverlayValue)myvalue;

            double zoomedHalfDragHandleSize = GetZoomedHalfDragHandleSize(foValue);
            ImageOverlayPieces pieces = PropertiesFromSize(ref fullContainerZoomedSize, foValue, zoomedHalfDragHandleSize,true);
            CreateGrabsAndBorder(pieces, foValue, zoomedHalfDragHandleSize, true);

            foValue.InContainerPadding = new PointF(17.5f, 17.5f);
            
            _lastCalculatedPieces = pieces;
            return _lastCalculatedPieces;
        }

        public override FormFieldExtraPieces ForControlInitialization(FormFieldExtraValue myvalue)
        {
            ImageOverlayValue foValue = (ImageOverlayValue)myvalue;

            double zoomedHalfDragHandleSize = GetZoomedHalfDragHandleSize(foValue);
            ImageOverlayPieces pieces = SizesFromProperties(foValue, zoomedHalfDragHandleSize);
            CreateGrabsAndBorder(pieces, foValue, zoomedHalfDragHandleSize, false);

            foValue.InContainerPadding = new PointF(17.5f, 17.5f);

            _lastCalculatedPieces = pieces;
            return _lastCalculatedPieces;
        }

        //Helpers

        private static void CreateGrabsAndBorder(ImageOverlayPieces pieces, ImageOverlayValue value,
            double zoomedHalfDragHandleSize, bool containerResizeForced )
        {
            // Lays the control out around the rotated image box w by h, with 6 half handle sizes
            // of margin in total: 5 on the left and top and 1 on the right and bottom. Example: a
            // half size of 5 and a 200x100 box give a 230x130 control, a border from (25,25) to
            // (225,125) and a 10x10 rotate grab in the top-left corner.
            int w;
            int h;

            w = pieces.ZoomedStretchedRotatationImage.Width;
            h = pieces.ZoomedStretchedRotatationImage.Height;
            
            // After an imposed size, FullControlZoomedSize already holds that size from
            // PropertiesFromSize and is kept.
            if( containerResizeForced == false)
                pieces.FullControlZoomedSize = new Size(
                 (int)(zoomedHalfDragHandleSize * 6 + w),
                 (int)(zoomedHalfDragHandleSize * 6 + h));

            pieces.DottedBorder = new Rectangle(new Point((int)(zoomedHalfDragHandleSize * 5),
                (int)(zoomedHalfDragHandleSize * 5)), new Size(w, h));

            pieces.GrabRotate = new Rectangle(0,0,(int)(zoomedHalfDragHandleSize * 2),(int)(zoomedHalfDragHandleSize * 2));

            // Resize grabs are anchored at the border's four corners and four edge midpoints,
            // clockwise from the top middle. Integer division rounds the midpoints down for odd
            // sizes.
            pieces.GrabResize_N = CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width / 2, pieces.DottedBorder.Top, value.ZoomLevel);

            pieces.GrabResize_N_E = CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width,
                pieces.DottedBorder.Top, value.ZoomLevel);

            pieces.GrabResize_E = CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width,
                pieces.DottedBorder.Top + pieces.DottedBorder.Height / 2, value.ZoomLevel);

            pieces.GrabResize_S_E = CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width,
                pieces.DottedBorder.Top + pieces.DottedBorder.Height, value.ZoomLevel);

            pieces.GrabResize_S = CreateGrabHadle(pieces.DottedBorder.Left + pieces.DottedBorder.Width / 2,
                pieces.DottedBorder.Top + pieces.DottedBorder.Height, value.ZoomLevel);

            pieces.GrabResize_S_W = CreateGrabHadle(pieces.DottedBorder.Left,                
                pieces.DottedBorder.Top + pieces.DottedBorder.Height, value.ZoomLevel);

            pieces.GrabResize_W = CreateGrabHadle(pieces.DottedBorder.Left,
                pieces.DottedBorder.Top + pieces.DottedBorder.Height / 2, value.ZoomLevel);

            pieces.GrabResize_N_W = CreateGrabHadle(pieces.DottedBorder.Left,
                pieces.DottedBorder.Top, value.ZoomLevel);

            // Copies the unzoomed full size into the value, whichever of the two sizing paths
            // filled it.
            value.FullControlOriginalSize = pieces.FullControlOriginalSize;
         
        }

        private static ImageOverlayPieces SizesFromProperties(ImageOverlayValue value,
            double zoomedHalfDragHandleSize)
        {            
            ImageOverlayPieces pieces;                                    
            
            double angle = DegreeToRadians(value.Angle);
                        
            double uw, uh;

            pieces = new ImageOverlayPieces();           
            pieces.UnzoomedUnstretchedOriginalImage = new Size(value.Image.Width, value.Image.Height);            
            // Truncated to int, so a factor of 0.5 on a 301 px image gives 150.
            pieces.UnzoomedStretchedImage = new Size((int)(value.ImageWidthStretchFactor * value.Image.Width), 
                (int)(value.ImageHeightStretchFactor * value.Image.Height));
            // The bounding box of the rotated image. Example: a 100x50 stretched image at 30°
            // (|cos| 0.866, |sin| 0.5) gives uw 111.6 and uh 93.3, stored as 111x93; at 90° the
            // box is 50x100.
            uw = Math.Abs(Math.Cos(angle)) * pieces.UnzoomedStretchedImage.Width + Math.Abs(Math.Sin(angle)) * pieces.UnzoomedStretchedImage.Height;
            uh = Math.Abs(Math.Sin(angle)) * pieces.UnzoomedStretchedImage.Width + Math.Abs(Math.Cos(angle)) * pieces.UnzoomedStretchedImage.Height;
            pieces.UnzoomedStretchedRotatationImage = new Size((int)uw, (int)uh);
            pieces.ZoomedStretchedImage = new Size((int)(value.ZoomLevel * pieces.UnzoomedStretchedImage.Width), 
                (int)(value.ZoomLevel * pieces.UnzoomedStretchedImage.Height));
            // Zooming uses the unrounded doubles, so at zoom 2 the box above becomes 223x186
            // rather than 222x186.
            double w = uw * value.ZoomLevel;
            double h = uh * value.ZoomLevel;
            pieces.ZoomedStretchedRotatationImage = new Size((int)w, (int)h);

            // The unzoomed handle margin with the unzoomed image size, as the size-based path
            // gets by dividing the zoomed size by zoom.
            pieces.FullControlOriginalSize = new Size(
                (int)(HALF_DRAG_HANDLE_SIZE * 6 + pieces.UnzoomedStretchedRotatationImage.Width),
                (int)(HALF_DRAG_HANDLE_SIZE * 6 + pieces.UnzoomedStretchedRotatationImage.Height));

            return pieces;

        }

        /// <summary>
        /// Works backwards from a zoomed container size: divides by zoom for the unzoomed
        /// container, removes the 6-half-size handle margin to get the rotated box, unzooms that
        /// box and recovers the unrotated image size. Example at angle 0, zoom 2, half size 5 and
        /// container 430x230: original 215x115, rotated box 400x200, unzoomed 200x100, and wOver
        /// 200, hOver 100 because cos is 1 and sin is 0.
        /// </summary>
        private static ImageOverlayPieces PropertiesFromSize(ref Size fullContainerZoomedSize, 
            ImageOverlayValue value,double zoomedHalfDragHandleSize, bool forceStretch)
        {
            ImageOverlayPieces pieces;                     
            
            double angle = DegreeToRadians(value.Angle);                        

            pieces = new ImageOverlayPieces();
            pieces.FullControlZoomedSize = fullContainerZoomedSize;
            pieces.FullControlOriginalSize = new Size((int)((1.0 * pieces.FullControlZoomedSize.Width) / value.ZoomLevel),
                (int)((1.0 * pieces.FullControlZoomedSize.Height) / value.ZoomLevel));

            pieces.ZoomedStretchedRotatationImage = new Size((int)(pieces.FullControlZoomedSize.Width - zoomedHalfDragHandleSize * 6),
                (int)(pieces.FullControlZoomedSize.Height - zoomedHalfDragHandleSize * 6));

            pieces.UnzoomedStretchedRotatationImage = new Size(
                (int)(pieces.ZoomedStretchedRotatationImage.Width / value.ZoomLevel),
                (int)(pieces.ZoomedStretchedRotatationImage.Height / value.ZoomLevel));
           
            // Inverts the bounding-box formula from SizesFromProperties by solving the two linear
            // equations for the unrotated width and height. The divisor cos²−sin² is zero at 45°,
            // 135° and so on, so those angles give no usable size; the fit below takes over there.
            double wOver = ((1.0 * pieces.UnzoomedStretchedRotatationImage.Width) *
                Math.Abs(Math.Cos(angle)) - pieces.UnzoomedStretchedRotatationImage.Height * Math.Abs(Math.Sin(angle)))
                        / (Math.Abs(Math.Cos(angle)) * Math.Abs(Math.Cos(angle)) -
                        Math.Abs(Math.Sin(angle)) * Math.Abs(Math.Sin(angle)));

            double hOver = ((1.0 * pieces.UnzoomedStretchedRotatationImage.Width) *
                Math.Abs(Math.Sin(angle)) - pieces.UnzoomedStretchedRotatationImage.Height * Math.Abs(Math.Cos(angle)))
                        / (Math.Abs(Math.Sin(angle)) * Math.Abs(Math.Sin(angle)) -
                        Math.Abs(Math.Cos(angle)) * Math.Abs(Math.Cos(angle)));

            // Receives the box, the angle and the value's current stretched image size, and can
            // replace wOver and hOver through ref.
            FitNearHalfRightAngle(pieces.UnzoomedStretchedRotatationImage, angle, value.ImageWidthStretchFactor * value.Image.Width,
                value.ImageHeightStretchFactor * value.Image.Height, ref wOver, ref hOver);

            pieces.UnzoomedStretchedImage = new Size((int)wOver, (int)hOver);

            // Only a forced resize turns the recovered size into new stretch factors; for example,
            // 150 px over a 300 px image gives 0.5. The factors are computed from the int size, so
            // truncation carries into them.
            if (forceStretch == true)
            {
                double wStretch = (1.0 * pieces.UnzoomedStretchedImage.Width) / value.Image.Width;
                double hStretch = (1.0 * pieces.UnzoomedStretchedImage.Height) / value.Image.Height;

                value.ImageWidthStretchFactor = wStretch;
                value.ImageHeightStretchFactor = hStretch;
            }

            pieces.UnzoomedUnstretchedOriginalImage = new Size(value.Image.Width, value.Image.Height);
            pieces.ZoomedStretchedImage = new Size((int)(value.ZoomLevel * pieces.UnzoomedStretchedImage.Width),
                (int)(value.ZoomLevel * pieces.UnzoomedStretchedImage.Height));

            return pieces;
        }

    }
}

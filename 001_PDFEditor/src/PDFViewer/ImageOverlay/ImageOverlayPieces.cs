/*
 * Layout pieces for the image overlay, adding a rotate grab-handle rectangle to the base set;
 * ForControlInitialization builds the initial layout through a new
 * ImageOverlayPiecesAndValueUpdater and casts the result.
 */
using System.Drawing;

using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.ImageOverlay
{
    public class ImageOverlayPieces : FormFieldExtraPieces
    {
        protected Rectangle _grabRotate;

        public Rectangle GrabRotate
        {
            get
            { return _grabRotate; }
            set { _grabRotate = value; }
        }
        
        public static ImageOverlayPieces ForControlInitialization(ImageOverlayValue value)
        {
            return (ImageOverlayPieces)new ImageOverlayPiecesAndValueUpdater().ForControlInitialization(value);
        }
    }
}

/*
 * Text overlay piece set whose static factory delegates initial layout computation to a fresh
 * updater.
 */
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextOverlayPieces : FormFieldExtraPieces
    {
        public static TextOverlayPieces ForControlInitialization(TextOverlayValue value)
        {
            TextOverlayPiecesAndValueUpdater updater = new TextOverlayPiecesAndValueUpdater();
            return (TextOverlayPieces)updater.ForControlInitialization(value);
        }
    }
}

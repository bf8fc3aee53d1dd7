/*
 * Declares the shared contracts for extra fields that can be moved, resized and rotated on a page.
 * A client implementing IHelperClient exposes its control, mouse position, value, minimum size and
 * an IPiecesAndValueUpdater. The updater turns a FormFieldExtraValue into FormFieldExtraPieces for
 * four cases: user rotation, viewport size, forced resize and control initialization. It also
 * exposes its last result. ExtraFieldCreationParameters bundles the inputs for a new field.
 * EAlterationDirection lists eight compass directions plus None, Rotate and Move.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PDFEditor.PDFViewer.FormFieldExtra
{
    public enum EAlterationDirection
    {
        NW, N, NE, W, E, SW, S, SE, None, Rotate, Move
    }

    public struct ExtraFieldCreationParameters
    {
        public double ZoomLevel;
        public Point Location;
        public double ImageHeightStretchFactor;
        public double ImageWidthStretchFactor;
        public string Textbehind;
        public PDFEditor.PDFViewer.TextOverlay.StyleSettings StyleSettings;
        public int Angle;
        public string FileName;
    }

    public interface IHelperClient
    {
        Control Control { get; }
        Point GetMousePosition();
        FormFieldExtraValue Value {get;set;}
        FormFieldExtraPieces LastCalculatedPieces { get; }
        IPiecesAndValueUpdater PiecesAndValueUpdater { get; }
        void OnPiecesUpdated();
        Size MinSize { get; }
        void SetAlterationMode(EAlterationDirection alteration);
    }

    public interface IPiecesAndValueUpdater
    {
        FormFieldExtraPieces ForUserRotate(FormFieldExtraValue value);
        FormFieldExtraPieces ForViewPortSize(FormFieldExtraValue value, Size fullContainerZoomedSize);
        FormFieldExtraPieces ForForcedResize(FormFieldExtraValue value, Size fullContainerZoomedSize);
        FormFieldExtraPieces ForControlInitialization(FormFieldExtraValue value);
        FormFieldExtraPieces LastCalculatedPieces {get;}
        Size GetMinimumSizeBox(double zoomLevel);
    }

    public interface IZIndexable
    {
        int ZIndex { get; set; }
    }
}

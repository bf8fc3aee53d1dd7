using System;
using System.Windows.Forms;
using System.Drawing;
using PDFEditor.PDFViewer.FormFieldExtra;

namespace PDFEditor.PDFViewer.TextOverlay
{
    /// <summary>
    /// Caret location both by visual line and by index into the underlying text.
    /// </summary>
    public struct CaretOption
    {
        public int CharsInLine;
        public int InLinePosition;
        public int CurentLine;
        /// <summary>
        /// Index into the full text, as against InLinePosition within the wrapped line.
        /// </summary>
        public int InTextBehindPosition;
    }

    public enum ETextOperation
    {
        Nothing,
        DeleteBefore,
        DeleteAfter,
        PasteText,
        DeleteSelection
    }

    public interface ICaretPositionManager
    {
        ITextBehindManager TextBehindManager { get; set;}
        Caret Caret { get;}
        TextSelection Selection { get;}

        void NavigateToTextOrigin(bool selecting);

        void NavigateToTextEnd(bool selecting);

        void NavigateToLineOrigin(bool selecting);

        void NavigateToLineEnd(bool selecting);

        void NavigateToPrevLine(bool selecting);

        void NavigateToNextLine(bool selecting);

        void NavigateToPrevChar(bool selecting);

        void NavigateToNextChar(bool selecting);

        /// <summary>
        /// textOperation tells how the text changed, so the caret can move by the right amount from
        /// previousCaret.
        /// </summary>
        void UpdateCaret(int inTextBehindPosition, Caret previousCaret, ETextOperation textOperation, bool isSelectionStop = false);

        /// <summary>
        /// Coordinates are in control space; selecting extends the selection instead of only moving
        /// the caret.
        /// </summary>
        void NavigateToCursor(float X, float Y, bool selecting);

        void UpdateCaret();
        event EventHandler CaretPositionUpdated;
    }

    public interface ITextBehindManager
    {
        ICaretPositionManager CaretPositionManager { get; set;}
        ITextOverlayClient TextOverlayClient { get; set;}

        void PasteText(string text, TextSelection currentSelection);
        void DeleteSelection(TextSelection currentSelection);
        /// <summary>
        /// Deletes the character before the caret, or the selection if there is one.
        /// </summary>
        void DeleteCharBegind(TextSelection currentSelection);
        void DeleteCharAhead(TextSelection currentSelection);
        string GetSelectionText(TextSelection currentSelection);
    }

    public interface ITextDrawManager
    {
        ITextOverlayClient TextOverlayClient { get; set;}

        /// <summary>
        /// Horizontal offset of the text from the control edge.
        /// </summary>
        float GetTextDrawingIndent();
        

        /// <summary>
        /// Index of the first line drawn; changing it scrolls the text and raises FirstLineChanged.
        /// </summary>
        int FirstVisibleLineIndex { get; set;}

        int GetVisibleLinesCount();

        /// <summary>
        /// forControl picks on-screen drawing or output for the page.
        /// </summary>
        Image Draw(bool forControl = true);

        float GetTextLineWidth(string textLine);

        float GetLineHeight();

        CaretDisplayPositionOptions GetInDisplayPositions(int inTextBehindPositon);

        /// <summary>
        /// Returns possible in string x position that is closses to desired X user Clicked
        /// </summary>
        int GetMatchOnOtherLine(int lineNo, float width, int prevPos);

        /// <summary>
        /// Clears the cached line wrapping, for example after a change in width or font.
        /// </summary>
        void ResetVirtualLines();

        /// <summary>
        /// bestX picks the closest character when the line is shorter than the requested position.
        /// </summary>
        int GetInTextBehindPosition(int lineNo, int inLinePosition, float bestX);

        string GetFullLine(int lineIndex);

        float GetVerticalPadding();

        float GetDrawingY(int virtualLineIndex);

        event EventHandler FirstLineChanged;

        /// <summary>
        /// Null until the drawing data has been computed.
        /// </summary>
        TextOverlayDrawingData? DrawingData { get;}

        string[] GetAllLinesAsDisplayable();

        void UpdateDrawingData();
    }

    public interface ITextOverlayClient
    {
        /// <summary>
        /// Used for text editing client on test input. 
        /// Gets and sets the position of any blinking/visible caret that is involved.
        /// </summary>
        Caret Caret { get; set;}

        string TextBehind { get; set;}

        /// <summary>
        /// Used for text editing client on test input.
        /// Gets that markers that define the input affected area on the client control. The control utilities this area to draw it self dynamically during time of the increase/deecrease size of the control.
        /// </summary>
        Rectangle TargetRectangle { get;}

        /// <summary>
        /// It is called on operation such as mouse up, on text deletion, when internal initialization is complete and so on. Implies that some settings are changed that require the visual part of the component to be updated and redrawn.
        /// </summary>
        void Invalidate();

        StyleSettings StyleSettings{get;set;}
        TextSelection GetSelection();
        TextOverlayClientOptions OperationOptions { get; set;}
        /// <summary>
        /// Offset added to the caret drawing position.
        /// </summary>
        PointF CareIndent { get;set;}
        bool EditMode { get;set;}
    }

    /// <summary>
    /// Defines the support for zooming,stratching and moving on the client.
    /// </summary>
    public interface IZoomStretchMove
    {
        float Zoom { get; set;}
    }

    public interface ITextOverlayHelperClient
    {
        Control Control { get;}
        ITextOverlayClient TextOverlayClient { get;}
        IZoomStretchMove ZoomStretchMoveClient { get;}
    }
}

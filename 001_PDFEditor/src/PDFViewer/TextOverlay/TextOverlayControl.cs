/*
 * Plain data structs for a text overlay. One holds flags for which edit features are enabled. The
 * drawing snapshot holds a background rectangle and, for each line, a highlight, a selection
 * rectangle and the text with its font, colour, location and GDI indents. As structs they are
 * copied on assignment, but the Lines array is a reference, so copies of TextOverlayDrawingData
 * share the same line array.
 */
using System.Drawing;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public struct TextOverlayClientOptions
    {
        public bool EnableCopyPasteShortcuts;
        public bool EnableTextSelection;
        public bool EnableCopyPasteMenu;
        public bool EnableMouseCaret;
    }

    public struct TextOverlayDrawingData
    {
        public TextOverlayLine[] Lines;
        public TextOverlayBackground Background;
    }

    public struct TextOverlayBackground
    {
        public RectangleF Rectangle;
        public Color Color;
    }

    public struct TextOverlayLine
    {
        public TextOverlayLineHighlight Highlight;
        public TextOverlayLineText Text;
        public TextOverlayLineSelection Selection;
    }

    public struct TextOverlayLineHighlight
    {
        public Color Color;
        public RectangleF Rectangle;
    }

    public struct TextOverlayLineSelection
    {
        public Color Color;
        public RectangleF Rectangle;
    }

    public struct TextOverlayLineText
    {
        public Font Font;
        public string Text;
        public Color ForeColor;

        public PointF Location;

        public float GDILeftIndent;
        public float GDITopIndent;
    }
}

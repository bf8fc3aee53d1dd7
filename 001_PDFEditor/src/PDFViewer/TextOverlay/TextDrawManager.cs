/*
 * Lays out and paints a block of text inside a target rectangle supplied by the client. The
 * client's TextBehind is split at newlines and word-wrapped to the target width using GDI+
 * measurements. The resulting display lines become per-line background, highlight, selection and
 * text rectangles, which Draw renders into a bitmap. The same wrapped lines drive caret mapping
 * both ways: GetInDisplayPositions turns a text index into line, column and x candidates, while
 * GetInTextBehindPosition and GetMatchOnOtherLine turn a line and an x back into indexes. The
 * wrapped lines and the text indent are cached in shared fields that ResetVirtualLines clears;
 * Draw and UpdateDrawingData both start with it, so one of these three must run after the client's
 * text, font or size changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.TextOverlay {
    public class TextDrawManager : ITextDrawManager {
        #region Fields

        /// <summary>
        /// Cache of the wrapped display lines built by GetAllLines; null means stale, and while it
        /// is null the indent is measured again on each request instead of being read from
        /// _textDrawingIndent.
        /// </summary>
        String[] _lines;
        ITextOverlayClient _textOverlayClient;
        /// <summary>
        /// Index of the wrapped line shown at the top; changing it invalidates nothing, so the new
        /// value takes effect only on the next Draw or UpdateDrawingData.
        /// </summary>
        int _firstVisibleLineIndex;
        /// <summary>
        /// Number of whole lines that fit the target height; -1 marks it as not yet computed and is
        /// what ResetVirtualLines sets.
        /// </summary>
        int _visibleLinesCount;
        /// <summary>
        /// Half of the padding GDI+ MeasureString adds around a glyph; the indent computation below
        /// shows how it is derived.
        /// </summary>
        float _textDrawingIndent;
        /// <summary>
        /// Last computed layout; the DrawingData getter fills it on first read by running Draw.
        /// </summary>
        TextOverlayDrawingData? _drawingData;
        /// <summary>
        /// An alpha of 120 keeps the selection translucent, which matters because Draw paints the
        /// selection rectangles over text that is already drawn.
        /// </summary>
        Color _selectionColor = Color.FromArgb(120, 100, 149, 237);

        #endregion


        #region Constructors (1) 

        public TextDrawManager(ITextOverlayClient textOverlayClient) {
            this._textOverlayClient = textOverlayClient;
        }

        #endregion // Constructors

        #region Properties (8) 

        /// <summary>
        /// Replacing the client leaves the cached lines, indent and drawing data in place, so call
        /// ResetVirtualLines or Draw afterwards.
        /// </summary>
        public ITextOverlayClient TextOverlayClient {
            get {
                return _textOverlayClient;
            }
            set {
                _textOverlayClient = value;
            }
        }


        /// <summary>
        /// The stored indent is returned whenever the line cache is filled. With no cache, the
        /// indent is measured on a scratch bitmap of the target's size and stored, but the line
        /// cache stays empty, so later calls keep measuring until GetAllLines runs.
        /// </summary>
        public float GetTextDrawingIndent() {
            if (_lines != null) {
                return _textDrawingIndent;
            }
            else {
                using (Image image = CreateEmptyBitmap()) {
                    using (Graphics g = Graphics.FromImage(image)) {
                        return GetTextDrawingIndent(g, image.Width);
                    }
                }
            }
        }


        public int FirstVisibleLineIndex {
            get {
                return _firstVisibleLineIndex;
            }
            set {
                _firstVisibleLineIndex = value;
            }
        }


        /// <summary>
        /// Computed lazily after ResetVirtualLines; CalculateDrawingData also recomputes it on
        /// every layout.
        /// </summary>
        public int GetVisibleLinesCount() {
            if (_visibleLinesCount == -1) {
                CalculateVisibleLinesCount();
            }
            return _visibleLinesCount;
        }

        /// <summary>
        /// Rebuilds the layout without rendering, discarding the caches first so the client's
        /// current text and style are used.
        /// </summary>
        public void UpdateDrawingData() {
            ResetVirtualLines();
            using (Image image = CreateEmptyBitmap()) {
                using (Graphics g = Graphics.FromImage(image)) {
                    _drawingData = CalculateDrawingData(g);
                }
            }
        }

        /// <summary>
        /// Paints in this order: background, then for each line its highlight and text, and, only
        /// when forControl is true, the selection on top of the text.
        /// </summary>
        public Image Draw(bool forControl) {
            ResetVirtualLines();
            SolidBrush brushHighlight = null;
            SolidBrush brushSelection = null;
            SolidBrush brushForeColor = null;
            using (Image resultImage = CreateEmptyBitmap()) {
                using (Graphics g = Graphics.FromImage(resultImage)) {
                    _drawingData = CalculateDrawingData(g);
                    var brushBackColor = new SolidBrush(_drawingData.Value.Background.Color);
                    g.FillRectangle(brushBackColor, RectangleFromRectangleF(_drawingData.Value.Background.Rectangle));
                    // With no visible lines in range, only the background is painted.
                    for (int i = 0; i < _drawingData.Value.Lines.Count(); i++) {
                        // Brushes are created once from the first line's colors; every line built
                        // by CalculateLineDrawingData takes the same style highlight, fore color
                        // and selection color, so one set of brushes serves all lines.
                        if (brushHighlight == null) {
                            brushHighlight = new SolidBrush(_drawingData.Value.Lines[i].Highlight.Color);
                        }
                        if (brushSelection == null) {
                            brushSelection = new SolidBrush(_drawingData.Value.Lines[i].Selection.Color);
                        }
                        if (brushForeColor == null) {
                            brushForeColor = new SolidBrush(_drawingData.Value.Lines[i].Text.ForeColor);
                        }
                        g.FillRectangle(brushHighlight, RectangleFromRectangleF(_drawingData.Value.Lines[i].Highlight.Rectangle));
                        // The hint is switched to antialiased grid fitting only when both the
                        // background and the highlight are transparent; otherwise the Graphics
                        // default is kept, and once set the hint stays for the later lines.
                        if (brushHighlight.Color == Color.Transparent && brushBackColor.Color == Color.Transparent) {
                            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        }
                        g.DrawString(_drawingData.Value.Lines[i].Text.Text, _drawingData.Value.Lines[i].Text.Font, brushForeColor, _drawingData.Value.Lines[i].Text.Location);
                        if (forControl) {
                            g.FillRectangle(brushSelection, RectangleFromRectangleF(_drawingData.Value.Lines[i].Selection.Rectangle));
                        }
                    }
                }
                // Raised after each render, whether or not the first visible line has moved.
                if (FirstLineChanged != null)
                {
                    FirstLineChanged(this, EventArgs.Empty);
                }
                // A clone is needed because resultImage is disposed on leaving the using block;
                // the caller owns the returned image.
                return (Image)resultImage.Clone();
            }
        }

        /// <summary>
        /// Measures on a scratch bitmap twice the target width and adds one indent to the measured
        /// width, so a measured width of 80 with an indent of 2 gives 82.
        /// </summary>
        public float GetTextLineWidth(String textLine) {
            using (Image image = new Bitmap(2 * _textOverlayClient.TargetRectangle.Width, _textOverlayClient.TargetRectangle.Height))
            using (Graphics g = Graphics.FromImage(image)) {
                return GetHighlightWidthCorrect(textLine, g, _textOverlayClient.StyleSettings.Font, image.Width) + GetTextDrawingIndent();
            }
        }

        /// <summary>
        /// Ascent plus descent of the font, without any line spacing.
        /// </summary>
        public float GetLineHeight() {
            return TextDrawManager.GetHighlightHeight(_textOverlayClient.StyleSettings.Font);
        }


        public void ResetVirtualLines() {
            _lines = null;
            _visibleLinesCount = -1;
        }

        /// <summary>
        /// Maps a display line, a column and a preferred x back to a character index in TextBehind,
        /// using the cached lines and the indent.
        /// </summary>
        public int GetInTextBehindPosition(int lineNo, int inLinePosition, float bestX)  {
            return TextDrawManager.GetInTextBehindPosition(GetAllLines(), lineNo, inLinePosition, bestX, _textOverlayClient.TextBehind, _textOverlayClient.StyleSettings.HAlign, _textOverlayClient.TargetRectangle.Width, _textOverlayClient.StyleSettings.Font, GetTextDrawingIndent());
        }

        /// <summary>
        /// Returns -1 for a line index outside the cached lines, and 0 for an empty line or when
        /// even the one-character prefix ends right of width.
        /// </summary>
        public int GetMatchOnOtherLine(int lineNo, float width, int prevPos)
        {
            String lineF, lineF2;
            float xLine, xLine2;
            String[] lines = GetAllLines();
            float indentText = GetTextDrawingIndent();
            if (lineNo >= lines.Length)
            {
                return -1;
            }
            if (lineNo < 0)
            {
                return -1;
            }
            // Tries prefix lengths from the full line down to 1 and stops at the first whose caret
            // x is at or left of width. For example, with "abc" where the caret after "ab" is left
            // of width but after "abc" is not, j=0 fails and j=1 returns 2.
            for (int i = lines[lineNo].Length, j = 0; j < i; j++)
            {
                lineF = lines[lineNo].Substring(0, i - j);
                xLine = this.GetCharacterXInLine(lines[lineNo], lineF.Length, indentText, this._textOverlayClient.StyleSettings.HAlign, this._textOverlayClient.TargetRectangle.Width);
                if (xLine <= width)
                {
                    // When the whole line fits, the result is one less than the line's length, not
                    // the length itself.
                    if (j <= 0)
                    {
                        return i - 1;
                    }
                    // Whichever of the comparisons below holds, the value returned is i - j, the
                    // length of the longest fitting prefix.
                    lineF2 = lines[lineNo].Substring(0, (i - j) + 1);
                    xLine2 = this.GetCharacterXInLine(lines[lineNo], lineF2.Length, indentText, this._textOverlayClient.StyleSettings.HAlign, this._textOverlayClient.TargetRectangle.Width);
                    if ((xLine2 - width) > (width - xLine))
                    {
                        return (i - j);
                    }
                    if ((xLine2 - width) < (width - xLine))
                    {
                        return (i - j);
                    }
                    if ((i - j) + 1 == prevPos)
                    {
                        return (i - j);
                    }
                    if ((i - j) == prevPos)
                    {
                        return (i - j);
                    }
                    return (i - j);
                }
            }
            return 0;
        }

        /// <summary>
        /// Indexes the cached array directly, so an index outside it throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string GetFullLine(int lineIndex)
        {
            String[] lines = GetAllLines();
            return lines[lineIndex];
        }

        /// <summary>
        /// Builds up to three caret candidates for a text index: Option1 is always filled, and the
        /// other two only at a wrap boundary.
        /// </summary>
        public CaretDisplayPositionOptions GetInDisplayPositions(int inTextBehindPositon) {
                        // A null text is replaced with an empty string on the client itself, so
                        // this call can change TextBehind.
                        if (string.IsNullOrEmpty(_textOverlayClient.TextBehind)) {
                _textOverlayClient.TextBehind = string.Empty;
            }
            // Positions past the end are clamped: index 10 on a 4-character text becomes 4, so
            // prevPart is the whole text and nextPart is empty.
            if (inTextBehindPositon > _textOverlayClient.TextBehind.Length) {
                inTextBehindPositon = _textOverlayClient.TextBehind.Length;
            }
            var prevPart = _textOverlayClient.TextBehind.Substring(0, inTextBehindPositon);
            var nextPart = _textOverlayClient.TextBehind.Substring(inTextBehindPositon);

            CaretDisplayPosition option1 = new CaretDisplayPosition();
            CaretDisplayPosition option2 = new CaretDisplayPosition();
            CaretDisplayPosition option3 = new CaretDisplayPosition();
            float indentText = GetTextDrawingIndent();

            string tempLine;
            option3.IsOptionAvailable = false;
            option2.IsOptionAvailable = false;
            //get all full lines
            String[] tempLines;
            // Only the text before the caret is wrapped here. Source lines before the caret wrap
            // identically in both wrappings, so the first line where the two differ, or else the
            // last prefix line, is where the caret sits.
            using (Image image = CreateEmptyBitmap()) {
                using (Graphics g = Graphics.FromImage(image)) {
                    tempLines = TextDrawManager.GetAllLines(prevPart, g, _textOverlayClient.StyleSettings.Font, _textOverlayClient.TargetRectangle.Width);
                }
            }
            String[] fullLines = this.GetAllLines();
            int fullLineIndex;
            int inFullLinePosition;
            LocateMyLine(fullLines, tempLines, inTextBehindPositon, out fullLineIndex, out inFullLinePosition);
            option1.VirtualLineIndex = fullLineIndex;
            tempLine = fullLines[option1.VirtualLineIndex];
            option1.CharacterIndexInLine = inFullLinePosition;
            var imageWidth = 2 * this._textOverlayClient.TargetRectangle.Width;
            if (imageWidth < 1) imageWidth = 1;
            // One font height is enough for horizontal measurement. The width is doubled and kept
            // at least 1 because Bitmap needs positive sizes, and the cloned font is disposed
            // together with the block.
            using (Image image = new Bitmap(imageWidth, _textOverlayClient.StyleSettings.Font.Height))
            using (Graphics graphics = Graphics.FromImage(image))
            using (Font font = (Font)_textOverlayClient.StyleSettings.Font.Clone())  // deep cloning 
            {
                option1.CharacterX = GetCharacterXInLine(fullLines[option1.VirtualLineIndex], option1.CharacterIndexInLine, indentText, _textOverlayClient.StyleSettings.HAlign, _textOverlayClient.TargetRectangle.Width, graphics, font, imageWidth);
                option1.CharsInLine = tempLine.Length;
                // Both newline flags come from the whole text around the index, so all three
                // options carry the same values.
                option1.PrevIsNewLine = prevPart.EndsWith(Environment.NewLine);
                option1.NextIsNewLine = nextPart.StartsWith(Environment.NewLine);

                option1.IsOptionAvailable = true;


                if (tempLine.Length == option1.CharacterIndexInLine && option1.VirtualLineIndex < fullLines.Length - 1) {
                    option2 = new CaretDisplayPosition();
                    option2.VirtualLineIndex = option1.VirtualLineIndex + 1;
                    option2.CharacterIndexInLine = 0;
                    option2.CharacterX = GetCharacterXInLine(fullLines[option2.VirtualLineIndex], option2.CharacterIndexInLine, indentText, _textOverlayClient.StyleSettings.HAlign, _textOverlayClient.TargetRectangle.Width, graphics, font, imageWidth);
                    option2.CharsInLine = fullLines[option2.VirtualLineIndex].Length;
                    option2.PrevIsNewLine = prevPart.EndsWith(Environment.NewLine);
                    option2.NextIsNewLine = nextPart.StartsWith(Environment.NewLine);

                    option2.IsOptionAvailable = true;
                }

                // A caret at column 0 of any line after the first is also offered at the end of
                // the previous line, as Option3.
                if (option1.CharacterIndexInLine == 0 && option1.VirtualLineIndex > 0) {
                    option3 = new CaretDisplayPosition();
                    option3.VirtualLineIndex = option1.VirtualLineIndex - 1;
                    option3.CharacterIndexInLine = fullLines[option3.VirtualLineIndex].Length;
                    option3.CharacterX = GetCharacterXInLine(fullLines[option3.VirtualLineIndex], option3.CharacterIndexInLine, indentText, _textOverlayClient.StyleSettings.HAlign, _textOverlayClient.TargetRectangle.Width, graphics, font, imageWidth);
                    option3.CharsInLine = fullLines[option3.VirtualLineIndex].Length;
                    option3.PrevIsNewLine = prevPart.EndsWith(Environment.NewLine);
                    option3.NextIsNewLine = nextPart.StartsWith(Environment.NewLine);

                    option3.IsOptionAvailable = true;
                }
                return new CaretDisplayPositionOptions() { Option1 = option1, Option2 = option2, Option3 = option3 };
            }
        }

        /// <summary>
        /// The space left in a line slot after the glyph: line spacing times font height, minus
        /// ascent plus descent.
        /// </summary>
        public float GetVerticalPadding() {
            return GetVerticalPadding(_textOverlayClient.StyleSettings.Font, _textOverlayClient.StyleSettings.LineSpacing);
        }


        public float GetDrawingY(int virtualLineIndex) {
            return GetVerticalPadding() + (2 + (virtualLineIndex - this.FirstVisibleLineIndex) * _textOverlayClient.StyleSettings.LineSpacing * _textOverlayClient.StyleSettings.Font.Height);
        }


        /// <summary>
        /// Reading this before any layout runs Draw(false) just to fill the data; the rendered
        /// image is not kept.
        /// </summary>
        public TextOverlayDrawingData? DrawingData {
            get {
                if (!_drawingData.HasValue) {
                    this.Draw(false);
                }
                return _drawingData;
            }
        }


        /// <summary>
        /// Returns the cached array itself, so changes to its elements change the cache.
        /// </summary>
        public string[] GetAllLinesAsDisplayable() {
            return GetAllLines();
        }

        #endregion // Properties

        #region Methods (29) 

        // Private Methods (29) 

        void CalculateVisibleLinesCount()
        {
            // Flooring leaves a partly visible bottom line out of the count: height 100, spacing 2
            // and font height 20 give floor(2.5) = 2.
            _visibleLinesCount = (int)Math.Floor(_textOverlayClient.TargetRectangle.Height / (_textOverlayClient.StyleSettings.LineSpacing * _textOverlayClient.StyleSettings.Font.Height));
        }

        /// <summary>
        /// MeasureString pads its result on both sides. Subtracting the precise character-range
        /// width of "_" and halving the rest gives the padding per side, so 14 measured and 8
        /// precise gives 3, which is also stored in the field.
        /// </summary>
        float GetTextDrawingIndent(Graphics g, float containerWidth) {
            if (_lines != null) {
                return _textDrawingIndent;
            }
            else {
                SizeF stringSize = g.MeasureString("_", _textOverlayClient.StyleSettings.Font);
                float highlightWidth = GetHighlightWidthCorrect("_", g, _textOverlayClient.StyleSettings.Font, containerWidth);
                _textDrawingIndent = (stringSize.Width - highlightWidth) / 2;
                return _textDrawingIndent;
            }
        }

        Rectangle RectangleFromRectangleF(RectangleF rectangle) {
            // The casts truncate toward zero, so 2.7 becomes 2 and -1.5 becomes -1, and fractional
            // parts of the layout are dropped when painting.
            return new Rectangle((int)rectangle.X, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height);
        }

        TextOverlayDrawingData CalculateDrawingData(Graphics g) {
            // Recomputed on each layout so that a changed target height or font is picked up.
            CalculateVisibleLinesCount();
            float indent = GetTextDrawingIndent();
            return CalculateDrawingData(g, _textOverlayClient, _firstVisibleLineIndex, _visibleLinesCount, indent, _selectionColor);
        }

        Image CreateEmptyBitmap() {
            // A zero width or height gives a 1 by 1 bitmap. When the product is non-zero, each
            // side is still raised to 1 if it is below 1, so -5 by -3 (product 15) also ends up as
            // 1 by 1.
            if (_textOverlayClient.TargetRectangle.Width * _textOverlayClient.TargetRectangle.Height != 0) {
                int width = _textOverlayClient.TargetRectangle.Width;
                int height = _textOverlayClient.TargetRectangle.Height;
                if (width < 1) {
                    width = 1;
                }
                if (height < 1) {
                    height = 1;
                }
                return new Bitmap(width, height);
            }
            else {
                return new Bitmap(1, 1);
            }
        }

        float GetCharacterXInLine(string line, int charIndex, float textIndent, HorizontalAlignment hAlign, int containerWidth) {
            // The scratch bitmap is twice the container width and as tall as the target.
            int imageWidth = 2 * containerWidth;
            using (Image image = new Bitmap(imageWidth, _textOverlayClient.TargetRectangle.Height))
            using (Graphics g = Graphics.FromImage(image)) {
                return GetCharacterXInLine(line, charIndex, textIndent, hAlign, containerWidth, g, _textOverlayClient.StyleSettings.Font, imageWidth);
            }
        }

        /// <summary>
        /// Fills _lines on first use; from then on the public indent getter also returns its stored
        /// value instead of measuring.
        /// </summary>
        String[] GetAllLines() {
            if (_lines != null) {
                return _lines;
            }
            else {
                String[] result;
                using (Image image = CreateEmptyBitmap()) {
                    using (Graphics g = Graphics.FromImage(image)) {
                        result = TextDrawManager.GetAllLines(_textOverlayClient.TextBehind, g, _textOverlayClient.StyleSettings.Font, _textOverlayClient.TargetRectangle.Width);
                    }
                }
                _lines = result;
                return _lines;
            }
        }


        // static Methods

        static float GetVerticalPadding(Font font, float lineSpacing) {
            // With line spacing 1.5, font height 20 and a glyph height of 18, the padding is 30 -
            // 18 = 12.
            float highlightHeight = GetHighlightHeight(font);
            float totalLineSpace = lineSpacing * font.Height;
            return totalLineSpace - highlightHeight;
        }

        /// <summary>
        /// Lays out visibleLinesCount slots starting at firstVisibleLineIndex. Slots whose index
        /// has no wrapped line are skipped without moving the y position, so the first existing
        /// line always lands at the top padding.
        /// </summary>
        static TextOverlayDrawingData CalculateDrawingData(Graphics g, ITextOverlayClient textOverlayClient, int firstVisibleLineIndex, int visibleLinesCount, float textIndent, Color selectionColor) {
            int lineIndex = -1;
            TextOverlayDrawingData drawingData = new TextOverlayDrawingData();
            List<TextOverlayLine> lines = new List<TextOverlayLine>();
            drawingData.Background = new TextOverlayBackground();
            drawingData.Background.Color = textOverlayClient.StyleSettings.Background;
            drawingData.Background.Rectangle = new RectangleF(0, 0, textOverlayClient.TargetRectangle.Width, textOverlayClient.TargetRectangle.Height);
            // The first line starts one vertical padding below the top; x is set per line from the
            // alignment.
            PointF location = new PointF(0f, GetVerticalPadding(textOverlayClient.StyleSettings.Font, textOverlayClient.StyleSettings.LineSpacing));
            float highlightHeight;
            TextSelection selection = textOverlayClient.GetSelection();
            highlightHeight = GetHighlightHeight(textOverlayClient.StyleSettings.Font);
            // Wraps the text again with this Graphics instead of reading the instance cache, so
            // this layout never depends on _lines.
            string[] textLines = GetAllLines(textOverlayClient.TextBehind, g, textOverlayClient.StyleSettings.Font, textOverlayClient.TargetRectangle.Width);
            for (int index = 0; index < visibleLinesCount; ++index) {
                lineIndex = firstVisibleLineIndex + index;
                if (lineIndex >= 0 && lineIndex <= textLines.Count() - 1) {
                    var lineText = textLines[lineIndex];
                    TextOverlayLine line = CalculateLineDrawingData(g, ref location, highlightHeight, selection, lineText, textIndent, lineIndex, textOverlayClient, selectionColor);
                    lines.Add(line);
                }
            }
            drawingData.Lines = lines.ToArray();
            return drawingData;
        }

        /// <summary>
        /// The location is passed by reference and advanced by one line slot (spacing times font
        /// height) per call, which is how CalculateDrawingData stacks the lines.
        /// </summary>
        static TextOverlayLine CalculateLineDrawingData(Graphics g, ref PointF location, float highlightHeight, TextSelection selection, string lineText, float textIndent, int lineIndex, ITextOverlayClient textOverlayClient, Color selectionColor) {

            TextOverlayLine line = new TextOverlayLine();

            float selectionStartPos = 0;
            float selectionStopPos = 0;

            // This width excludes the indent; the highlight and alignment add it back where
            // needed.
            float lineWidth = GetHighlightWidthCorrect(lineText, g, textOverlayClient.StyleSettings.Font, textOverlayClient.TargetRectangle.Width);
            float unindentedTextX = GetUnindentedTextX(textIndent, lineWidth, textOverlayClient.StyleSettings.HAlign, textOverlayClient.TargetRectangle.Width);

            CalculateLineSelectionPosition(selection, ref selectionStartPos, ref selectionStopPos, lineIndex,
                lineWidth, unindentedTextX);

            line = new TextOverlayLine();

            line.Selection = new TextOverlayLineSelection();
            line.Selection.Color = selectionColor;
            line.Selection.Rectangle = new RectangleF(selectionStartPos, location.Y, 
                selectionStopPos - selectionStartPos, highlightHeight);

            line.Highlight = new TextOverlayLineHighlight();
            line.Highlight.Color = textOverlayClient.StyleSettings.Highlight;
            // The highlight box is widened by one indent on each side plus 3, and made 3 taller
            // than the glyph height.
            line.Highlight.Rectangle = new RectangleF(unindentedTextX, location.Y,
                lineWidth + 2 * textIndent + 3, highlightHeight + 3);


            line.Text = new TextOverlayLineText();
            line.Text.Font = textOverlayClient.StyleSettings.Font;

            line.Text.ForeColor = textOverlayClient.StyleSettings.ForeColor;
            line.Text.Text = lineText;
            line.Text.GDILeftIndent = textIndent;
            // The gap between the font's line height and its ascent plus descent.
            line.Text.GDITopIndent = 1 * textOverlayClient.StyleSettings.Font.Height - highlightHeight;
            line.Text.Location = new PointF(unindentedTextX, location.Y);

            location.Y += textOverlayClient.StyleSettings.LineSpacing * textOverlayClient.StyleSettings.Font.Height;

            return line;
        }

        /// <summary>
        /// Results stay 0 and 0, a zero-width rectangle, when there is no selection, the selection
        /// is empty, or this line lies outside it. Lines strictly inside span the whole text width,
        /// and the first and last lines use the carets' x. A selection whose start line comes after
        /// its stop line matches no line.
        /// </summary>
        static void CalculateLineSelectionPosition(TextSelection selection, ref float selectionStartPos, ref float selectionStopPos, 
            int lineIndex, float lineWidth, float unindentedTextX) {

            selectionStartPos = 0;
            selectionStopPos = 0;
            if (selection != null && selection.StartIndex.Option1.InTextBehindPosition != selection.StopIndex.Option1.InTextBehindPosition) {
                if (selection.StartIndex.Option1.CurentLine <= lineIndex && selection.StopIndex.Option1.CurentLine >= lineIndex) {
                    if (selection.StartIndex.Option1.CurentLine == lineIndex && selection.StopIndex.Option1.CurentLine == lineIndex) {
                        selectionStartPos = selection.StartIndex.CaretX;
                        selectionStopPos = selection.StopIndex.CaretX;
                    }
                    else if (selection.StartIndex.Option1.CurentLine == lineIndex) {
                        selectionStartPos = selection.StartIndex.CaretX;
                        selectionStopPos = unindentedTextX + lineWidth;
                    }
                    else if (selection.StopIndex.Option1.CurentLine == lineIndex) {
                        selectionStartPos = unindentedTextX;
                        selectionStopPos = selection.StopIndex.CaretX;
                    }
                    else {
                        selectionStartPos = unindentedTextX;
                        selectionStopPos = unindentedTextX + lineWidth;
                    }
                }
            }
        }

        /// <summary>
        /// With container 200, width 100 and indent 2: center gives 48, left gives 2 and right
        /// gives 94. Any other alignment value leaves 0.
        /// </summary>
        static float GetUnindentedTextX(float textIndent, float width, HorizontalAlignment hAlign, int containerWidth) {
            float unindentedTextX = 0;
            switch (hAlign) {
                case HorizontalAlignment.Center:
                    unindentedTextX = (containerWidth - width )/ 2 - textIndent;
                    break;
                case HorizontalAlignment.Left:
                    unindentedTextX = 1 * textIndent;
                    break;
                case HorizontalAlignment.Right:
                    unindentedTextX = containerWidth - width - 3 * textIndent;
                    break;
            }
            return unindentedTextX;
        }

        static void LocateMyLine(String[] fullLine, String[] lines, int inTextBehindPositon, out int fullLineIndex, out int inFullLinePosition) {
            String test = string.Empty;
            int foundLine = -1;
            for (int i = 0; i < lines.Length; i++) {
                if (lines[i] == fullLine[i])
                {
                    foundLine = i;
                    continue;
                }
                else
                {
                    if (fullLine[i].StartsWith(lines[i]))
                    {
                        fullLineIndex = i;
                        inFullLinePosition = lines[i].Length;
                        return;
                    }
                    test = lines[i].Substring(fullLine[i].Length);
                    fullLineIndex = i+1;
                    inFullLinePosition = test.Length;
                    return;
                }
            }
            // When every prefix line matches, the caret is at the end of the last one. Wrapping
            // always yields at least one line, since an empty text gives one empty line, so
            // foundLine is at least 0 here.
            fullLineIndex = foundLine;
            inFullLinePosition = lines[foundLine].Length;
        }

        static float GetCharacterXInLine(string line, int charIndex, float textIndent, HorizontalAlignment hAlign, int containerWidth, 
            Graphics g, Font font, float imageWidth) {
            // Unlike in CalculateLineDrawingData, the width used for alignment here includes one
            // indent.
            float width = GetHighlightWidthCorrect(line, g, font, imageWidth) + textIndent;
            float charX = GetHighlightWidthCorrect(line.Substring(0, charIndex), g, font, imageWidth) + textIndent;
            float x = 0;

            // With indent 2, container 200, a measured line of 100 (width 102) and a prefix of 30
            // (charX 32): left gives 2 + 32 = 34, center gives 47 + 32 + 2 - 1 = 80, and right
            // gives 92 + 32 + 2 + 2 = 128.
            x = GetUnindentedTextX(textIndent, width, hAlign, containerWidth);
            x += charX;

            if (hAlign != HorizontalAlignment.Left)
            {
                x += textIndent;
            }
            switch (hAlign) {
                case HorizontalAlignment.Center:
                    x += -textIndent / 2;
                    break;
                case HorizontalAlignment.Left:
                    x += 0;
                    break;
                case HorizontalAlignment.Right:
                    x += textIndent;
                    break;
            }

            return x;
        }

        static float GetHighlightWidthCorrect(string line, Graphics g, Font font, float containerInnerWidth) {
            float lineWidth;
            string s = line + "_";  // without the '_' MeasureCharacterRanges fails to measure tabs at the end of the string
            lineWidth = GetHighlightWidthBasic(s, g, font, containerInnerWidth);
            // Subtracting the width of "_" alone removes both the appended character and the +1
            // that each measurement carries. For example, 26 for "ab_" and 9 for "_" gives 17, and
            // an empty line gives 0.
            float UnderscoreWidth = GetHighlightWidthBasic("_", g, font, containerInnerWidth);
            return lineWidth - UnderscoreWidth;
        }

        static float GetHighlightWidthBasic(string line, Graphics g, Font font, float containerInnerWidth) {
            // Measures the whole string as one character range and returns the right edge of its
            // bounds plus one, so any offset of the first glyph from the layout origin is
            // included.
            StringFormat stringFormat = new StringFormat();
            RectangleF layoutRect = new RectangleF(0, 0, 10000, 10000);  // instead of actual container width, use some "always unreachable" value; when the mouse moves past the right container edge
                                                                         // help us to get the length of the rest of the line instead of just the part fitting the container width
            CharacterRange[] characterRanges = { new CharacterRange(0, line.Length) };
            stringFormat.SetMeasurableCharacterRanges(characterRanges);
            var stringRegions = new Region[1];
            stringRegions = g.MeasureCharacterRanges(line, font, layoutRect, stringFormat);
            layoutRect = stringRegions[0].GetBounds(g);
            return layoutRect.Right + 1;
        }



        /// <summary>
        /// Lines are split on Environment.NewLine, which is removed, so separators are not counted
        /// in any line's length; GetInTextBehindPosition adds them back. Empty source lines are
        /// kept as "" so blank lines stay countable: "a", newline, newline, "b" gives "a", "", "b",
        /// and a null or empty text gives one empty line.
        /// </summary>
        static string[] GetAllLines(string text, Graphics g, Font font, float containerInnerWidth)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = string.Empty;
            }
            String[] fullLines = text.Split(new String[] { Environment.NewLine }, StringSplitOptions.None);
            List<String> splitLines = new List<string>();
            foreach (String line in fullLines)
            {

                var pieces = GetLineLines(line, g, font, containerInnerWidth);
                if (pieces.Count() == 0) 
                {
                    splitLines.Add(line);
                }
                else
                {
                    foreach (String splitLine in pieces)
                    {
                        splitLines.Add(splitLine);
                    }
                }
            }
            return splitLines.ToArray();
        }

        /// <summary>
        /// Word-wraps one source line into pieces whose concatenation gives the line back, with
        /// each breaking space left at the end of the earlier piece. An empty line yields no
        /// pieces.
        /// </summary>
        static string[] GetLineLines(string line, Graphics g, Font font, float containerInnerWidth)
        {
            StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
            var list = new List<String>();
            int lineCharsCount = line.ToCharArray().Length;
            int charactersFitted = 0, linesFilled = 0;

            while (0 < lineCharsCount)
            {

                // NoWrap and a box one font height tall make charactersFitted the count that fits
                // on a single row of containerInnerWidth.
                g.MeasureString(line, font, new SizeF(containerInnerWidth, 1 * font.Height), stringFormat, out charactersFitted, out linesFilled);
                if (charactersFitted != lineCharsCount)
                {
                    // If the last character that fits is a space, the cut is made right after it.
                    var subpeace = line.Substring(charactersFitted - 1, 1);
                    if (subpeace == " ")
                    {
                        String part = line.Substring(0, charactersFitted);
                        list.Add(part);
                        line = line.Substring(charactersFitted);
                        lineCharsCount = line.ToCharArray().Length;
                    }
                    else
                    {
                        String fitted = line.Substring(0, charactersFitted);
                        // Otherwise the break goes after the last space inside the fitted part. A
                        // space at index 0 is not used as a break, and with no usable space the
                        // cut falls where the fit ended. For example, "hello world" with 8
                        // characters fitting has its space at 5, giving the piece "hello " and the
                        // remainder "world".
                        int lastInd = fitted.LastIndexOf(' ');
                        if (lastInd > 0)
                        {
                            String part = line.Substring(0, lastInd + 1);
                            list.Add(part);
                            line = line.Substring(lastInd + 1);
                            lineCharsCount = line.ToCharArray().Length;
                        }
                        else
                        {
                            String part = line.Substring(0, charactersFitted);
                            list.Add(part);
                            line = line.Substring(charactersFitted);
                            lineCharsCount = line.ToCharArray().Length;

                        }
                    }
                }
                else
                {
                    list.Add(line);
                    lineCharsCount = 0;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Design units are scaled by Size over em height, so the result is in the font's Size
        /// unit. With em 1000, ascent 800, descent 200 and size 12, this gives 9.6 + 2.4 = 12.
        /// </summary>
        static float GetHighlightHeight(Font font) {
            int ascent = font.FontFamily.GetCellAscent(FontStyle.Regular);
            float ascentSizeInPixels = font.Size * ascent / font.FontFamily.GetEmHeight(FontStyle.Regular);
            int descent = font.FontFamily.GetCellDescent(FontStyle.Regular);
            float descentSizeInPixels = font.Size * descent / font.FontFamily.GetEmHeight(FontStyle.Regular);
            return ascentSizeInPixels + descentSizeInPixels;
        }

        /// <summary>
        /// A negative line gives 0, and a line index greater than the line count gives the text
        /// length.
        /// </summary>
        static int GetInTextBehindPosition(string[] fullLines, int lineNo, int inLinePosition, float bestX, string textBehind, HorizontalAlignment hAlign, int containerWidth, Font font, float textIndent)
        {
            if (lineNo < 0) {
                return 0;
            }
            if (lineNo > fullLines.Count()) {
                return textBehind.Length;
            }

            String testPrevLine = null;
            int prevpos = 0;
            int end = Int16.MaxValue;
            int skipped = 0;
            for (int i = 0; i < lineNo; i++) {
                prevpos += fullLines[i].Length;
                testPrevLine = textBehind.Substring(prevpos + skipped);
                if (testPrevLine.StartsWith(Environment.NewLine)) skipped += Environment.NewLine.Length;
            }
            // Clamped so that the line start never passes the end of the text.
            end = Math.Min(prevpos + skipped, textBehind.Length);
            prevpos = end;
            for (int i = prevpos; i <= end; i++) {
                String restOfText = textBehind.Substring(i);
                if (restOfText.Length == 0) {
                    return TextDrawManager.GetInTextBehindAdjustedPosition(fullLines, lineNo, inLinePosition, bestX, hAlign, containerWidth, font, textIndent, i);
                }
                else {
                    // Control characters other than the newline start are skipped when looking for
                    // the line's first position, but only before it: the display lines keep such
                    // characters, so one that opens the line (a tab, a lone carriage return) is
                    // where it starts.
                    if (i < end && char.IsControl(restOfText[0]) && !restOfText.StartsWith(Environment.NewLine)) {
                        continue;
                    }
                    else {
                        return TextDrawManager.GetInTextBehindAdjustedPosition(fullLines, lineNo, inLinePosition, bestX, hAlign, containerWidth, font, textIndent, i);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Chooses between the index before and after the character at inLinePosition by which
        /// caret x is closer to bestX, with ties going to the later index. For example, x 40
        /// before, 50 after and bestX 46 give 4 &lt;= 6, so the result is i + inLinePosition + 1.
        /// Positions at or past the line end return i + inLinePosition.
        /// </summary>
        private static int GetInTextBehindAdjustedPosition(string[] fullLines, int lineNo, int inLinePosition, float bestX, HorizontalAlignment hAlign, int containerWidth, Font font, float textIndent, int i)
        {
            // Past the last line with a column of -1, the result is one less than the last line's
            // length.
            if (lineNo > 0 && lineNo >= fullLines.Count() && inLinePosition == -1)
            {
                return fullLines[fullLines.Count() - 1].Length - 1;
            }
            if (inLinePosition < fullLines[lineNo].Length)
            {
                float firstX;
                float secondX;
                int imageWidth = 2 * containerWidth;
                if (imageWidth < 1) imageWidth = 1;
                using (Image image = new Bitmap(imageWidth, font.Height))
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    firstX = GetCharacterXInLine(fullLines[lineNo], inLinePosition, textIndent, hAlign, containerWidth, graphics, font, imageWidth);
                    secondX = GetCharacterXInLine(fullLines[lineNo], inLinePosition + 1, textIndent, hAlign, containerWidth, graphics, font, imageWidth);
                }
                if (Math.Abs(secondX - bestX) <= Math.Abs(bestX - firstX))
                {
                    return i + inLinePosition + 1;
                }
                return i + inLinePosition;
            }
            return i + inLinePosition;
        }

        /// <summary>
        /// Raised by Draw at the end of each render.
        /// </summary>
        public event EventHandler FirstLineChanged;
        #endregion // Methods
    }
}

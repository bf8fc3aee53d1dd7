/*
 * Applies edits to the overlay client's flat text. Each edit splits TextBehind into the text
 * before the selection's Start and the text after its Stop, rebuilds the string, stores it back
 * and then calls UpdateCaret with the new caret index, which lays the text out again and moves the
 * caret. Selections are expected with Start <= Stop, as CaretPositionManager.Selection returns
 * them. Both collaborators must be set through the constructor or the properties before editing.
 */
namespace PDFEditor.PDFViewer.TextOverlay
{
    using System;

    public class TextBehindManager : ITextBehindManager
    {
        private ICaretPositionManager _caretPositionManager;

        private ITextOverlayClient _textOverlayClient;

        public TextBehindManager(ITextOverlayClient textOverlayClient, ICaretPositionManager caretPositionManager)
        {
            _textOverlayClient = textOverlayClient;
            _caretPositionManager = caretPositionManager;
        }

        public ICaretPositionManager CaretPositionManager
        {
            get
            { 
                return _caretPositionManager; 
            }

            set 
            { 
                _caretPositionManager = value; 
            }
        }

        public ITextOverlayClient TextOverlayClient
        {
            get
            { 
                return _textOverlayClient; 
            }

            set 
            { 
                _textOverlayClient = value; 
            }
        }

        // if a selection exists delete it
        public void PasteText(string text, TextSelection currentSelection)
        {
            Caret previousCaret = (Caret)_caretPositionManager.Caret.Clone();

            string beforeSelection = GetTextBeforeSelection(currentSelection);
            string afterSelection = GetTextAfterSelection(currentSelection);

            // Tabs are expanded before insertion, so the caret index counts the expanded text:
            // pasting "a\tb" inserts 6 characters and puts the caret at before + 6.
            text = text.Replace("\t", "    ");

            string allText = beforeSelection + text + afterSelection;

            _textOverlayClient.TextBehind = allText;

            // The caret lands just after the inserted text.
            _caretPositionManager.UpdateCaret(beforeSelection.Length + text.Length, previousCaret, ETextOperation.PasteText);
        }

        /// <summary>
        /// When Start equals Stop, the text is rebuilt unchanged. The caret goes to the selection
        /// start.
        /// </summary>
        public void DeleteSelection(TextSelection currentSelection)
        {
            Caret previousCaret = (Caret)_caretPositionManager.Caret.Clone();

            string beforeSelection = GetTextBeforeSelection(currentSelection);
            string afterSelection = GetTextAfterSelection(currentSelection);

            string allText = beforeSelection + afterSelection;

            _textOverlayClient.TextBehind = allText;

            _caretPositionManager.UpdateCaret(beforeSelection.Length, previousCaret, ETextOperation.DeleteSelection);
        }

        /// <summary>
        /// When Start equals Stop, this removes the one character before the caret, or the whole
        /// newline sequence. With "ab\r\n" before the caret, both "\r" and "\n" go and the caret
        /// lands at 2.
        /// </summary>
        public void DeleteCharBegind(TextSelection currentSelection)
        {
            Caret previousCaret = (Caret)_caretPositionManager.Caret.Clone();

            string beforeSelection = GetTextBeforeSelection(currentSelection);
            string afterSelection = GetTextAfterSelection(currentSelection);

            beforeSelection = RemoveLastChars(beforeSelection, 1);
            string allText = beforeSelection + afterSelection;

            _textOverlayClient.TextBehind = allText;

            _caretPositionManager.UpdateCaret(beforeSelection.Length, previousCaret, ETextOperation.DeleteBefore);
        }

        /// <summary>
        /// When Start equals Stop, this removes one character or one newline sequence after the
        /// caret. The caret index stays at Start.
        /// </summary>
        public void DeleteCharAhead(TextSelection currentSelection)
        {
            Caret previousCaret = (Caret)_caretPositionManager.Caret.Clone();

            string beforeSelection = GetTextBeforeSelection(currentSelection);
            string afterSelection = GetTextAfterSelection(currentSelection);

            afterSelection = RemoveFirstChars(afterSelection, 1);
            string allText = beforeSelection + afterSelection;

            _textOverlayClient.TextBehind = allText;

            _caretPositionManager.UpdateCaret(beforeSelection.Length, previousCaret, ETextOperation.DeleteAfter);
        }

        /// <summary>
        /// Returns empty for empty text or a collapsed selection. Otherwise it takes Stop - Start
        /// characters from Start, so Start 3 and Stop 8 on "hello world" give "lo wo".
        /// </summary>
        public string GetSelectionText(TextSelection currentSelection)
        {
            if (string.IsNullOrEmpty(_textOverlayClient.TextBehind))
            {
                return string.Empty;
            }

            if (currentSelection.StartIndex.Option1.InTextBehindPosition == currentSelection.StopIndex.Option1.InTextBehindPosition)
            {
                return string.Empty;
            }

            return _textOverlayClient.TextBehind.Substring(
                        currentSelection.StartIndex.Option1.InTextBehindPosition
                    , currentSelection.StopIndex.Option1.InTextBehindPosition - currentSelection.StartIndex.Option1.InTextBehindPosition);
        }

        /// <summary>
        /// Each pass removes one unit. Empty text stays empty, so a count beyond the length is
        /// absorbed.
        /// </summary>
        private string RemoveFirstChars(string text, int count)
        {
            for (int i = 0; i < count; i++)
            {
                text = RemoveFirstChar(text);
            }

            return text;
        }

        /// <summary>
        /// The newline check comes first, so "\r\n" is removed as one unit rather than leaving "\n"
        /// behind.
        /// </summary>
        private string RemoveFirstChar(string text)
        {
            if (text.StartsWith(Environment.NewLine))
            {
                return text.Substring(Environment.NewLine.Length);
            }

            if (text.Length > 0)
            {
                return text.Substring(1);
            }

            return string.Empty;
        }

        private string RemoveLastChars(string text, int count)
        {
            for (int i = 0; i < count; i++)
            {
                text = RemoveLastChar(text);
            }

            return text;
        }

        /// <summary>
        /// Mirrors RemoveFirstChar at the end of the string, dropping a trailing newline sequence
        /// whole.
        /// </summary>
        private string RemoveLastChar(string text)
        {
            if (text.EndsWith(Environment.NewLine))
            {
                return text.Substring(0, text.Length - Environment.NewLine.Length);
            }

            if (text.Length > 0)
            {
                return text.Substring(0, text.Length - 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Empty text gives empty whatever the indices are. Otherwise Start must lie between 0 and
        /// the text length.
        /// </summary>
        private string GetTextBeforeSelection(TextSelection currentSelection)
        {
            if (string.IsNullOrEmpty(_textOverlayClient.TextBehind))
            {
                return string.Empty;
            }

            return _textOverlayClient.TextBehind.Substring(0, currentSelection.StartIndex.Option1.InTextBehindPosition);
        }

        /// <summary>
        /// Stop must lie between 0 and the text length. The characters of the selection itself fall
        /// outside both halves.
        /// </summary>
        private string GetTextAfterSelection(TextSelection currentSelection)
        {
            if (string.IsNullOrEmpty(_textOverlayClient.TextBehind))
            {
                return string.Empty;
            }

            return _textOverlayClient.TextBehind.Substring(currentSelection.StopIndex.Option1.InTextBehindPosition);
        }
    }
}

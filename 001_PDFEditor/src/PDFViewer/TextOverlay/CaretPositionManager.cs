/*
 * Keeps a text caret and an optional selection in step with a flat text string laid out as wrapped
 * virtual lines. Each navigation method works out a target index into
 * TextOverlayClient.TextBehind, asks the draw manager to map that index to display positions, and
 * CaretFromInTextBehindPosition writes those positions into the shared Caret, scrolls the target
 * line into view, extends the selection and raises CaretPositionUpdated. TextBehindManager must be
 * assigned before navigating, because most paths read the text and redraw the client through it.
 * After an edit, UpdateCaret rebuilds the virtual lines and places the caret again at a given
 * index.
 */
namespace PDFEditor.PDFViewer.TextOverlay
{
    using System;

    public class CaretPositionManager : ICaretPositionManager
    {
        private ITextBehindManager _textBehindManager;

        private ITextDrawManager _textDrawManager;

        private Caret _caret;

        /// <summary>
        /// Null while nothing is being selected. It is created on the first move made with
        /// selecting true and cleared by any move made without it. StartIndex stays at the anchor
        /// and StopIndex follows the caret, so Start may lie after Stop.
        /// </summary>
        private TextSelection _selection;

        public ITextBehindManager TextBehindManager
        {
            get { return _textBehindManager; }
            set { _textBehindManager = value; }
        }

        public CaretPositionManager(ITextDrawManager textDrawManager)
        {
            _textDrawManager = textDrawManager;
            _textDrawManager.FirstLineChanged += _textDrawManager_FirstLineChanged;
            _caret = new Caret();
        }

        void _textDrawManager_FirstLineChanged(object sender, EventArgs e)
        {
        }

        public Caret Caret
        {
            get { return _caret; }
        }

        public TextSelection Selection
        {
            // With no selection this returns an empty selection built on the caret. When the
            // anchor lies after the caret it returns a swapped copy, so for an anchor at 10 and a
            // caret at 4 the result is Start 4, Stop 10. TextBehindManager slices text from Start
            // to Stop, so the order matters there.
            get
            {
                if (_selection == null)
                {
                    return new TextSelection(_caret);
                }
                else
                {
                    if (_selection.StartIndex.Option1.InTextBehindPosition > _selection.StopIndex.Option1.InTextBehindPosition)
                    {
                        return new TextSelection(_selection.StopIndex) { StopIndex = _selection.StartIndex };
                    }

                    return _selection;
                }
            }
        }

        /// <summary>
        /// Applies one mapped display position to the caret. Option1 always fills the caret's index
        /// fields, and the drawing point comes from either Option1 or Option2. When selecting, the
        /// anchor is captured before the caret moves.
        /// </summary>
        private void CaretFromInTextBehindPosition(CaretDisplayPositionOptions options, bool selecting, bool stayOnEoL)
        {
            if (selecting)
            {
                if (_selection == null)
                {
                    // The anchor is cloned from the caret before it moves, so the selection begins
                    // where the caret was. Both ends get their index from the old line and column.
                    _selection = new TextSelection((Caret)_caret.Clone());
                    _selection.StartIndex.Option1.InTextBehindPosition = _textDrawManager.GetInTextBehindPosition(
                        _caret.Option1.CurentLine, 
                        _caret.Option1.InLinePosition, 
                        0);
                    _selection.StopIndex.Option1.InTextBehindPosition = _textDrawManager.GetInTextBehindPosition(
                        _caret.Option1.CurentLine, 
                        _caret.Option1.InLinePosition, 
                        0);
                }
            }
            else
            {
                _selection = null;
            }

            // Option1's line, column and index are copied even when Option2 ends up being drawn,
            // so later index arithmetic always goes through Option1.
            _caret.Option1.InLinePosition = options.Option1.CharacterIndexInLine;
            _caret.Option1.CurentLine = options.Option1.VirtualLineIndex;
            _caret.Option1.CharsInLine = options.Option1.CharsInLine;
            _caret.Option1.InTextBehindPosition = _textDrawManager.GetInTextBehindPosition(_caret.Option1.CurentLine, _caret.Option1.InLinePosition, 0);
            _caret.NextIsNewLine = options.Option1.NextIsNewLine;
            _caret.PrevIsNewLine = options.Option1.PrevIsNewLine;

            // Option2 is drawn only when the draw manager offers it, the caller did not ask to
            // stay at the end of the line, the line has characters and the next character is not a
            // newline.
            if (options.Option2.IsOptionAvailable && !stayOnEoL && options.Option1.CharsInLine != 0 && !options.Option1.NextIsNewLine)
            {
                _caret.IsOption2 = true;
                _caret.CaretX = options.Option2.CharacterX;
                EnsureLineVisible(options.Option2.VirtualLineIndex);
                _caret.CaretY = _textDrawManager.GetDrawingY(options.Option2.VirtualLineIndex);
                
                // Option2 is replaced on every move, so no alternative from an earlier position
                // survives. In the other branch it is left blank.
                _caret.Option2 = new CaretOption();
                _caret.Option2.CharsInLine = options.Option2.CharsInLine;
                _caret.Option2.CurentLine = options.Option2.VirtualLineIndex;
                _caret.Option2.InLinePosition = options.Option2.CharacterIndexInLine;
                _caret.Option2.InTextBehindPosition = _textDrawManager.GetInTextBehindPosition(_caret.Option2.CurentLine, _caret.Option2.InLinePosition, 0);

                EnsureLineVisible(options.Option2.VirtualLineIndex);
            }
            else
            {
                _caret.IsOption2 = false;
                _caret.CaretX = options.Option1.CharacterX;
                EnsureLineVisible(options.Option1.VirtualLineIndex);
                _caret.CaretY = _textDrawManager.GetDrawingY(options.Option1.VirtualLineIndex);

                _caret.Option2 = new CaretOption();
                EnsureLineVisible(options.Option1.VirtualLineIndex);
            }

            // When text selection is turned off, the selection object still exists but its stop is
            // not moved and nothing is redrawn.
            if (_selection != null && _textBehindManager.TextOverlayClient.OperationOptions.EnableTextSelection)
            {
                _selection.StopIndex = (Caret)_caret.Clone();
                _textBehindManager.TextOverlayClient.Invalidate();
            }

            if (CaretPositionUpdated != null)
            {
                CaretPositionUpdated(this, EventArgs.Empty);
            }
        }

        private void EnsureLineVisible(int virtualLineIndex)
        {
            if (virtualLineIndex <= _textDrawManager.FirstVisibleLineIndex)
            {
                _textDrawManager.FirstVisibleLineIndex = virtualLineIndex;
            }
            else if (virtualLineIndex >= _textDrawManager.FirstVisibleLineIndex + _textDrawManager.GetVisibleLinesCount())
            {
                _textDrawManager.FirstVisibleLineIndex = virtualLineIndex - _textDrawManager.GetVisibleLinesCount() + 1;
            }
            
            _textBehindManager.TextOverlayClient.Invalidate();
        }

        /// <summary>
        /// Returns Option2 when the caret is drawn by it and the caret is not at index 0, otherwise
        /// Option1. Navigation steps start from the returned option.
        /// </summary>
        private CaretOption GetCurrentOption(Caret caret)
        {
            if (_caret.IsOption2 && _caret.Option1.InTextBehindPosition != 0)
            {
                return _caret.Option2;
            }
            else
            {
                return _caret.Option1;
            }
        }

        /// <summary>
        /// This is the common route for every move: the current option goes into the setter, the
        /// setter returns a new index, the draw manager maps that index and the result is applied.
        /// forceEoL is passed on as stayOnEoL.
        /// </summary>
        private void Navigate(bool selecting, bool forceEoL, Func<CaretOption, int> inTextPosSetter)
        {
            var option = this.GetCurrentOption(_caret);

            var newIndexInTextBehind = inTextPosSetter(option);

            CaretDisplayPositionOptions navTo = _textDrawManager.GetInDisplayPositions(newIndexInTextBehind);

            this.CaretFromInTextBehindPosition(navTo, selecting, forceEoL);
        }

        public void NavigateToTextOrigin(bool selecting)
        {
            Navigate(selecting, true, y => 0);
        }

        public void NavigateToTextEnd(bool selecting)
        {
            Navigate(selecting, true, y => _textBehindManager.TextOverlayClient.TextBehind.Length);
        }

        /// <summary>
        /// Returns early at column 0. Otherwise the line start is the index minus the column, so
        /// index 27 at column 7 gives 20.
        /// </summary>
        public void NavigateToLineOrigin(bool selecting)
        {
            var option = this.GetCurrentOption(_caret);
            if (option.InLinePosition == 0)
            {
                return;
            }

            var newIndexInTextBehind = _caret.Option1.InTextBehindPosition - _caret.Option1.InLinePosition;

            Navigate(selecting, false, y => newIndexInTextBehind);
        }

        /// <summary>
        /// The line end is the line start plus CharsInLine, so index 27, column 7 and 12 characters
        /// give 32. If the text up to that point ends with a space and no newline follows, the
        /// target moves back one so the caret sits before the trailing space. The computed index
        /// must lie within TextBehind for Substring.
        /// </summary>
        public void NavigateToLineEnd(bool selecting)
        {
            var option = this.GetCurrentOption(_caret);
            var newIndexInTextBehind = option.InTextBehindPosition - option.InLinePosition + option.CharsInLine;

            if (_textBehindManager.TextOverlayClient.TextBehind.Substring(0, newIndexInTextBehind).EndsWith(" ") &&
                !_textBehindManager.TextOverlayClient.TextBehind.Substring(newIndexInTextBehind).StartsWith(Environment.NewLine))
            {
                newIndexInTextBehind = newIndexInTextBehind - 1;
            }

            Navigate(selecting, true, y => newIndexInTextBehind);
        }

        public void NavigateToPrevLine(bool selecting)
        {
            // On the first virtual line, moving up jumps to the start of the text.
            if (_caret.Option1.CurentLine == 0)
            {
                Navigate(selecting, true, y => 0);
                return;
            }
            
            var option = this.GetCurrentOption(_caret);

            // The draw manager picks the column on the line above from the caret's X and column.
            // The trailing-space step back applies only when that column is the last one of that
            // line, that is when the full line length equals match + 1.
            var match = _textDrawManager.GetMatchOnOtherLine(option.CurentLine - 1, _caret.CaretX, option.InLinePosition);
            int newIndexInTextBehind = _textDrawManager.GetInTextBehindPosition(option.CurentLine - 1, match, _caret.CaretX);

            if (_textBehindManager.TextOverlayClient.TextBehind.Substring(0, newIndexInTextBehind).EndsWith(" ") &&
                !_textBehindManager.TextOverlayClient.TextBehind.Substring(newIndexInTextBehind).StartsWith(Environment.NewLine) && 
                _textDrawManager.GetFullLine(option.CurentLine - 1).Length == match + 1)
            {
                newIndexInTextBehind = newIndexInTextBehind - 1;
            }

            // A match at column 0 passes stayOnEoL false, so the display may use Option2 there.
            // Any other column keeps Option1.
            if (match == 0)
            {
                Navigate(selecting, false, y => newIndexInTextBehind);
            }
            else
            {
                Navigate(selecting, true, y => newIndexInTextBehind);
            }
        }

        public void NavigateToNextLine(bool selecting)
        {
            var option = this.GetCurrentOption(_caret);

            var match = _textDrawManager.GetMatchOnOtherLine(option.CurentLine + 1, _caret.CaretX, option.InLinePosition);

            // A match of -1 is handled by jumping to the end of the text.
            if (match == -1)
            {
                Navigate(selecting, true, y => _textBehindManager.TextOverlayClient.TextBehind.Length);
                return;
            }

            int newIndexInTextBehind = _textDrawManager.GetInTextBehindPosition(option.CurentLine + 1, match, _caret.CaretX);

            if (_textBehindManager.TextOverlayClient.TextBehind.Substring(0, newIndexInTextBehind).EndsWith(" ") &&
                !_textBehindManager.TextOverlayClient.TextBehind.Substring(newIndexInTextBehind).StartsWith(Environment.NewLine) && _textDrawManager.GetFullLine(option.CurentLine + 1).Length == match + 1)
            {
                newIndexInTextBehind = newIndexInTextBehind - 1;
            }

            if (match == 0)
            {
                Navigate(selecting, false, y => newIndexInTextBehind);
            }
            else
            {
                Navigate(selecting, true, y => newIndexInTextBehind);
            }
        }

        public void NavigateToPrevChar(bool selecting)
        {
            // Does nothing at index 0.
            if (_caret.Option1.InTextBehindPosition < 1)
            {
                return;
            }

            // Steps back over the whole Environment.NewLine sequence when one precedes the caret,
            // so the caret never lands between the "\r" and "\n" of "\r\n".
            Navigate(selecting, false, y => y.InTextBehindPosition - (_caret.PrevIsNewLine ? Environment.NewLine.Length : 1));
        }

        public void NavigateToNextChar(bool selecting)
        {
            // Does nothing once the index reaches the text length.
            if (_caret.Option1.InTextBehindPosition > _textBehindManager.TextOverlayClient.TextBehind.Length - 1)
            {
                return;
            }

            Navigate(selecting, false, y => y.InTextBehindPosition + (_caret.NextIsNewLine ? Environment.NewLine.Length : 1));
        }

        /// <summary>
        /// Places the caret at a given index after the text has changed. Passing selecting false
        /// drops any selection.
        /// </summary>
        public void UpdateCaret(int inTextBehindPosition, Caret previousCaret, ETextOperation textOperation, bool isSelectionStop = false)
        {
            switch (textOperation)
            {
                case ETextOperation.Nothing:
                    break;

                case ETextOperation.DeleteBefore:
                    break;

                case ETextOperation.DeleteAfter:
                    break;

                case ETextOperation.PasteText:
                    break;
                case ETextOperation.DeleteSelection:
                    break;
                default:
                    break;
            }

            _caret.Option1.InTextBehindPosition = inTextBehindPosition;

            // The virtual lines are rebuilt from the new text before any mapping, so line
            // positions match the edited string.
            _textDrawManager.ResetVirtualLines();
            var visible = _textDrawManager.GetVisibleLinesCount();
            var options = _textDrawManager.GetInDisplayPositions(_caret.Option1.InTextBehindPosition);

            Navigate(false, true, y => inTextBehindPosition);
        }
        
        /// <summary>
        /// Places the caret again at its own index after a new layout. Any selection is kept, and
        /// its stop follows the caret.
        /// </summary>
        public void UpdateCaret()
        {
            var inTextBehindPosition = _caret.Option1.InTextBehindPosition;

            _textDrawManager.ResetVirtualLines();
            var visible = _textDrawManager.GetVisibleLinesCount();
            var options = _textDrawManager.GetInDisplayPositions(_caret.Option1.InTextBehindPosition);

            var selecting = _selection != null;
            Navigate(selecting, true, y => inTextBehindPosition);
        }

        public void NavigateToCursor(float X, float Y, bool selecting)
        {
            try
            {
                // Line height is font height times spacing, so a Font.Height of 18 with spacing
                // 1.5 gives 27. A Y of 60 gives (60 - 6) / 27 = 2 lines below the first visible
                // line.
                var lineHeight = 
                    _textBehindManager.TextOverlayClient.StyleSettings.Font.Height *
                    _textBehindManager.TextOverlayClient.StyleSettings.LineSpacing;

                int newIndexInLines = (int)((Y - (Y % lineHeight)) / lineHeight) + _textDrawManager.FirstVisibleLineIndex;

                // The column comes from X on the clicked line, and the index comes from that line,
                // column and X.
                var match =  _textDrawManager.GetMatchOnOtherLine(newIndexInLines, X, 0);
                var newIndexInTextBehind = _textDrawManager.GetInTextBehindPosition(newIndexInLines, match, X);
                _caret.Option1.InTextBehindPosition = newIndexInTextBehind;

                var displayPositions = _textDrawManager.GetInDisplayPositions(_caret.Option1.InTextBehindPosition);
                // When the index maps to an Option1 line other than the one clicked and an Option2
                // is offered, stayOnEoL is true. Otherwise it is false, which lets Option2 be
                // drawn.
                if (displayPositions.Option2.IsOptionAvailable && displayPositions.Option1.VirtualLineIndex != newIndexInLines)
                {
                    // WordWrapped
                    this.CaretFromInTextBehindPosition(displayPositions, selecting, true);
                }
                else
                {
                    this.CaretFromInTextBehindPosition(displayPositions, selecting, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raised at the end of every completed caret move, including moves made after edits.
        /// </summary>
        public event EventHandler CaretPositionUpdated;
    }
}

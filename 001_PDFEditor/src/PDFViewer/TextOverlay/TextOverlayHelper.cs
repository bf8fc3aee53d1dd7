/*
 * Connects a WinForms control to a text overlay's editing managers. Key, key-press and mouse
 * events from the client become caret navigation and text edits. A context menu toggles edit mode
 * and offers cut, copy and paste through the clipboard. The constructor wires a draw manager, a
 * caret position manager and a text-behind manager that refer to one another, while the style,
 * caret and text properties pass straight through to the client's text overlay. Keyboard input is
 * ignored outside edit mode, and the caret's text position is kept in unzoomed units and scaled by
 * zoom plus the CareIndent offset whenever it is placed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class TextOverlayHelper : ITextOverlayClient
    {
        /// <summary>
        /// This and the other pass-through properties hold no state here; reads and writes go to
        /// the client's TextOverlayClient, so they reflect whatever the client currently returns.
        /// </summary>
        public StyleSettings StyleSettings
        {
            get
            {
                return _client.TextOverlayClient.StyleSettings;
            }
            set
            {
                _client.TextOverlayClient.StyleSettings = value;
            }
        }
        public Rectangle TargetRectangle
        {
            get
            {
                return _client.TextOverlayClient.TargetRectangle;
            }
        }
        public string TextBehind
        {
            get
            {
                return _client.TextOverlayClient.TextBehind;
            }
            set
            {
                _client.TextOverlayClient.TextBehind = value;
            }
        }
        public Caret Caret
        {
            get
            {
                return _client.TextOverlayClient.Caret;
            }
            set
            {
                _client.TextOverlayClient.Caret = value;
            }
        }
        /// <summary>
        /// The selection is owned by the caret position manager, so this returns that manager's
        /// current selection object.
        /// </summary>
        public TextSelection GetSelection()
        {
            return _caretPositionManager.Selection;
        }
        /// <summary>
        /// Only requests a repaint of the client control; drawing happens in the control's own
        /// paint handling.
        /// </summary>
        public void Invalidate()
        {
            _client.Control.Invalidate();
        }
        private ContextMenuStrip _menuStrip;
        private ToolStripMenuItem _mnuEdit;
        private ToolStripMenuItem _mnuCopy;
        private ToolStripMenuItem _mnuPaste;
        private ToolStripMenuItem _mnuCut;
        private ToolStripSeparator _mnuSeparator1;
        private ITextOverlayHelperClient _client;
        private ITextDrawManager _textDrawManager;
        private Win32CaretManager _caretManager;
        private ITextBehindManager _textBehindManager;
        private ICaretPositionManager _caretPositionManager;
        /// <summary>
        /// Starts true, so a new helper accepts keyboard input and shows the caret as soon as the
        /// control gains focus.
        /// </summary>
        private bool _editMode = true;
        private TextOverlayClientOptions _operationOptions;
        public TextOverlayClientOptions OperationOptions
        {
            get
            {
                return _operationOptions;
            }
            set
            {
                _operationOptions = value;
            }
        }
        private bool _mouseDown = false;
        public PointF CareIndent
        {
            get
            {
                return _client.TextOverlayClient.CareIndent;
            }
            set
            {
                _client.TextOverlayClient.CareIndent = value;
            }
        }
        /// <summary>
        /// Options are set before the menu is built, so the check at the menu step always sees
        /// copy/paste enabled and adds those items.
        /// </summary>
        public TextOverlayHelper(ITextOverlayHelperClient client)
        {
            _operationOptions.EnableCopyPasteShortcuts = true;
            _operationOptions.EnableTextSelection = true;
            _operationOptions.EnableCopyPasteMenu = true;
            _operationOptions.EnableMouseCaret = true;

            // Construction order matters: the caret position manager needs the draw manager, and
            // the text-behind manager needs the caret position manager. The back-reference from
            // caret manager to text-behind manager can only be assigned after both exist.
            _client = client;
            _caretManager = new Win32CaretManager(_client.Control);
            _textDrawManager = new TextDrawManager(_client.TextOverlayClient);
            _caretPositionManager = new CaretPositionManager(_textDrawManager);
            _textBehindManager = new TextBehindManager(_client.TextOverlayClient, _caretPositionManager);
            _caretPositionManager.TextBehindManager = _textBehindManager;

            _menuStrip = new ContextMenuStrip();

            // Each menu item is bound to one handler here; the Edit item's check mark is synced to
            // the mode only when the menu is opened by a right click.
            _mnuEdit = new ToolStripMenuItem("Edit text", null, new EventHandler(OnToggleEditMode));
            _mnuCopy = new ToolStripMenuItem("Copy", null, new EventHandler(OnCopySelection));
            _mnuPaste = new ToolStripMenuItem("Paste", null, new EventHandler(OnPasteSelection));
            _mnuCut = new ToolStripMenuItem("Cut", null, new EventHandler(OnCutSelection));
            _mnuSeparator1 = new ToolStripSeparator();

            _mnuEdit.Checked = false;
            _menuStrip.Items.Add(_mnuEdit);
            if (_operationOptions.EnableCopyPasteMenu)
            {
                _menuStrip.Items.Add(_mnuSeparator1);
                _menuStrip.Items.Add(_mnuCut);
                _menuStrip.Items.Add(_mnuCopy);
                _menuStrip.Items.Add(_mnuPaste);
            }
            // Subscribed before the initial navigation, so any update that navigation raises
            // already moves the Win32 caret through SetCaretPosition.
            _caretPositionManager.CaretPositionUpdated += new EventHandler(_caretPositionManager_CaretPositionUpdated);

            // Moves the caret to the start of the text without extending a selection, then
            // recomputes its coordinates with no text operation.
            _caretPositionManager.NavigateToTextOrigin(false);
            _caretPositionManager.UpdateCaret(_caretPositionManager.Caret.Option1.InTextBehindPosition, _caretPositionManager.Caret, ETextOperation.Nothing, false);
        }
        protected void OnToggleEditMode(object sender, EventArgs e)
        {
            // Toggling also refreshes the menu enablement and creates or destroys the caret to
            // match the new mode.
            _editMode = !_editMode;
            SetUiForEditMode();
        }
        protected void OnCopySelection(object sender, EventArgs e)
        {
            string text = _textBehindManager.GetSelectionText(_caretPositionManager.Selection);

            // Clipboard.SetText throws on a null or empty string, so an empty selection leaves the
            // clipboard untouched.
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }
        }
        protected void OnCutSelection(object sender, EventArgs e)
        {
            string text = _textBehindManager.GetSelectionText(_caretPositionManager.Selection);

            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
                _textBehindManager.DeleteSelection(_caretPositionManager.Selection);
            }
        }
        protected void OnPasteSelection(object sender, EventArgs e)
        {
            // The clipboard text replaces or is inserted at the current selection, and the Win32
            // caret is then moved to the resulting position.
            _textBehindManager.PasteText(Clipboard.GetText(), _caretPositionManager.Selection);
            SetCaretPosition();
        }
        public bool EditMode
        {
            get
            {
                return _editMode;
            }
            set
            {
                _editMode = value;
            }
        }
        /// <summary>
        /// Replacing any manager through these setters does not rewire the others, which keep the
        /// instances passed to them in the constructor.
        /// </summary>
        public ITextDrawManager TextDrawManager
        {
            get
            {
                return _textDrawManager;
            }
            set
            {
                _textDrawManager = value;
            }
        }
        public Win32CaretManager CaretManager
        {
            get
            {
                return _caretManager;
            }
            set
            {
                _caretManager = value;
            }
        }
        public ITextBehindManager TextBehindManager
        {
            get
            {
                return _textBehindManager;
            }
            set
            {
                _textBehindManager = value;
            }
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
        public void OnKeyDown(KeyEventArgs e)
        {
            if (!_editMode)
                return;
            // Marked handled before the switch, so in edit mode every key, including keys with no
            // case below, is swallowed.
            e.Handled = true;
            // The caret position manager doubles as the lock object, so any other code that locks
            // the same instance cannot interleave with a key's navigation or edit.
            lock (_caretPositionManager)
            {
                switch (e.KeyCode)
                {
                    case Keys.Back:
                        // Backspace and Delete act on the selection through the text-behind
                        // manager; Enter inserts Environment.NewLine the same way a paste would.
                        _textBehindManager.DeleteCharBegind(_caretPositionManager.Selection);
                        e.Handled = true;
                        break;
                    case Keys.Return:
                        _textBehindManager.PasteText(Environment.NewLine, _caretPositionManager.Selection);
                        break;
                    case Keys.End:
                        // Control chooses between whole-text and single-line navigation, and the
                        // Shift state is passed on to every navigation call.
                        if (e.Control)
                        {
                            _caretPositionManager.NavigateToTextEnd(e.Shift);
                        }
                        else
                        {
                            _caretPositionManager.NavigateToLineEnd(e.Shift);
                        }
                        break;
                    case Keys.Home:
                        if (e.Control)
                        {
                            _caretPositionManager.NavigateToTextOrigin(e.Shift);
                        }
                        else
                        {
                            _caretPositionManager.NavigateToLineOrigin(e.Shift);
                        }
                        break;
                    case Keys.Left:
                        _caretPositionManager.NavigateToPrevChar(e.Shift);
                        break;
                    case Keys.Right:
                        _caretPositionManager.NavigateToNextChar(e.Shift);
                        SetCaretPosition();
                        break;
                    case Keys.Down:
                        _caretPositionManager.NavigateToNextLine(e.Shift);
                        break;
                    case Keys.Up:
                        _caretPositionManager.NavigateToPrevLine(e.Shift);
                        break;
                    case Keys.Delete:
                        _textBehindManager.DeleteCharAhead(_caretPositionManager.Selection);
                        e.Handled = true;
                        break;
                    case Keys.V:
                        // The clipboard shortcuts need both Control and the options flag; a plain
                        // V, C or X press does nothing here and reaches OnKeyPress as a typed
                        // character.
                        if (e.Control && _operationOptions.EnableCopyPasteShortcuts)
                        {
                            _textBehindManager.PasteText(Clipboard.GetText(), _caretPositionManager.Selection);
                            e.Handled = true;
                        }
                        break;
                    case Keys.C:
                        if (e.Control && _operationOptions.EnableCopyPasteShortcuts)
                        {
                            string text = _textBehindManager.GetSelectionText(_caretPositionManager.Selection);

                            if (!string.IsNullOrEmpty(text))
                            {
                                Clipboard.SetText(text);
                            }
                            e.Handled = true;
                        }
                        break;
                    case Keys.X:
                        if (e.Control && _operationOptions.EnableCopyPasteShortcuts)
                        {
                            string text = _textBehindManager.GetSelectionText(_caretPositionManager.Selection);

                            if (!string.IsNullOrEmpty(text))
                            {
                                Clipboard.SetText(text);
                                _textBehindManager.DeleteSelection(_caretPositionManager.Selection);
                            }
                            e.Handled = true;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// In edit mode this makes the control receive arrow keys and any Shift combination itself
        /// instead of letting WinForms use them for focus navigation; outside edit mode none are
        /// claimed.
        /// </summary>
        public bool IsInputKey(Keys keyData)
        {
            if (!_editMode)
                return false;
            // Any key combined with Shift counts, so Shift+Tab or Shift+Home are also kept by the
            // control.
            if ((keyData & Keys.Shift) == Keys.Shift)
                return true;
            if (keyData == Keys.Shift || keyData == Keys.ShiftKey)
                return true;
            if (keyData == Keys.Up || keyData == Keys.Down)
                return true;
            if (keyData == Keys.Left || keyData == Keys.Right)
                return true;

            return false;
        }
        public void OnKeyUp(KeyEventArgs e)
        {
            if (!_editMode)
                return;
            e.Handled = true;
        }
        /// <summary>
        /// Converting a single char always yields one character, so the length check always passes.
        /// </summary>
        public void OnKeyPress(KeyPressEventArgs e)
        {
            if (!_editMode)
                return;
            string symbol = Convert.ToString(e.KeyChar);

            if (symbol.Length == 1)
            {
                char chr = symbol[0];
                // Only letters, digits, symbols, separators and punctuation are inserted. Control
                // characters such as backspace or carriage return are filtered out because
                // OnKeyDown already handles those keys, so they are not inserted a second time.
                if (char.IsLetterOrDigit(chr) || char.IsSymbol(chr) || char.IsSeparator(chr) || char.IsPunctuation(chr))
                {
                    _textBehindManager.PasteText(chr.ToString(), _caretPositionManager.Selection);
                    SetCaretPosition();
                }
            }
            // The key press is consumed in edit mode even when the character was rejected.
            e.Handled = true;
        }
        /// <summary>
        /// Performs the same caret rebuild as the focused branch of SetUiForEditMode, but without
        /// checking edit mode or focus.
        /// </summary>
        public void RefreshCaret()
        {
            ResetCaret();
            _caretPositionManager.UpdateCaret(_caretPositionManager.Caret.Option1.InTextBehindPosition, _caretPositionManager.Caret, ETextOperation.Nothing, false);
            SetCaretPosition();
            _caretManager.Show();
        }
        public void ResetCaret()
        {
            _caretManager.Destroy();
            // The caret height is the zoomed line height minus two pixels, truncated; for example,
            // zoom 2 and line height 12 give (int)(24 - 2) = 22.
            _caretManager.Create((int)(_client.ZoomStretchMoveClient.Zoom * _textDrawManager.GetLineHeight() - 2));
        }

        /// <summary>
        /// A right click always opens the menu, in or out of edit mode. The click location is
        /// relative to the control and is converted to screen coordinates for Show.
        /// </summary>
        public void MouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                _mnuEdit.Checked = _editMode;
                _menuStrip.Show(_client.Control.PointToScreen(e.Location));
            }
        }
        public void MouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                return;
            if (e.Button == MouseButtons.Left)
            {
                if (!_operationOptions.EnableMouseCaret || !_editMode)
                    return;
            }
        }
        public void MouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                return;
            if (e.Button == MouseButtons.Left)
            {
                // The button state is recorded before the option check, so it is set even when
                // mouse caret placement is disabled.
                _mouseDown = true;
                if (!_operationOptions.EnableMouseCaret || !_editMode)
                    return;
                // Control pixels are divided by zoom to get unzoomed text coordinates; for
                // example, X = 30 at zoom 1.5 gives 20.
                _caretPositionManager.NavigateToCursor(e.X / _client.ZoomStretchMoveClient.Zoom,
                    e.Y / _client.ZoomStretchMoveClient.Zoom, false);
            }
        }
        public void MouseUp(MouseEventArgs e)
        {
            _mouseDown = false;
        }
        /// <summary>
        /// Keeps the on-screen caret in step whenever the caret position manager reports a new
        /// position.
        /// </summary>
        private void _caretPositionManager_CaretPositionUpdated(object sender, EventArgs e)
        {
            SetCaretPosition();
        }
        public void OnGotFocus()
        {
            SetUiForEditMode();
        }
        public void OnLostFocus()
        {
            SetUiForEditMode();
        }
        /// <summary>
        /// Runs on every focus change and mode toggle. Menu items track edit mode, and the caret
        /// exists only while editing with focus.
        /// </summary>
        private void SetUiForEditMode()
        {
            _mnuCopy.Enabled = _editMode;
            _mnuCut.Enabled = _editMode;
            _mnuPaste.Enabled = _editMode;

            if (!_editMode)
            {
                _caretManager.Destroy();
                return;
            }
            // When focused, the caret is recreated so its height follows the current zoom, then
            // its coordinates are recomputed, positioned and shown in that order.
            if (_client.Control.Focused)
            {
                ResetCaret();
                _caretPositionManager.UpdateCaret(_caretPositionManager.Caret.Option1.InTextBehindPosition, _caretPositionManager.Caret, ETextOperation.Nothing, false);
                SetCaretPosition();
                _caretManager.Show();
            }
            else
            {
                _caretManager.Destroy();
            }
        }
        private void SetCaretPosition()
        {
            // Converts the unzoomed caret position to control pixels, and the values are truncated
            // to int. For example, CaretX 10 at zoom 1.5 with a CareIndent X of 4 gives 10 * 1.5 +
            // 4 = 19.
            _caretManager.SetPos((int)(1f * _caretPositionManager.Caret.CaretX * _client.ZoomStretchMoveClient.Zoom + _client.TextOverlayClient.CareIndent.X),
                (int)(1f * _caretPositionManager.Caret.CaretY * _client.ZoomStretchMoveClient.Zoom + _client.TextOverlayClient.CareIndent.Y));
        }

    }
}

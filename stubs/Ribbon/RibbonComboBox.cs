// Stand-in for the outside WinForms ribbon control library (namespace System.Windows.Forms):
// the ribbon's editable combo box. Written from the editor's callers only.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// A text box with a drop-down list in a ribbon panel. A click on the arrow lists DropDownItems
    /// and raises DropDownItemClicked with the picked item; a click on the text opens a TextBox over
    /// it, and Enter or leaving it copies its text to TextBoxText and raises TextBoxValidating, then
    /// TextBoxValidated. Enter gives the focus back to the control that had it before. On leaving,
    /// this waits until the click that took the focus has been handled.
    /// </summary>
    public class RibbonComboBox : RibbonItem
    {
        private const int ArrowWidth = 14;

        private string _textBoxText;
        private TextBox _editor;
        private Control _focusBefore;
        private bool _editing;

        public event RibbonItemEventHandler DropDownItemClicked;
        public event EventHandler TextBoxValidating;
        public event EventHandler TextBoxValidated;

        public RibbonComboBox()
        {
            DropDownItems = new List<RibbonItem>();
            MaxSizeMode = RibbonElementSizeMode.Medium;
            TextBoxWidth = 60;
        }

        public List<RibbonItem> DropDownItems { get; private set; }

        public string TextBoxText
        {
            get { return _textBoxText; }
            set { _textBoxText = value; RedrawItem(); }
        }

        /// <summary>Width of the box, arrow included.</summary>
        public int TextBoxWidth { get; set; }

        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            MouseEventArgs mouse = e as MouseEventArgs;
            if (mouse != null && mouse.X < BoxBounds().Right - ArrowWidth)
            {
                BeginEdit();
            }
            else
            {
                ShowDropDown(DropDownItems, DropDownItemClicked);
            }
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            Rectangle box = BoxBounds();
            Color back = Enabled ? SystemColors.Window : SystemColors.Control;
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, box);
            }
            e.Graphics.DrawRectangle(Selected && Enabled ? SystemPens.Highlight : Pens.DarkGray, box);
            Rectangle arrow = Rectangle.FromLTRB(box.Right - ArrowWidth, box.Top, box.Right, box.Bottom);
            Owner.Renderer.DrawArrow(e.Graphics, arrow, Enabled);
            using (StringFormat f = new StringFormat(StringFormatFlags.NoWrap))
            {
                f.LineAlignment = StringAlignment.Center;
                f.Trimming = StringTrimming.EllipsisCharacter;
                Rectangle text = Rectangle.FromLTRB(box.Left + 2, box.Top, arrow.Left, box.Bottom);
                Owner.Renderer.OnRenderRibbonItemText(new RibbonTextEventArgs(Owner, e.Graphics, e.Clip, this, text, TextBoxText, f));
            }
        }

        internal override Size MeasureSize(Graphics g)
        {
            return new Size(Owner.ItemMargin.Left + TextBoxWidth + Owner.ItemMargin.Right, Ribbon.RowHeight);
        }

        private Rectangle BoxBounds()
        {
            return new Rectangle(Bounds.Left + Owner.ItemMargin.Left, Bounds.Top + 1, TextBoxWidth, Bounds.Height - 3);
        }

        private void BeginEdit()
        {
            Form form = Owner.FindForm();
            _focusBefore = form == null ? null : form.ActiveControl;
            if (_editor == null)
            {
                _editor = new TextBox();
                _editor.BorderStyle = BorderStyle.None;
                _editor.KeyDown += Editor_KeyDown;
                _editor.Leave += delegate { Owner.BeginInvoke((MethodInvoker)delegate { EndEdit(false); }); };
                Owner.Controls.Add(_editor);
            }
            Rectangle box = BoxBounds();
            _editor.Font = Owner.Font;
            _editor.Text = TextBoxText;
            _editor.Bounds = new Rectangle(box.Left + 2, box.Top + (box.Height - _editor.Height) / 2, box.Width - ArrowWidth - 3, _editor.Height);
            _editing = true;
            _editor.Visible = true;
            _editor.Focus();
            _editor.SelectAll();
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            e.SuppressKeyPress = true;
            EndEdit(true);
        }

        private void EndEdit(bool restoreFocus)
        {
            if (!_editing) return;
            _editing = false;
            TextBoxText = _editor.Text;
            if (restoreFocus && _focusBefore != null && _focusBefore.CanFocus) _focusBefore.Focus();
            _editor.Visible = false;
            if (TextBoxValidating != null) TextBoxValidating(this, EventArgs.Empty);
            if (TextBoxValidated != null) TextBoxValidated(this, EventArgs.Empty);
        }
    }
}

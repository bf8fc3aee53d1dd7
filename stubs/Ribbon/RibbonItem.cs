// Stand-in for the outside WinForms ribbon control library (namespace System.Windows.Forms):
// the base of every ribbon item, and the size modes and button styles the editor names.
// Written from the editor's callers only.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum RibbonElementSizeMode
    {
        DropDown,
        Compact,
        Medium,
        Large
    }

    public enum RibbonButtonStyle
    {
        Normal,
        DropDown,
        DropDownListItem
    }

    /// <summary>
    /// An item drawn inside a Ribbon, not a control of its own: the ribbon lays it out, paints it
    /// through OnPaint and routes the mouse to OnMouseEnter, OnMouseLeave and OnClick.
    /// </summary>
    public abstract class RibbonItem
    {
        public delegate void RibbonItemEventHandler(object sender, RibbonItemEventArgs e);

        private string _text;
        private bool _checked;
        private bool _enabled = true;
        private Image _image;
        private const int DropDownPageSize = 25;

        private ContextMenuStrip _dropDown;

        /// <summary>
        /// Read by the painting of derived items; this stand-in never flashes, so it stays false.
        /// </summary>
        protected bool _showFlashImage;

        public event EventHandler Click;

        protected RibbonItem()
        {
            MaxSizeMode = RibbonElementSizeMode.Large;
        }

        public virtual string Text
        {
            get { return _text; }
            set { _text = value; Relayout(); }
        }

        public string Value { get; set; }

        public string AltKey { get; set; }

        public virtual bool Checked
        {
            get { return _checked; }
            set { _checked = value; RedrawItem(); }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; RedrawItem(); }
        }

        public virtual Image Image
        {
            get { return _image; }
            set { _image = value; Relayout(); }
        }

        public Image FlashImage { get; set; }

        /// <summary>
        /// The largest size the ribbon lays the item out in: Large is a tall button with the image
        /// above the text, Medium a row with the small image and text, Compact the small image only.
        /// </summary>
        public RibbonElementSizeMode MaxSizeMode { get; set; }

        public RibbonElementSizeMode SizeMode { get; internal set; }

        public Ribbon Owner { get; internal set; }

        public Rectangle Bounds { get; private set; }

        public virtual Rectangle ContentBounds
        {
            get
            {
                Padding m = Owner == null ? Padding.Empty : Owner.ItemMargin;
                return Rectangle.FromLTRB(Bounds.Left + m.Left, Bounds.Top + m.Top, Bounds.Right - m.Right, Bounds.Bottom - m.Bottom);
            }
        }

        /// <summary>The panel the item was last laid out in; null in the quick-access row.</summary>
        internal RibbonPanel OwnerPanel { get; set; }

        /// <summary>True while the mouse is over the item.</summary>
        internal bool Selected { get; private set; }

        public RibbonElementSizeMode GetNearestSize(RibbonElementSizeMode mode)
        {
            return mode < MaxSizeMode ? mode : MaxSizeMode;
        }

        public void RedrawItem()
        {
            if (Owner != null) Owner.Invalidate(Bounds);
        }

        public abstract void OnPaint(object sender, RibbonElementPaintEventArgs e);

        public virtual void OnClick(EventArgs e)
        {
            if (Click != null) Click(this, e);
        }

        public virtual void OnMouseEnter(MouseEventArgs e)
        {
            Selected = true;
            RedrawItem();
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
            Selected = false;
            RedrawItem();
        }

        /// <summary>Width and height the item needs in its SizeMode (the height of a Large item is the row's).</summary>
        internal abstract Size MeasureSize(Graphics g);

        internal virtual void SetBounds(Rectangle bounds)
        {
            Bounds = bounds;
        }

        /// <summary>
        /// Lists the items under this one and hands the picked item to <paramref name="picked"/>.
        /// The menu opens without taking the focus from the document. A long list (a font list)
        /// is split into sub-menus of DropDownPageSize items, since the menu does not scroll.
        /// </summary>
        internal void ShowDropDown(List<RibbonItem> items, RibbonItemEventHandler picked)
        {
            if (_dropDown == null) _dropDown = new ContextMenuStrip();
            ToolStripItem[] old = new ToolStripItem[_dropDown.Items.Count];
            _dropDown.Items.CopyTo(old, 0);
            _dropDown.Items.Clear();
            foreach (ToolStripItem stale in old) stale.Dispose();
            ToolStripItemCollection target = _dropDown.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items.Count > DropDownPageSize && i % DropDownPageSize == 0)
                {
                    RibbonItem last = items[Math.Min(i + DropDownPageSize, items.Count) - 1];
                    ToolStripMenuItem page = new ToolStripMenuItem(items[i].Text + " - " + last.Text);
                    _dropDown.Items.Add(page);
                    target = page.DropDownItems;
                }
                RibbonItem pick = items[i];
                ToolStripMenuItem entry = new ToolStripMenuItem(pick.Text, pick.Image);
                entry.Enabled = pick.Enabled;
                entry.Checked = pick.Checked;
                entry.Click += delegate
                {
                    if (picked != null) picked(this, new RibbonItemEventArgs(pick));
                };
                target.Add(entry);
            }
            _dropDown.Show(Owner, new Point(Bounds.Left, Bounds.Bottom));
        }

        private void Relayout()
        {
            if (Owner != null) Owner.Invalidate();
        }
    }
}

// Stand-in for the outside WinForms ribbon control library (namespace System.Windows.Forms):
// the ribbon's button and its colour-chooser variant. Written from the editor's callers only.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// A button in a ribbon panel, the quick-access row or a drop-down. CheckOnClick toggles
    /// Checked before Click is raised; checking a button clears the others of its CheckedGroup
    /// in the same panel; a DropDown-style button lists DropDownItems when clicked.
    /// </summary>
    public class RibbonButton : RibbonItem
    {
        private const int ArrowSize = 10;

        private Image _smallImage;

        public event RibbonItemEventHandler DropDownItemClicked;

        public RibbonButton()
        {
            DropDownItems = new List<RibbonItem>();
        }

        public List<RibbonItem> DropDownItems { get; private set; }

        public RibbonButtonStyle Style { get; set; }

        public bool CheckOnClick { get; set; }

        public string CheckedGroup { get; set; }

        public virtual Image SmallImage
        {
            get { return _smallImage; }
            set
            {
                _smallImage = value;
                if (Owner != null) Owner.Invalidate();
            }
        }

        public virtual Image FlashSmallImage { get; set; }

        public Rectangle TextBounds { get; private set; }

        public Rectangle ImageBounds { get; private set; }

        public override bool Checked
        {
            get { return base.Checked; }
            set
            {
                base.Checked = value;
                if (!value || string.IsNullOrEmpty(CheckedGroup) || OwnerPanel == null) return;
                foreach (RibbonItem item in OwnerPanel.Items)
                {
                    RibbonButton other = item as RibbonButton;
                    if (other != null && other != this && other.CheckedGroup == CheckedGroup) other.Checked = false;
                }
            }
        }

        /// <summary>Clicks the button as the mouse does; a disabled button ignores it.</summary>
        public void PerformClick()
        {
            if (Enabled) OnClick(EventArgs.Empty);
        }

        public override void OnClick(EventArgs e)
        {
            if (CheckOnClick) Checked = !Checked;
            base.OnClick(e);
            if (Style == RibbonButtonStyle.DropDown) ShowDropDown(DropDownItems, DropDownItemClicked);
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            Owner.Renderer.OnRenderRibbonItem(new RibbonItemRenderEventArgs(Owner, e.Graphics, e.Clip, this));
            Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, ImageBounds));
            OnPaintText(e);
            if (Style == RibbonButtonStyle.DropDown)
            {
                Rectangle arrow = SizeMode == RibbonElementSizeMode.Large
                    ? new Rectangle(Bounds.Left, TextBounds.Bottom, Bounds.Width, ArrowSize)
                    : new Rectangle(TextBounds.Right, Bounds.Top, ArrowSize, Bounds.Height);
                Owner.Renderer.DrawArrow(e.Graphics, arrow, Enabled);
            }
        }

        protected virtual void OnPaintText(RibbonElementPaintEventArgs e)
        {
            if (SizeMode == RibbonElementSizeMode.Compact || string.IsNullOrEmpty(Text)) return;
            using (StringFormat f = new StringFormat())
            {
                bool large = SizeMode == RibbonElementSizeMode.Large;
                f.Alignment = large ? StringAlignment.Center : StringAlignment.Near;
                f.LineAlignment = large ? StringAlignment.Near : StringAlignment.Center;
                Owner.Renderer.OnRenderRibbonItemText(new RibbonTextEventArgs(Owner, e.Graphics, e.Clip, this, TextBounds, Text, f));
            }
        }

        internal override Size MeasureSize(Graphics g)
        {
            Padding m = Owner.ItemMargin;
            Size image = ImageSize();
            int arrow = Style == RibbonButtonStyle.DropDown ? ArrowSize : 0;
            if (SizeMode == RibbonElementSizeMode.Large)
            {
                return new Size(m.Left + Math.Max(image.Width, LargeTextWidth(g)) + m.Right, 0);
            }
            int width = m.Left + image.Width + arrow + m.Right;
            if (SizeMode != RibbonElementSizeMode.Compact && !string.IsNullOrEmpty(Text))
            {
                width += 4 + (int)Math.Ceiling(g.MeasureString(Text, Owner.Font).Width);
            }
            return new Size(width, Ribbon.RowHeight);
        }

        internal override void SetBounds(Rectangle bounds)
        {
            base.SetBounds(bounds);
            Padding m = Owner.ItemMargin;
            Size image = ImageSize();
            int arrow = Style == RibbonButtonStyle.DropDown ? ArrowSize : 0;
            if (SizeMode == RibbonElementSizeMode.Large)
            {
                ImageBounds = new Rectangle(bounds.Left + (bounds.Width - image.Width) / 2, bounds.Top + m.Top, image.Width, image.Height);
                TextBounds = Rectangle.FromLTRB(bounds.Left + m.Left, ImageBounds.Bottom + 2, bounds.Right - m.Right, bounds.Bottom - m.Bottom - arrow);
                return;
            }
            ImageBounds = new Rectangle(bounds.Left + m.Left, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
            int textLeft = SizeMode == RibbonElementSizeMode.Compact ? ImageBounds.Right : ImageBounds.Right + 4;
            TextBounds = Rectangle.FromLTRB(textLeft, bounds.Top, Math.Max(textLeft, bounds.Right - m.Right - arrow), bounds.Bottom);
        }

        private Size ImageSize()
        {
            if (SizeMode == RibbonElementSizeMode.Large) return Image != null ? Image.Size : new Size(32, 32);
            return SmallImage != null ? SmallImage.Size : new Size(16, 16);
        }

        /// <summary>
        /// A large button's text takes at most two lines: one that has a space is wrapped at the
        /// narrowest width that still fits it in two.
        /// </summary>
        private int LargeTextWidth(Graphics g)
        {
            if (string.IsNullOrEmpty(Text)) return 0;
            Font font = Owner.Font;
            int width = (int)Math.Ceiling(g.MeasureString(Text, font).Width);
            if (!Text.Contains(" ")) return width;
            int wrapped = width / 2;
            while (wrapped < width && g.MeasureString(Text, font, wrapped).Height > font.GetHeight(g) * 2.5f)
            {
                wrapped += 4;
            }
            return Math.Min(wrapped, width);
        }
    }

    /// <summary>
    /// A button that shows its Color as a bar along the bottom of its image.
    /// </summary>
    public class RibbonColorChooser : RibbonButton
    {
        private Color _color = Color.Transparent;

        public RibbonColorChooser()
        {
            ImageColorHeight = 8;
            SmallImageColorHeight = 4;
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; RedrawItem(); }
        }

        public int ImageColorHeight { get; set; }

        public int SmallImageColorHeight { get; set; }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            base.OnPaint(sender, e);
            int height = SizeMode == RibbonElementSizeMode.Large ? ImageColorHeight : SmallImageColorHeight;
            using (SolidBrush brush = new SolidBrush(Color))
            {
                e.Graphics.FillRectangle(brush, ImageBounds.Left, ImageBounds.Bottom - height, ImageBounds.Width, height);
            }
        }
    }
}

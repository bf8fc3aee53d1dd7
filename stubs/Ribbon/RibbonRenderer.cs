// Stand-in for the outside WinForms ribbon control library (namespace System.Windows.Forms):
// the renderer that draws an item's background, image and text, and the colours it draws with.
// Written from the editor's callers only.
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonRenderer
    {
        private static readonly Color HotColor = Color.FromArgb(253, 244, 191);
        private static readonly Color CheckedColor = Color.FromArgb(252, 214, 130);
        private static readonly Color BorderColor = Color.FromArgb(214, 172, 80);

        /// <summary>Draws the background of a hovered or checked item; a disabled item gets none.</summary>
        public virtual void OnRenderRibbonItem(RibbonItemRenderEventArgs e)
        {
            RibbonItem item = e.Item;
            if (!item.Enabled || !(item.Checked || item.Selected)) return;
            Rectangle r = new Rectangle(item.Bounds.X, item.Bounds.Y, item.Bounds.Width - 1, item.Bounds.Height - 1);
            using (SolidBrush brush = new SolidBrush(item.Checked ? CheckedColor : HotColor))
            using (Pen pen = new Pen(BorderColor))
            {
                e.Graphics.FillRectangle(brush, r);
                e.Graphics.DrawRectangle(pen, r);
            }
        }

        /// <summary>
        /// Draws the item's image in the given bounds: Image for a Large item, else SmallImage when
        /// there is one; greyed out when the item is disabled.
        /// </summary>
        public virtual void OnRenderRibbonItemImage(RibbonItemBoundsEventArgs e)
        {
            Image image = e.Item.Image;
            RibbonButton button = e.Item as RibbonButton;
            if (button != null && button.SizeMode != RibbonElementSizeMode.Large && button.SmallImage != null)
            {
                image = button.SmallImage;
            }
            if (image == null) return;
            if (e.Item.Enabled)
            {
                e.Graphics.DrawImage(image, e.Bounds);
            }
            else
            {
                ControlPaint.DrawImageDisabled(e.Graphics, image, e.Bounds.X, e.Bounds.Y, Color.Transparent);
            }
        }

        public virtual void OnRenderRibbonItemText(RibbonTextEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(e.Item.Enabled ? Theme.ColorTable.Text : Theme.ColorTable.ArrowDisabled))
            {
                e.Graphics.DrawString(e.Text, e.Owner.Font, brush, e.Bounds, e.Format);
            }
        }

        /// <summary>Draws a small downward arrow in the middle of <paramref name="bounds"/>.</summary>
        internal void DrawArrow(Graphics g, Rectangle bounds, bool enabled)
        {
            int x = bounds.Left + bounds.Width / 2;
            int y = bounds.Top + bounds.Height / 2 - 1;
            using (SolidBrush brush = new SolidBrush(enabled ? Theme.ColorTable.Text : Theme.ColorTable.ArrowDisabled))
            {
                g.FillPolygon(brush, new[] { new Point(x - 3, y), new Point(x + 4, y), new Point(x, y + 4) });
            }
        }
    }

    /// <summary>The colours the ribbon and its items draw text and arrows with.</summary>
    public static class Theme
    {
        static Theme()
        {
            ColorTable = new RibbonColorTable();
        }

        public static RibbonColorTable ColorTable { get; set; }
    }

    public class RibbonColorTable
    {
        public RibbonColorTable()
        {
            Text = Color.Black;
            PanelText_2013 = Color.FromArgb(68, 68, 68);
            ArrowDisabled = Color.FromArgb(160, 160, 160);
        }

        /// <summary>Text of enabled items (and of hovered ones in the editor's buttons).</summary>
        public Color Text { get; set; }

        /// <summary>Panel captions and tab names (and the editor's buttons when not hovered).</summary>
        public Color PanelText_2013 { get; set; }

        /// <summary>Text and arrows of disabled items.</summary>
        public Color ArrowDisabled { get; set; }
    }
}

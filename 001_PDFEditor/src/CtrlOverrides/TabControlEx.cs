/*
 * Draws every tab itself, with a gradient on the selected tab, the tab's text and a small close
 * image at its right edge, and removes a tab when that image is clicked. Mouse moves record which
 * tab is hovered. Drawing uses that index to pick the hover close image and bold black text, and
 * leaving the control clears it and repaints. A click on a close image first raises PageClosing,
 * so a subscriber can cancel before the page is removed. Both close images should be set before
 * the control paints, since drawing passes them straight to Graphics.DrawImage.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PDFEditor.CtrlOverrides
{
    /// <summary>
    /// Owner drawn tab control with a close button on every tab.
    /// </summary>
    public class TabControlEx : TabControl
    {
        /// <summary>
        /// Side of the square close button in pixels; the layout of both the button and the text is
        /// derived from it.
        /// </summary>
        private const int CLOSE_BUTTON_IMAGE_WIDTH = 7;

        private Image _closeButtonImageOnHover;
        private Image _closeButtonImage;
        /// <summary>
        /// Index of the tab under the mouse, or -1 when none is hovered.
        /// </summary>
        private int _indexOfHoveredTab = -1;

        public delegate void TabPageClosing(object sender, PageClosingEventArgs e);

        /// <summary>
        /// Raised before a close-button click removes a tab; setting Cancel on the args keeps the
        /// page.
        /// </summary>
        public event TabPageClosing PageClosing;

        public TabControlEx()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
            this.Multiline = false;
            Padding = new Point(15, 5);
            // A fixed size mode is required for ItemSize to take effect; every tab then gets the
            // same size, whatever its text.
            this.SizeMode = TabSizeMode.Fixed;
            ItemSize = new Size(200, 24);
        }

        #region Properties

        public Image TabCloseButtonImage
        {
            get { return _closeButtonImage; }
            set { _closeButtonImage = value; }
        }

        public Image TabCloseButtonImageOnHover
        {
            get { return _closeButtonImageOnHover; }
            set { _closeButtonImageOnHover = value; }
        }

        #endregion Properties

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Reset before repainting so no tab keeps the hover look once the mouse has left.
            _indexOfHoveredTab = -1;
            this.Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Brush backBrush;
            // The selected tab gets a sky-blue-to-green gradient; the others get a gradient
            // between two equal colours, which paints flat.
            if (e.Index == SelectedIndex)
            {
                backBrush = new LinearGradientBrush(e.Bounds, Color.LightSkyBlue, Color.LightGreen, LinearGradientMode.BackwardDiagonal);
            }
            else
            {
                backBrush = new LinearGradientBrush(e.Bounds, SystemColors.Control, SystemColors.Control, LinearGradientMode.BackwardDiagonal);
            }
            e.Graphics.FillRectangle(backBrush, e.Bounds);
            backBrush.Dispose();

            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;

                Rectangle closeButtonBounds = GetCloseButtonBounds(e.Bounds);
                DrawCloseButton(e.Graphics, closeButtonBounds, e.Index);
                DrawText(e.Graphics, GetTextBounds(e.Bounds), TabPages[e.Index].Text, e.Font, e.Index, format);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Rectangle mouseRect = new Rectangle(e.X, e.Y, 1, 1);
            for (int i = 0; i < TabCount; i++)
            {
                // The index changes only when the mouse is over a different tab, and the loop
                // stops there; nothing is invalidated here, so the hover look shows on the next
                // repaint.
                if (GetTabRect(i).IntersectsWith(mouseRect) && _indexOfHoveredTab != i)
                {
                    _indexOfHoveredTab = i;
                    return;
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            Point clickLocation = e.Location;
            for (int i = 0; i < TabCount; i++)
            {
                Rectangle tabRect = GetTabRect(i);
                if (GetCloseButtonBounds(tabRect).Contains(clickLocation))
                {
                    CloseTab(i);
                }
            }
        }

        private void CloseTab(int i)
        {
            TabPageClosing handler = PageClosing;
            if (handler != null)
            {
                PageClosingEventArgs args = new PageClosingEventArgs(TabPages[i]);
                handler(this, args);
                // A cancelling subscriber leaves the page in place.
                if (args.Cancel)
                {
                    return;
                }
            }
            TabPages.Remove(TabPages[i]);
        }

        private void DrawCloseButton(Graphics g, Rectangle bounds, int index)
        {
            if (_indexOfHoveredTab == index)
            {
                g.DrawImage(_closeButtonImageOnHover, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                return;
            }
            g.DrawImage(_closeButtonImage, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        private Rectangle GetCloseButtonBounds(Rectangle tabBounds)
        {
            // For a tab 200 wide and 24 high at the origin, the margin is (24 - 7) / 2 = 8 in
            // integer maths, giving a 7 by 7 square at x = 200 - 1 - 7 - 8 = 184, y = 8: centred
            // vertically and 8 pixels plus one from the right edge.
            return new Rectangle(
                tabBounds.Left + tabBounds.Width - 1 - CLOSE_BUTTON_IMAGE_WIDTH - (tabBounds.Height - CLOSE_BUTTON_IMAGE_WIDTH) / 2,
                tabBounds.Top + (tabBounds.Height - CLOSE_BUTTON_IMAGE_WIDTH) / 2,
                CLOSE_BUTTON_IMAGE_WIDTH,
                CLOSE_BUTTON_IMAGE_WIDTH);
        }

        private Rectangle GetTextBounds(Rectangle tabBounds)
        {
            // For the same tab, the text starts at the 8-pixel margin and is 200 - 7 - (3 * 17) /
            // 2 = 168 wide, because the multiply comes before the division. It ends at 176, clear
            // of the button at 184.
            return new Rectangle(
                tabBounds.Left + (tabBounds.Height - CLOSE_BUTTON_IMAGE_WIDTH) / 2,
                tabBounds.Top,
                tabBounds.Width - CLOSE_BUTTON_IMAGE_WIDTH - 3 * (tabBounds.Height - CLOSE_BUTTON_IMAGE_WIDTH) / 2,
                tabBounds.Height);
        }

        private void DrawText(Graphics g, Rectangle bounds, string newText, Font font, int index, StringFormat sf)
        {
            // Only hover changes the text, to bold black; selection does not affect it, and the
            // bold font is disposed after each draw.
            if (_indexOfHoveredTab == index)
            {
                using (Font boldFont = new Font(font, FontStyle.Bold))
                {
                    g.DrawString(newText, boldFont, Brushes.Black, bounds, sf);
                }
            }
            else
            {
                g.DrawString(newText, font, Brushes.Gray, bounds, sf);
            }
        }

    }//end class

}//end ns

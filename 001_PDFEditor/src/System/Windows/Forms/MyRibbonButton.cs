/*
 * A ribbon button that draws its own icon and text instead of the theme's look. Mouse enter and
 * leave set a hover flag that every paint path reads. Checked buttons without hover use the base
 * painting. Checked buttons with hover get a light yellow fill first, then the custom icon and
 * text. Unchecked buttons get no background, only the icon and text. The icon swaps between
 * RegularIcon and HoverIcon, the text colour follows the enabled and hover state, and AltKey marks
 * a mnemonic letter in the label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    /// A Button customized for PDFEditor UI.
    /// </summary>
    public class MyRibbonButton : RibbonButton
    {
        public MyRibbonButton() : base() { }

        private Image _hoverIcon;
        /// <summary>
        /// True between mouse enter and leave, and cleared again on click; it picks the icon, the
        /// text colour and the checked fill.
        /// </summary>
        private bool _hover = false;
        private Image _regularIcon;

        private bool _customBehavior = true;
        public bool CustomBehavior
        {
            get { return _customBehavior; }
            set { 
            }
        }

        public Image HoverIcon
        {
            set { _hoverIcon = value; }
            get { return _hoverIcon; }
        }

        /// <summary>
        /// The setter also sets SmallImage and Image, so base sizing and the image-presence checks
        /// in OnPaintImage see an icon.
        /// </summary>
        public Image RegularIcon
        {
            set { 
                _regularIcon = value;
                this.SmallImage = value;
                this.Image = value;
            }
            get { return _regularIcon; }
        }


        public override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_customBehavior)
            {
                _hover = false;
            }
        }

        public override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (_customBehavior)
            {
                _hover = true;
            }
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            if(!_customBehavior)
            {
                base.OnPaint(sender, e);
                return;
            }
            if (this.Checked && !_hover)
            {
                base.OnPaint(sender, e);
                return;
            }
            if (this.Checked && _hover)
            {
                // draw background when hover and checked
                using (var b = new SolidBrush(Color.FromArgb(255, 232, 154)))
                {
                    // Width and height are one pixel short of the clip. For a 40x20 clip, a 39x19
                    // area is filled from its top-left corner.
                    e.Graphics.FillRectangle(b, new Rectangle(e.Clip.Left, e.Clip.Top, e.Clip.Width - 1, e.Clip.Height - 1));
                }
            }

            // Image and text drawing both need Owner's renderer, margins and font.
            if (Owner == null) return;
            OnPaintImage(e);
            OnPaintText(e);
        }

        /// <summary>
        /// Resetting hover makes the redraw show the regular look until the mouse enters again.
        /// </summary>
        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            _hover = false;
            RedrawItem();
        }

        /// <summary>
        /// Compact buttons draw no text. Large buttons centre horizontally; a one-word label like
        /// "Save" sits at the top, while "Save as" is centred vertically. Drop-down list items are
        /// top-aligned and passed to the renderer, skipping the AltKey mark and the colour choice.
        /// </summary>
        protected override void OnPaintText(RibbonElementPaintEventArgs e)
        {
            if (!_customBehavior)
            {
                base.OnPaintText(e);
                return;
            }
            if (SizeMode == RibbonElementSizeMode.Compact) return;

            using (StringFormat f = new StringFormat())
            {
                f.LineAlignment = StringAlignment.Center;
                f.Alignment = StringAlignment.Near;
                if (SizeMode == RibbonElementSizeMode.Large)
                {
                    f.Alignment = StringAlignment.Center;
                    if (!string.IsNullOrEmpty(Text) && !Text.Contains(" "))
                    {
                        f.LineAlignment = StringAlignment.Near;
                    }
                }

                if (Style == RibbonButtonStyle.DropDownListItem)
                {
                    f.LineAlignment = StringAlignment.Near;
                    Owner.Renderer.OnRenderRibbonItemText(new RibbonTextEventArgs(Owner, e.Graphics, e.Clip, this, Bounds, Text, f));
                }
                else
                {
                    string newText = Text;
                    // Existing ampersands are removed, then the first case-insensitive match of
                    // AltKey gets one prefix and keeps its case; with AltKey "o" and Text "Open
                    // document", "&Open document" is drawn. The final replace folds a doubled
                    // ampersand back to one.
                    if (!string.IsNullOrEmpty(AltKey) && Text.Contains(AltKey))
                    {
                        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(AltKey), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        newText = regex.Replace(Text.Replace("&", ""), "&$0", 1).Replace("&&", "&");
                    }

                    // Text colours: disabled uses ArrowDisabled, idle uses PanelText_2013, and
                    // hovered uses Text.
                    if (!Enabled)
                    {
                        DrawText(Owner, e.Graphics, e.Clip, this, TextBounds, newText, f, Theme.ColorTable.ArrowDisabled);
                    }
                    else if (!_hover)
                    {
                        DrawText(Owner, e.Graphics, e.Clip, this, TextBounds, newText, f, Theme.ColorTable.PanelText_2013);
                    }
                    else
                    {
                        DrawText(Owner, e.Graphics, e.Clip, this, TextBounds, newText, f, Theme.ColorTable.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Flash images and disabled buttons are left to the renderer. Enabled buttons draw
        /// _regularIcon or _hoverIcon directly; when the chosen icon is null, nothing is drawn.
        /// </summary>
        private void OnPaintImage(RibbonElementPaintEventArgs e)
        {
            RibbonElementSizeMode sMode = GetNearestSize(e.Mode);
            if (_showFlashImage)
            {
                if (sMode == RibbonElementSizeMode.Large && FlashImage != null || FlashSmallImage != null)
                {
                    Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds)));
                }
            }
            else
            {
                if (sMode == RibbonElementSizeMode.Large && Image != null || SmallImage != null)
                {
                    if (!_customBehavior)
                    {
                        Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds)));
                        return;
                    }

                    if (!this.Enabled)
                    {
                        Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds)));
                    }
                    else if (!_hover)
                    {
                        DrawImage(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds), _regularIcon);
                    }
                    else
                    {
                        DrawImage(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds), _hoverIcon);
                    }

                }
            }
        }


        private void OnPaintBackground(RibbonElementPaintEventArgs e)
        {
            this.Owner.Renderer.OnRenderRibbonItem(new RibbonItemRenderEventArgs(Owner, e.Graphics, e.Clip, this));
        }

        /// <summary>
        /// Positions come from the Bounds property. Large mode centres Image: for width 60 and a
        /// 32-wide image, x is Left+14, and y is ItemMargin.Top below the top. Without Image, a
        /// 32x32 box at ContentBounds is used. Small mode insets by ItemMargin.Left and centres
        /// vertically: for height 22 and a 16-high image, y is Top+3. Without SmallImage, the box
        /// has zero size.
        /// </summary>
        private Rectangle OnGetImageBounds(RibbonElementSizeMode sMode, Rectangle bounds)
        {
            if (sMode == RibbonElementSizeMode.Large)
            {
                if (this.Image != null)
                {
                    return new Rectangle(Bounds.Left + ((Bounds.Width - this.Image.Width) / 2), Bounds.Top + Owner.ItemMargin.Top, this.Image.Width, this.Image.Height);
                }
                else
                {
                    return new Rectangle(ContentBounds.Location, new Size(32, 32));
                }
            }

            if (SmallImage != null)
            {
                return new Rectangle(Bounds.Left + Owner.ItemMargin.Left, Bounds.Top + ((Bounds.Height - SmallImage.Height) / 2), SmallImage.Width, SmallImage.Height);
            }
            else
            {
                return new Rectangle(ContentBounds.Location, new Size(0, 0));
            }
        }


        /// <summary>
        /// Scales the image to the full bounds; a null image is skipped.
        /// </summary>
        private void DrawImage(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds, Image image)
        {
            if (image != null)
            {
                g.DrawImage(
                    image,
                    bounds.X,
                    bounds.Y,
                    bounds.Width,
                    bounds.Height);
            }
        }

        /// <summary>
        /// Draws with the owner's font in a solid brush of the given colour, laid out by sf inside
        /// bounds.
        /// </summary>
        private void DrawText(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds, String newText, StringFormat sf, Color color)
        {
            g.DrawString(
                newText,
                this.Owner.Font,
                new SolidBrush(color),
                bounds,
                sf);

        }

    }
}

/*
 * Ribbon color chooser that, while CustomBehavior is on, draws itself instead of leaving the
 * drawing to the renderer. It tracks mouse hover, swaps between RegularIcon and HoverIcon, picks
 * text colors by enabled and hover state, and paints the selected color as a strip along the
 * bottom of the image. OnPaint sets the order: a checked, hovered item first gets a highlight
 * fill, then the image, text and color strip are drawn in turn. With CustomBehavior off, or when
 * the item is checked and not hovered, painting falls back entirely to the base class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;

namespace System.Windows.Forms
{
    public class MyRibbonColorChooser : RibbonColorChooser
    {   
        private Image _hoverIcon;
        /// <summary>
        /// Set on mouse enter and cleared on mouse leave and on click; OnPaint, OnPaintText and
        /// OnPaintImage read it to choose hover visuals.
        /// </summary>
        private bool _hover;

        private Image _regularIcon;
        /// <summary>
        /// Defaults to true, so the custom drawing is active unless it is switched off.
        /// </summary>
        private bool _customBehavior = true;

        public MyRibbonColorChooser() : base()
        {   
        }   

        public bool CustomBehavior
        {
            get
            {
                return _customBehavior;
            }
            set
            {
                _customBehavior = value;
            }
        }
   
        public Image HoverIcon
        {
            get
            {
                return _hoverIcon;
            }
            set
            {
                _hoverIcon = value;
            }
        }

        /// <summary>
        /// The setter also assigns Image and SmallImage, so base painting, the null checks in
        /// OnPaintImage and the sizing in OnGetImageBounds all see the same picture.
        /// </summary>
        public Image RegularIcon
        {
            get
            {
                return _regularIcon;
            }
            set
            {
                _regularIcon = value;
                this.SmallImage = value;
                this.Image = value;
            }
        }
   
        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Clearing hover on click drops the hover visuals until the mouse enters again, and
            // RedrawItem repaints straight away.
            _hover = false;
            RedrawItem();
        }
        
        public override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // While CustomBehavior is off, hover is never updated, so _hover keeps its last value.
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
            // Falls back to the base renderer both when custom drawing is off and for a checked
            // item the mouse is not over.
            if (!_customBehavior || (Checked && !_hover))
            {
                base.OnPaint(sender, e);
                return;
            }

            if (Checked && _hover)
            {
                using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb(255, 232, 154)))
                {
                    // The fill stops one pixel short of the clip rectangle's right and bottom
                    // edges.
                    e.Graphics.FillRectangle(fillBrush, new Rectangle(e.Clip.Left, e.Clip.Top, e.Clip.Width - 1, e.Clip.Height - 1));
                }
            }

            // Without an owning ribbon there is no renderer or font, so only the highlight fill is
            // drawn.
            if (Owner == null)
            {
                return;
            }

                // The color strip is painted after the image, so it covers the image's bottom
                // rows.
                OnPaintImage(e);
                OnPaintText(e);
                OnPaintColor(e);
        }

        protected override void OnPaintText(RibbonElementPaintEventArgs e)
        {
            if (!_customBehavior)
            {
                base.OnPaintText(e);
                return;
            }

            // DropDown size mode draws no text at all.
            if (SizeMode != RibbonElementSizeMode.DropDown)
            {
                using (StringFormat format = new StringFormat())
                {
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Near;
                    // Medium size centers the text horizontally; text with no space is moved to
                    // the top, while text with several words stays vertically centered.
                    if (SizeMode == RibbonElementSizeMode.Medium)
                    {
                        format.Alignment = StringAlignment.Center;
                        if (!string.IsNullOrEmpty(Text) && !Text.Contains(" "))
                        {
                            format.LineAlignment = StringAlignment.Near;
                        }
                    }
                    if (Style == RibbonButtonStyle.DropDownListItem)
                    {
                        format.LineAlignment = StringAlignment.Near;
                        Owner.Renderer.OnRenderRibbonItemText(new RibbonTextEventArgs(Owner, e.Graphics, e.Clip, this, base.Bounds, Text, format));
                    }
                    else
                    {                        
                        string newText = Text;
                        // Marks the access key: existing ampersands are removed, one is inserted
                        // before the first case-insensitive match of AltKey, and doubled
                        // ampersands collapse. For Text "Fill Color" and AltKey "C", the result is
                        // "Fill &Color".
                        if (!string.IsNullOrEmpty(AltKey) && Text.Contains(AltKey))
                        {
                            Regex r = new Regex(Regex.Escape(AltKey), RegexOptions.IgnoreCase);
                            newText = r.Replace(Text.Replace("&", ""), "&$0", 1).Replace("&&", "&");
                        }

                        // Disabled text uses ArrowDisabled, idle text uses PanelText_2013, and
                        // hovered text uses Text from the theme's color table.
                        if (!Enabled)
                        {
                            DrawText(Owner, e.Graphics, e.Clip, this, TextBounds, newText, format, Theme.ColorTable.ArrowDisabled);
                        }
                        else if (!_hover)
                        {
                            DrawText(Owner, e.Graphics, e.Clip, this, TextBounds, newText, format, Theme.ColorTable.PanelText_2013);
                        }
                        else
                        {
                            DrawText(Owner, e.Graphics, e.Clip, this, TextBounds, newText, format, Theme.ColorTable.Text);
                        }
                    }
                }
            }
        }

        private void OnPaintColor(RibbonElementPaintEventArgs e)
        {
            // Medium mode uses ImageColorHeight and every other mode uses SmallImageColorHeight
            // for the strip along the bottom of ImageBounds.
            int height = e.Mode == RibbonElementSizeMode.Medium ? ImageColorHeight : SmallImageColorHeight;
            Rectangle colorRect = Rectangle.FromLTRB(ImageBounds.Left, 
                ImageBounds.Bottom - height, ImageBounds.Right, ImageBounds.Bottom);
            Color colorToPaint = (Color != Color.Transparent) ? Color : Color.White; // Always set white if none
            
            SmoothingMode prevSmooth = e.Graphics.SmoothingMode;
            // Antialiasing is turned off so the strip's edges land on whole pixels; the previous
            // mode is restored at the end.
            e.Graphics.SmoothingMode = SmoothingMode.None;

            using (SolidBrush brush = new SolidBrush(colorToPaint))
            {
                e.Graphics.FillRectangle(brush, colorRect);
            }

            // A transparent color gets a DimGray outline around its white fill, so no color looks
            // different from plain white.
            if (Color.Equals(Color.Transparent))
            {
                e.Graphics.DrawRectangle(Pens.DimGray, colorRect);
            }
            e.Graphics.SmoothingMode = prevSmooth;
        }
        
        private void OnPaintImage(RibbonElementPaintEventArgs e)
        {
            RibbonElementSizeMode sMode = GetNearestSize(e.Mode);
            if (_showFlashImage)
            {
                // && binds tighter than ||, so a FlashSmallImage alone enables the renderer call
                // in any size mode; the same holds for SmallImage in the branch below.
                if ((sMode == RibbonElementSizeMode.Medium) && (FlashImage != null) || (FlashSmallImage != null))
                {
                    Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds)));
                }
            }
            else if (((sMode == RibbonElementSizeMode.Medium) && (Image != null) || (SmallImage != null)))
            {
                if (!_customBehavior)
                {
                    Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, OnGetImageBounds(sMode, Bounds)));
                }
                else
                {
                    // Disabled items are drawn by the renderer; enabled ones draw RegularIcon or
                    // HoverIcon directly, and a null icon draws nothing because DrawImage skips
                    // it.
                    if (!Enabled)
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
            Owner.Renderer.OnRenderRibbonItem(new RibbonItemRenderEventArgs(Owner, e.Graphics, e.Clip, this));
        }

        /// <summary>
        /// Medium mode centers the image horizontally below the owner's top item margin; for
        /// example, Bounds 60 pixels wide with a 32-pixel image places it 14 pixels from the left.
        /// Small mode puts SmallImage after the left margin, centered vertically. Without an image,
        /// the box is 32 by 32 at ContentBounds in medium mode and empty in small mode.
        /// </summary>
        private Rectangle OnGetImageBounds(RibbonElementSizeMode sMode, Rectangle bounds)
        {
            if (sMode == RibbonElementSizeMode.Medium)
            {
                if (Image != null)
                {
                    return new Rectangle(Bounds.Left + ((Bounds.Width - Image.Width) / 2), Bounds.Top + Owner.ItemMargin.Top, Image.Width, Image.Height);
                }
                else
                {
                    return new Rectangle(ContentBounds.Location, new Size(32, 32));
                }
            }
            else
            {
                if (SmallImage != null)
                {
                    return new Rectangle((Bounds.Left + Owner.ItemMargin.Left), Bounds.Top + ((Bounds.Height - SmallImage.Height) / 2), SmallImage.Width, SmallImage.Height);
                }
                else
                {
                    return new Rectangle(ContentBounds.Location, new Size(0, 0));
                }
            }
        }

        private void DrawImage(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds, Image image)
        {
            if (image != null)
            {
                g.DrawImage(image, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        /// <summary>
        /// Draws with the owning ribbon's font, so Owner must be set; OnPaint returns earlier when
        /// it is null.
        /// </summary>
        private void DrawText(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds, string newText, StringFormat sf, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.DrawString(newText, this.Owner.Font, brush, bounds, sf);
            }
        }
    }
}

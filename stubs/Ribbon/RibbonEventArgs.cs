// Stand-in for the outside WinForms ribbon control library (namespace System.Windows.Forms):
// the event arguments its items and renderer are called with. Written from the editor's callers only.
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonElementPaintEventArgs : EventArgs
    {
        public RibbonElementPaintEventArgs(Rectangle clip, Graphics graphics, RibbonElementSizeMode mode)
        {
            Clip = clip;
            Graphics = graphics;
            Mode = mode;
        }

        /// <summary>The item's bounds.</summary>
        public Rectangle Clip { get; private set; }

        public Graphics Graphics { get; private set; }

        /// <summary>The size the item is laid out in.</summary>
        public RibbonElementSizeMode Mode { get; private set; }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; private set; }
    }

    public class RibbonItemRenderEventArgs : EventArgs
    {
        public RibbonItemRenderEventArgs(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item)
        {
            Owner = owner;
            Graphics = g;
            Clip = clip;
            Item = item;
        }

        public Ribbon Owner { get; private set; }

        public Graphics Graphics { get; private set; }

        public Rectangle Clip { get; private set; }

        public RibbonItem Item { get; private set; }
    }

    public class RibbonItemBoundsEventArgs : RibbonItemRenderEventArgs
    {
        public RibbonItemBoundsEventArgs(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds)
            : base(owner, g, clip, item)
        {
            Bounds = bounds;
        }

        /// <summary>Where the image or text goes.</summary>
        public Rectangle Bounds { get; private set; }
    }

    public class RibbonTextEventArgs : RibbonItemBoundsEventArgs
    {
        public RibbonTextEventArgs(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds, string text, StringFormat format)
            : base(owner, g, clip, item, bounds)
        {
            Text = text;
            Format = format;
        }

        public string Text { get; private set; }

        public StringFormat Format { get; private set; }
    }
}

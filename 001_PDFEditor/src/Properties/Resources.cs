using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PDFEditor.Properties
{
    /// <summary>
    /// The editor's images, drawn in code. Each getter returns a new Bitmap that the caller owns
    /// and disposes.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Side of the check box and radio images; callers stretch them over the field.
        /// </summary>
        private const int FILL_SIZE = 32;

        public static Bitmap fill_checked_transparent
        {
            get { return Draw(FILL_SIZE, FILL_SIZE, g => DrawCheckBox(g, true)); }
        }

        public static Bitmap fill_unchecked_transparent
        {
            get { return Draw(FILL_SIZE, FILL_SIZE, g => DrawCheckBox(g, false)); }
        }

        public static Bitmap fill_radio_checked_transparent
        {
            get { return Draw(FILL_SIZE, FILL_SIZE, g => DrawRadio(g, true)); }
        }

        public static Bitmap fill_radio_transparent
        {
            get { return Draw(FILL_SIZE, FILL_SIZE, g => DrawRadio(g, false)); }
        }

        /// <summary>
        /// Background band at the top of the update dialog.
        /// </summary>
        public static Bitmap header
        {
            get
            {
                return Draw(426, 58, g =>
                {
                    using (var brush = new LinearGradientBrush(new Rectangle(0, 0, 426, 58), Color.White, Color.FromArgb(198, 216, 238), LinearGradientMode.Vertical))
                    {
                        g.FillRectangle(brush, 0, 0, 426, 58);
                    }
                });
            }
        }

        /// <summary>
        /// The "i" sign beside the update dialog's message.
        /// </summary>
        public static Bitmap info_icon
        {
            get
            {
                return Draw(49, 45, g =>
                {
                    g.FillEllipse(Brushes.RoyalBlue, 6, 4, 37, 37);
                    using (var font = new Font(FontFamily.GenericSerif, 22, FontStyle.Bold, GraphicsUnit.Pixel))
                    using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    {
                        g.DrawString("i", font, Brushes.White, new RectangleF(6, 4, 37, 37), format);
                    }
                });
            }
        }

        private static Bitmap Draw(int width, int height, Action<Graphics> draw)
        {
            // A new Bitmap starts fully transparent, so what is not drawn shows the field beneath.
            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                draw(g);
            }
            return bitmap;
        }

        private static void DrawCheckBox(Graphics g, bool isChecked)
        {
            using (var pen = new Pen(Color.Black, 2))
            {
                g.FillRectangle(Brushes.White, 3, 3, FILL_SIZE - 6, FILL_SIZE - 6);
                g.DrawRectangle(pen, 3, 3, FILL_SIZE - 6, FILL_SIZE - 6);
            }
            if (isChecked)
            {
                using (var pen = new Pen(Color.Black, 4))
                {
                    g.DrawLines(pen, new[] { new Point(8, 16), new Point(13, 22), new Point(24, 9) });
                }
            }
        }

        private static void DrawRadio(Graphics g, bool isChecked)
        {
            using (var pen = new Pen(Color.Black, 2))
            {
                g.FillEllipse(Brushes.White, 3, 3, FILL_SIZE - 6, FILL_SIZE - 6);
                g.DrawEllipse(pen, 3, 3, FILL_SIZE - 6, FILL_SIZE - 6);
            }
            if (isChecked)
            {
                g.FillEllipse(Brushes.Black, 10, 10, FILL_SIZE - 20, FILL_SIZE - 20);
            }
        }
    }
}

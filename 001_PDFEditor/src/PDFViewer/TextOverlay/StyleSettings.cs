/*
 * Holds the overlay's text style as public fields: font family, size, style flags, colours, line
 * spacing and alignment. UpdateFont builds the Font from those fields, so Font matches them only
 * after UpdateFont has run. Default returns a filled preset. Equality compares every field plus
 * Font, and Equals and != both go through ==.
 */
namespace PDFEditor.PDFViewer.TextOverlay
{
    using System.Drawing;
    using System.Windows.Forms;

    public class StyleSettings
    {
        private Font _font;

        /// <summary>
        /// Setting the style fields does not change this. Call UpdateFont, or assign it directly.
        /// </summary>
        public Font Font
        {
            get { return _font; }
            set { _font = value; }
        }

        public string FontFamily;

        public Color ForeColor;

        public float FontSize;

        public bool Bold;

        public bool Italic;

        public bool Strike;

        public bool Underline;

        public Color Highlight;

        /// <summary>
        /// A multiplier on font height. NavigateToCursor uses Font.Height * LineSpacing as the
        /// height of one line.
        /// </summary>
        public float LineSpacing;

        public HorizontalAlignment HAlign;

        public Color Background;

        /// <summary>
        /// The size is given in pixels, so FontSize 16 makes a 16-pixel font, and Font.Height is
        /// measured on the same scale.
        /// </summary>
        public void UpdateFont()
        {
            var fontStyle = GetFontStyle(this.Bold, this.Italic, this.Strike, this.Underline);
            Font = new Font(this.FontFamily, this.FontSize, fontStyle, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// ORs one flag per true argument into Regular, so bold plus underline gives Bold |
        /// Underline, and no flags gives Regular.
        /// </summary>
        private static FontStyle GetFontStyle(bool bold, bool italic, bool strike, bool underline)
        {
            var fontStyle = FontStyle.Regular;
            if (bold)
            {
                fontStyle |= FontStyle.Bold;
            }

            if (italic)
            {
                fontStyle |= FontStyle.Italic;
            }

            if (strike)
            {
                fontStyle |= FontStyle.Strikeout;
            }

            if (underline)
            {
                fontStyle |= FontStyle.Underline;
            }

            return fontStyle;
        }

        public static StyleSettings Default()
        {
            StyleSettings settings = new StyleSettings();
            settings.Bold = false;
            settings.FontFamily = "Arial";
            settings.FontSize = 16; 
            settings.ForeColor = Color.Black;
            settings.HAlign = HorizontalAlignment.Center;
            settings.Highlight = Color.Yellow;
            settings.Italic = false;
            settings.LineSpacing = 1.5F;
            settings.Strike = false;
            settings.Underline = false;
            settings.Background = Color.CornflowerBlue;
            // UpdateFont runs last so Font reflects all the fields set above.
            settings.UpdateFont();

            return settings;
        }

        /// <summary>
        /// Compares field by field; a null operand equals only null. Font is compared by value, so
        /// two settings each rebuilt with UpdateFont from the same fields are equal.
        /// </summary>
        public static bool operator == (StyleSettings x, StyleSettings y)
        {
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return ReferenceEquals(x, y);
            }

            if (x.FontFamily != y.FontFamily)
            {
                return false;
            }

            if (x.ForeColor != y.ForeColor)
            {
                return false;
            }

            if (x.FontSize != y.FontSize)
            {
                return false;
            }

            if (x.Bold != y.Bold)
            {
                return false;
            }

            if (x.Italic != y.Italic)
            {
                return false;
            }

            if (x.Strike != y.Strike)
            {
                return false;
            }

            if (x.Underline != y.Underline)
            {
                return false;
            }

            if (x.Highlight != y.Highlight)
            {
                return false;
            }

            if (x.LineSpacing != y.LineSpacing)
            {
                return false;
            }

            if (x.HAlign != y.HAlign)
            {
                return false;
            }

            if (x.Background != y.Background)
            {
                return false;
            }

            // object.Equals treats two null fonts as equal, so settings that never went through
            // UpdateFont can still compare equal.
            if (!object.Equals(x.Font, y.Font))
            {
                return false;
            }

            return true;
        }

        public static bool operator != (StyleSettings x, StyleSettings y)
        {
            if (x == y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The is check is false for null, so a null argument or another type returns false before
        /// the cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is StyleSettings))
            {
                return false;
            }

            StyleSettings other = (StyleSettings)obj;

            return other == this;
        }

        /// <summary>
        /// A null argument returns false through the operator's null rule.
        /// </summary>
        public bool Equals(StyleSettings obj)
        {
            return obj == this;
        }

        /// <summary>
        /// Hashes the same fields that == compares, so equal settings hash alike. Null FontFamily
        /// and null Font are guarded, so hashing works before UpdateFont.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR mixing: fields with equal hashes cancel each other, as two equal bool flags do.
            return (FontFamily ?? string.Empty).GetHashCode() ^ 
                ForeColor.GetHashCode() ^ 
                FontSize.GetHashCode() ^
                Bold.GetHashCode() ^
                Italic.GetHashCode() ^
                Strike.GetHashCode() ^
                Underline.GetHashCode() ^
                Highlight.GetHashCode() ^
                LineSpacing.GetHashCode() ^
                HAlign.GetHashCode() ^
                Background.GetHashCode() ^
                (this._font == null ? 0 : this._font.GetHashCode());
        }
    }
}

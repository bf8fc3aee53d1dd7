// Stands in for the commercial O2S.Components.PDF4NET library: fonts, drawn through PDFsharp with the machine's
// TrueType fonts (SystemFontResolver). Only the members the editor calls.
using System;
using System.Globalization;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace O2S.Components.PDF4NET.Graphics.Fonts
{
    /// <summary>A font; its style may change until it is drawn with.</summary>
    public abstract class PDFFontBase
    {
        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Strikethrough { get; set; }

        public bool Underline { get; set; }

        /// <summary>Points.</summary>
        public double Size { get; set; }

        internal abstract string FamilyName { get; }

        internal XFont ToXFont()
        {
            XFontStyleEx style = (Bold ? XFontStyleEx.Bold : 0) | (Italic ? XFontStyleEx.Italic : 0)
                | (Strikethrough ? XFontStyleEx.Strikeout : 0) | (Underline ? XFontStyleEx.Underline : 0);
            return new XFont(FamilyName, Size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }

        /// <summary>
        /// The font of a /DA string such as "/Helv 12 Tf 0 g", its name looked up in the form's /DR fonts; null when the
        /// string sets none.
        /// </summary>
        internal static PDFFontBase FromDefaultAppearance(string appearance, PdfDictionary fonts)
        {
            string[] tokens = appearance.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int tf = Array.LastIndexOf(tokens, "Tf");
            if (tf < 2)
                return null;
            double size;
            double.TryParse(tokens[tf - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out size);
            PdfDictionary font = fonts == null ? null : fonts.Elements.GetDictionary(tokens[tf - 2]);
            string name = font == null ? "" : font.Elements.GetName("/BaseFont");
            name = (name == "" ? tokens[tf - 2] : name).TrimStart('/');
            // Subset fonts are named "ABCDEF+Family".
            name = name.Substring(name.IndexOf('+') + 1);
            string lower = name.ToLowerInvariant();
            PDFFontBase result;
            if (lower.StartsWith("cour"))
                result = new PDFFont(PDFFontFace.Courier, size);
            else if (lower.StartsWith("times") || lower.StartsWith("tiro"))
                result = new PDFFont(PDFFontFace.TimesRoman, size);
            else if (lower.StartsWith("symb"))
                result = new PDFFont(PDFFontFace.Symbol, size);
            else if (lower.StartsWith("zapf") || lower.StartsWith("zadb"))
                result = new PDFFont(PDFFontFace.ZapfDingbats, size);
            else if (lower.StartsWith("helv") || lower.StartsWith("arial"))
                result = new PDFFont(PDFFontFace.Helvetica, size);
            else
                result = new TrueTypeFont(name.Split(',', '-')[0], size);
            result.Bold = lower.Contains("bold");
            result.Italic = lower.Contains("italic") || lower.Contains("oblique");
            return result;
        }
    }

    public enum PDFFontFace
    {
        Courier,
        Helvetica,
        Symbol,
        TimesRoman,
        ZapfDingbats
    }

    /// <summary>One of the standard PDF faces, drawn with the machine's font of the same metrics.</summary>
    public class PDFFont : PDFFontBase
    {
        public PDFFont(PDFFontFace fontFace, double size)
        {
            FontFace = fontFace;
            Size = size;
        }

        public PDFFontFace FontFace { get; }

        internal override string FamilyName
        {
            get
            {
                switch (FontFace)
                {
                    case PDFFontFace.Courier:
                        return "Courier New";
                    case PDFFontFace.TimesRoman:
                        return "Times New Roman";
                    case PDFFontFace.Symbol:
                        return "Symbol";
                    case PDFFontFace.ZapfDingbats:
                        return "ZapfDingbats";
                    default:
                        return "Arial";
                }
            }
        }
    }

    /// <summary>A TrueType family; PDFsharp embeds the glyphs used whatever embed says.</summary>
    public class TrueTypeFont : PDFFontBase
    {
        private readonly string _familyName;

        /// <summary>The GDI font's family, style and size (in its own unit).</summary>
        public TrueTypeFont(System.Drawing.Font font, bool embed)
        {
            _familyName = font.Name;
            Size = font.Size;
            Bold = font.Bold;
            Italic = font.Italic;
            Strikethrough = font.Strikeout;
            Underline = font.Underline;
        }

        internal TrueTypeFont(string familyName, double size)
        {
            _familyName = familyName;
            Size = size;
        }

        internal override string FamilyName
        {
            get { return _familyName; }
        }
    }
}

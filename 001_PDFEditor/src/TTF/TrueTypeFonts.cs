/*
 * Lists the names of installed font families that offer regular, bold, italic, underline and
 * strikeout styles.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace PDFEditor.TTF
{
    public class TrueTypeFonts
    {
        public static List<string> List()
        {
            var result = new List<string>();

            foreach (var fontFamily in FontFamily.Families)
            {
                if (AreAllStylesAvailable(fontFamily))
                {
                    // A 12-point regular font is created only to read its name and is disposed
                    // straight after.
                    var font = new Font(fontFamily, 12, FontStyle.Regular);

                    using (font)
                        result.Add(font.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Any one missing style excludes the family, so the list is a subset of all installed
        /// families.
        /// </summary>
        private static bool AreAllStylesAvailable(FontFamily fontFamily)
        {
            if (!fontFamily.IsStyleAvailable(FontStyle.Regular))
                return false;

            if (!fontFamily.IsStyleAvailable(FontStyle.Italic))
                return false;

            if (!fontFamily.IsStyleAvailable(FontStyle.Bold))
                return false;

            if (!fontFamily.IsStyleAvailable(FontStyle.Strikeout))
                return false;

            if (!fontFamily.IsStyleAvailable(FontStyle.Underline))
                return false;

            return true;
        }
    }
}

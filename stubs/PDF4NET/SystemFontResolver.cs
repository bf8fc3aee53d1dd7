// Stands in for the font handling of the commercial O2S.Components.PDF4NET library: PDFsharp, which does the
// PDF work here, is told where the machine's TrueType fonts are (fontconfig; the system font list under Windows).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using PdfSharp.Fonts;

namespace O2S.Components.PDF4NET
{
    /// <summary>
    /// PDFsharp font resolver over the machine's TrueType fonts: the file fontconfig's fc-match picks for the family
    /// and style, or, where there is no fontconfig, the file the Windows font list names.
    /// </summary>
    public class SystemFontResolver : IFontResolver
    {
        private readonly Dictionary<string, FontResolverInfo> _resolved = new Dictionary<string, FontResolverInfo>();

        /// <summary>Installs a SystemFontResolver unless PDFsharp already has a font resolver.</summary>
        public static void Install()
        {
            lock (typeof(SystemFontResolver))
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string key = familyName + (bold ? "|b" : "|") + (italic ? "i" : "");
            lock (_resolved)
            {
                FontResolverInfo info;
                if (!_resolved.TryGetValue(key, out info))
                    _resolved[key] = info = FontConfigMatch(familyName, bold, italic) ?? WindowsFontListMatch(familyName, bold, italic);
                return info;
            }
        }

        /// <summary>Face names are the font files' paths.</summary>
        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        private static FontResolverInfo FontConfigMatch(string familyName, bool bold, bool italic)
        {
            // fontformat weighs more than family in fontconfig's match: the best TrueType face, aliases applied.
            string pattern = familyName.Replace("\"", "").Replace("\\", "\\\\").Replace("-", "\\-").Replace(":", "\\:").Replace(",", "\\,")
                + ":fontformat=TrueType" + (bold ? ":bold" : "") + (italic ? ":italic" : "");
            string[] match;
            try
            {
                var start = new ProcessStartInfo("fc-match", "-f \"%{file}|%{weight}|%{slant}\" \"" + pattern + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (Process fcMatch = Process.Start(start))
                {
                    match = fcMatch.StandardOutput.ReadToEnd().Split('|');
                    fcMatch.WaitForExit();
                }
            }
            catch (Exception)
            {
                return null;
            }
            if (match.Length != 3 || !IsTrueTypeFile(match[0]))
                return null;
            // fontconfig: weight 200 = bold, slant 100 = italic, 110 = oblique.
            bool isBold = int.TryParse(match[1], out int weight) && weight >= 200;
            bool isItalic = int.TryParse(match[2], out int slant) && slant > 0;
            return new FontResolverInfo(match[0], bold && !isBold, italic && !isItalic);
        }

        private static FontResolverInfo WindowsFontListMatch(string familyName, bool bold, bool italic)
        {
            // The list holds e.g. "Arial Bold Italic (TrueType)" = "arialbi.ttf"; a missing style is simulated.
            using (RegistryKey fonts = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts"))
            {
                if (fonts == null)
                    return null;
                foreach (string family in new[] { familyName, "Arial" })
                    foreach (bool isBold in bold ? new[] { true, false } : new[] { false })
                        foreach (bool isItalic in italic ? new[] { true, false } : new[] { false })
                        {
                            string file = fonts.GetValue(family + (isBold ? " Bold" : "") + (isItalic ? " Italic" : "") + " (TrueType)") as string;
                            string path = file == null ? null : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), file);
                            if (path != null && IsTrueTypeFile(path))
                                return new FontResolverInfo(path, bold && !isBold, italic && !isItalic);
                        }
            }
            return null;
        }

        /// <summary>A single font with TrueType outlines, the kind PDFsharp embeds (no collection, no CFF outlines).</summary>
        private static bool IsTrueTypeFile(string path)
        {
            if (!File.Exists(path))
                return false;
            var head = new byte[4];
            using (FileStream file = File.OpenRead(path))
            {
                if (file.Read(head, 0, 4) != 4)
                    return false;
            }
            return head[0] == 0 && head[1] == 1 && head[2] == 0 && head[3] == 0 || head[0] == 't' && head[1] == 'r' && head[2] == 'u' && head[3] == 'e';
        }
    }
}

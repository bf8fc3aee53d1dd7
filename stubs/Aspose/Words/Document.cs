// Stand-in for Aspose.Words' Document: reads a Word .docx with DocumentFormat.OpenXml and lays its paragraphs out
// on PDF pages with PDFsharp. Only the members the editor's Word to PDF conversion calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Words.Saving;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Words
{
    public class Document
    {
        private const double TWIPS_PER_POINT = 20;
        /// <summary>
        /// Word's own defaults where neither the document nor its styles say otherwise.
        /// </summary>
        private const string DEFAULT_FONT_FAMILY = "Times New Roman";
        private const double DEFAULT_FONT_SIZE = 10;

        private readonly WordprocessingDocument _word;
        private readonly Styles _styles;

        public Document(string fileName)
        {
            // A name ending in .doc throws here, judged by the extension alone. Aspose.Words
            // instead loads Word 97-2003 documents and detects the format from the file's content.
            if (Path.GetExtension(fileName).ToLowerInvariant() == ".doc")
            {
                throw new NotSupportedException("The Word 97-2003 format (.doc) cannot be read; save the document as .docx first.");
            }
            _word = WordprocessingDocument.Open(new MemoryStream(File.ReadAllBytes(fileName)), false);
            _styles = _word.MainDocumentPart.StyleDefinitionsPart?.Styles;
        }

        /// <summary>
        /// Lays the paragraphs out on pages of the document's size and margins, wrapping lines at spaces and
        /// starting a new page when one is full, with each run's bold, italic, underline and size and each
        /// paragraph's alignment and spacing.
        /// </summary>
        public void Save(string fileName, PdfSaveOptions options)
        {
            O2S.Components.PDF4NET.SystemFontResolver.Install();
            Body body = _word.MainDocumentPart.Document.Body;
            SectionProperties section = body.GetFirstChild<SectionProperties>();
            PageSize size = section?.GetFirstChild<PageSize>();
            PageMargin margin = section?.GetFirstChild<PageMargin>();
            XPdfFontOptions fontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode, options.EmbedFullFonts ? PdfFontEmbedding.EmbedCompleteFontFile : PdfFontEmbedding.TryComputeSubset);
            string defaultParagraphStyle = _styles?.Elements<Style>().FirstOrDefault(s => s.Type?.Value == StyleValues.Paragraph && s.Default?.Value == true)?.StyleId;

            using (PdfDocument pdf = new PdfDocument())
            {
                pdf.Version = (int)options.Compliance;
                // Letter with one-inch margins, Word's own defaults.
                PageWriter writer = new PageWriter(pdf,
                    size?.Width != null ? size.Width.Value / TWIPS_PER_POINT : 612,
                    size?.Height != null ? size.Height.Value / TWIPS_PER_POINT : 792,
                    margin?.Left != null ? margin.Left.Value / TWIPS_PER_POINT : 72,
                    margin?.Top != null ? margin.Top.Value / TWIPS_PER_POINT : 72,
                    margin?.Right != null ? margin.Right.Value / TWIPS_PER_POINT : 72,
                    margin?.Bottom != null ? margin.Bottom.Value / TWIPS_PER_POINT : 72);
                // Every paragraph in the body, including those inside table cells, is laid out one
                // below the other as plain flowing text. Headers and footers, which sit in other
                // parts, are never read. Aspose.Words lays out tables, headers and footers.
                foreach (Paragraph paragraph in body.Descendants<Paragraph>())
                {
                    string styleId = paragraph.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? defaultParagraphStyle;
                    SpacingBetweenLines spacing = GetParagraphProperty<SpacingBetweenLines>(paragraph, styleId);
                    if (IsOn(GetParagraphProperty<PageBreakBefore>(paragraph, styleId)))
                    {
                        writer.BreakPage();
                    }
                    JustificationValues? justification = GetParagraphProperty<Justification>(paragraph, styleId)?.Val?.Value;
                    // A justified paragraph ("both") falls to the left-aligned 0 here, so its
                    // lines are not stretched to the margins as Aspose.Words stretches them.
                    writer.StartParagraph(
                        justification == JustificationValues.Center ? 0.5 : justification == JustificationValues.Right || justification == JustificationValues.End ? 1 : 0,
                        TwipsToPoints(spacing?.Before), spacing?.LineRule?.Value, TwipsToPoints(spacing?.Line),
                        GetFont(paragraph.ParagraphProperties?.ParagraphMarkRunProperties, null, styleId, fontOptions));

                    foreach (Run run in paragraph.Descendants<Run>())
                    {
                        XFont font = GetFont(run.RunProperties, run.RunProperties?.RunStyle?.Val?.Value, styleId, fontOptions);
                        // Only text, tabs and line, page or carriage-return breaks are drawn.
                        // Pictures, drawings and other run content are skipped, whereas
                        // Aspose.Words renders them. A column break only ends the line.
                        foreach (OpenXmlElement content in run.ChildElements)
                        {
                            if (content is Text)
                            {
                                writer.AddText(content.InnerText, font);
                            }
                            else if (content is TabChar)
                            {
                                // A tab becomes four spaces. Aspose.Words instead moves to the
                                // next tab stop.
                                writer.AddText("    ", font);
                            }
                            else if (content is Break || content is CarriageReturn)
                            {
                                writer.EndLine();
                                if ((content as Break)?.Type?.Value == BreakValues.Page)
                                {
                                    writer.BreakPage();
                                }
                            }
                        }
                    }
                    writer.EndLine();
                    writer.AddSpace(TwipsToPoints(spacing?.After));
                }
                writer.Close();
                pdf.Save(fileName);
            }
        }

        private XFont GetFont(OpenXmlElement runProperties, string runStyleId, string paragraphStyleId, XPdfFontOptions fontOptions)
        {
            XFontStyleEx style = XFontStyleEx.Regular;
            if (IsOn(GetRunProperty<Bold>(runProperties, runStyleId, paragraphStyleId)))
            {
                style |= XFontStyleEx.Bold;
            }
            if (IsOn(GetRunProperty<Italic>(runProperties, runStyleId, paragraphStyleId)))
            {
                style |= XFontStyleEx.Italic;
            }
            Underline underline = GetRunProperty<Underline>(runProperties, runStyleId, paragraphStyleId);
            if (underline?.Val != null && underline.Val.Value != UnderlineValues.None)
            {
                style |= XFontStyleEx.Underline;
            }
            string halfPoints = GetRunProperty<FontSize>(runProperties, runStyleId, paragraphStyleId)?.Val?.Value;
            string family = GetRunProperty<RunFonts>(runProperties, runStyleId, paragraphStyleId)?.Ascii?.Value;
            return new XFont(family ?? DEFAULT_FONT_FAMILY, halfPoints != null ? double.Parse(halfPoints, CultureInfo.InvariantCulture) / 2 : DEFAULT_FONT_SIZE, style, fontOptions);
        }

        /// <summary>
        /// A run property from the run itself, its character style, its paragraph's style (each through the
        /// styles it is based on), or else the document's defaults.
        /// </summary>
        private T GetRunProperty<T>(OpenXmlElement runProperties, string runStyleId, string paragraphStyleId) where T : OpenXmlElement
        {
            return runProperties?.GetFirstChild<T>()
                ?? GetStyleProperty<T>(runStyleId, s => s.StyleRunProperties)
                ?? GetStyleProperty<T>(paragraphStyleId, s => s.StyleRunProperties)
                ?? _styles?.DocDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle?.GetFirstChild<T>();
        }

        private T GetParagraphProperty<T>(Paragraph paragraph, string styleId) where T : OpenXmlElement
        {
            return paragraph.ParagraphProperties?.GetFirstChild<T>()
                ?? GetStyleProperty<T>(styleId, s => s.StyleParagraphProperties)
                ?? _styles?.DocDefaults?.ParagraphPropertiesDefault?.ParagraphPropertiesBaseStyle?.GetFirstChild<T>();
        }

        private T GetStyleProperty<T>(string styleId, Func<Style, OpenXmlElement> getProperties) where T : OpenXmlElement
        {
            while (styleId != null && _styles != null)
            {
                Style style = _styles.Elements<Style>().FirstOrDefault(s => s.StyleId == styleId);
                if (style == null)
                {
                    return null;
                }
                T property = getProperties(style)?.GetFirstChild<T>();
                if (property != null)
                {
                    return property;
                }
                styleId = style.BasedOn?.Val?.Value;
            }
            return null;
        }

        /// <summary>
        /// An on/off property is on when present, unless its value says off.
        /// </summary>
        private static bool IsOn(OnOffType property)
        {
            return property != null && (property.Val == null || property.Val.Value);
        }

        private static double TwipsToPoints(StringValue twips)
        {
            return twips?.Value != null ? double.Parse(twips.Value, CultureInfo.InvariantCulture) / TWIPS_PER_POINT : 0;
        }

        /// <summary>
        /// Fills pages from top to bottom, a line at a time.
        /// </summary>
        private class PageWriter
        {
            private readonly PdfDocument _pdf;
            private readonly double _width, _height, _left, _top, _right, _bottom;
            private readonly List<Tuple<string, XFont, double>> _line = new List<Tuple<string, XFont, double>>();
            private XGraphics _graphics;
            private double _y;
            private double _lineWidth;
            private double _alignment;
            private LineSpacingRuleValues? _lineRule;
            private double _lineSpacing;
            private XFont _paragraphFont;

            public PageWriter(PdfDocument pdf, double width, double height, double left, double top, double right, double bottom)
            {
                _pdf = pdf;
                _width = width;
                _height = height;
                _left = left;
                _top = top;
                _right = right;
                _bottom = bottom;
                NewPage();
            }

            /// <summary>
            /// Alignment: 0 left, 0.5 centred, 1 right. The line spacing is a multiple of 240 for the auto rule,
            /// else points; the paragraph font sizes an empty paragraph.
            /// </summary>
            public void StartParagraph(double alignment, double spaceBefore, LineSpacingRuleValues? lineRule, double lineSpacing, XFont paragraphFont)
            {
                _alignment = alignment;
                _lineRule = lineRule;
                _lineSpacing = lineSpacing;
                _paragraphFont = paragraphFont;
                AddSpace(spaceBefore);
            }

            /// <summary>
            /// Adds the text word by word, ending the line before a word that does not fit.
            /// </summary>
            public void AddText(string text, XFont font)
            {
                foreach (Match word in Regex.Matches(text, @"\S+\s*|\s+"))
                {
                    double width = _graphics.MeasureString(word.Value, font).Width;
                    if (_line.Count > 0 && _lineWidth + _graphics.MeasureString(word.Value.TrimEnd(), font).Width > _width - _left - _right)
                    {
                        EndLine();
                        if (word.Value.Trim().Length == 0)
                        {
                            continue;
                        }
                    }
                    _line.Add(Tuple.Create(word.Value, font, width));
                    _lineWidth += width;
                }
            }

            /// <summary>
            /// Draws the pending line below the last one, on a new page when it does not fit.
            /// </summary>
            public void EndLine()
            {
                IEnumerable<XFont> fonts = _line.Count > 0 ? _line.Select(w => w.Item2) : new[] { _paragraphFont };
                double height = fonts.Max(f => f.GetHeight());
                double ascent = fonts.Max(f => f.Size * f.Metrics.Ascent / f.Metrics.UnitsPerEm);
                if (_lineRule == null || _lineRule == LineSpacingRuleValues.Auto)
                {
                    height *= _lineSpacing > 0 ? _lineSpacing * TWIPS_PER_POINT / 240 : 1;
                }
                else
                {
                    height = _lineRule == LineSpacingRuleValues.Exact ? _lineSpacing : Math.Max(height, _lineSpacing);
                }
                // Lines go to the next page one at a time. Keep-with-next, keep-lines-together and
                // widow control are not applied, while Aspose.Words honours them when paginating.
                if (_y + height > _height - _bottom && _y > _top)
                {
                    NewPage();
                }

                if (_line.Count > 0)
                {
                    // Trailing spaces neither count for the alignment nor get underlined.
                    Tuple<string, XFont, double> last = _line[_line.Count - 1];
                    _line[_line.Count - 1] = Tuple.Create(last.Item1.TrimEnd(), last.Item2, _graphics.MeasureString(last.Item1.TrimEnd(), last.Item2).Width);
                    double x = _left + (_width - _left - _right - _line.Sum(w => w.Item3)) * _alignment;
                    foreach (Tuple<string, XFont, double> word in _line)
                    {
                        _graphics.DrawString(word.Item1, word.Item2, XBrushes.Black, x, _y + ascent, XStringFormats.BaseLineLeft);
                        x += word.Item3;
                    }
                }
                _y += height;
                _line.Clear();
                _lineWidth = 0;
            }

            public void AddSpace(double space)
            {
                _y += space;
            }

            /// <summary>
            /// Goes on on a new page, unless nothing stands on this one yet.
            /// </summary>
            public void BreakPage()
            {
                if (_y > _top)
                {
                    NewPage();
                }
            }

            public void Close()
            {
                _graphics.Dispose();
            }

            private void NewPage()
            {
                _graphics?.Dispose();
                PdfPage page = _pdf.AddPage();
                page.Width = XUnit.FromPoint(_width);
                page.Height = XUnit.FromPoint(_height);
                _graphics = XGraphics.FromPdfPage(page);
                _y = _top;
            }
        }
    }
}

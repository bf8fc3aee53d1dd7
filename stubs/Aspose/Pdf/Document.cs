// Stand-in for Aspose.Pdf's Document: reads a PDF's text with PdfPig and writes it as a Word .docx with
// DocumentFormat.OpenXml. Only the members the editor's PDF to Word conversion calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis;
using UglyToad.PdfPig.DocumentLayoutAnalysis.PageSegmenter;
using UglyToad.PdfPig.DocumentLayoutAnalysis.ReadingOrderDetector;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;
using WordDocument = DocumentFormat.OpenXml.Wordprocessing.Document;
using PdfWord = UglyToad.PdfPig.Content.Word;
using PageSize = DocumentFormat.OpenXml.Wordprocessing.PageSize;
using ProgressEventType = Aspose.Pdf.UnifiedSaveOptions.ProgressEventType;

namespace Aspose.Pdf
{
    public class Document
    {
        /// <summary>
        /// A line whose first word is one of these is a list item when bullets are recognized.
        /// </summary>
        private static readonly string[] BULLETS = { "•", "·", "▪", "■", "○", "◦", "-", "–", "*" };
        private const int BULLET_NUMBERING_ID = 1;
        private const int TWIPS_PER_POINT = 20;

        private readonly byte[] _content;

        public Document(string fileName)
        {
            _content = File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// Writes the text as flowing paragraphs, text block by text block in reading order, each source page
        /// starting a new page; bold, italic and size are kept per run.
        /// </summary>
        public void Save(string outputFileName, DocSaveOptions options)
        {
            if (options.Format == DocSaveOptions.DocFormat.Doc)
            {
                throw new NotSupportedException("The Word 97-2003 format (.doc) cannot be written; save as .docx instead.");
            }

            DocstrumBoundingBoxes segmenter = new DocstrumBoundingBoxes(new DocstrumBoundingBoxes.DocstrumBoundingBoxesOptions { WithinLineMultiplier = options.RelativeHorizontalProximity });
            Body body = new Body();
            SectionProperties section = null;
            bool hasBullets = false;
            int pageCount;
            using (PdfDocument pdf = PdfDocument.Open(_content))
            {
                pageCount = pdf.NumberOfPages;
                foreach (Page page in pdf.GetPages())
                {
                    IReadOnlyList<TextBlock> blocks = segmenter.GetBlocks(page.GetWords(NearestNeighbourWordExtractor.Instance));
                    options.ReportProgress(ProgressEventType.SourcePageAnalysed, page.Number, pageCount);

                    bool pageStart = page.Number > 1;
                    foreach (TextBlock block in UnsupervisedReadingOrderDetector.Instance.Get(blocks).OrderBy(b => b.ReadingOrder))
                    {
                        foreach (List<PdfWord> words in SplitParagraphs(block, options.RecognizeBullets))
                        {
                            bool bullet = options.RecognizeBullets && BULLETS.Contains(words[0].Text);
                            hasBullets |= bullet;
                            body.Append(CreateParagraph(bullet ? words.Skip(1).ToList() : words, bullet, pageStart));
                            pageStart = false;
                        }
                    }
                    if (pageStart)
                    {
                        body.Append(CreateParagraph(new List<PdfWord>(), false, true));
                    }
                    if (section == null)
                    {
                        section = new SectionProperties(
                            new PageSize { Width = (uint)Math.Round(page.Width * TWIPS_PER_POINT), Height = (uint)Math.Round(page.Height * TWIPS_PER_POINT) },
                            new PageMargin { Top = 1440, Right = 1440, Bottom = 1440, Left = 1440, Header = 720, Footer = 720, Gutter = 0 });
                    }
                    options.ReportProgress(ProgressEventType.ResultPageCreated, page.Number, pageCount);
                    options.ReportProgress(ProgressEventType.TotalProgress, page.Number * 100 / (pageCount + 1), 100);
                }
            }
            // The page size of the first page, for the whole document; the section properties close the body.
            body.Append(section ?? new SectionProperties());

            using (WordprocessingDocument word = WordprocessingDocument.Create(outputFileName, WordprocessingDocumentType.Document))
            {
                MainDocumentPart mainPart = word.AddMainDocumentPart();
                mainPart.Document = new WordDocument(body);
                if (hasBullets)
                {
                    mainPart.AddNewPart<NumberingDefinitionsPart>().Numbering = new Numbering(
                        new AbstractNum(
                            new Level(
                                new NumberingFormat { Val = NumberFormatValues.Bullet },
                                new LevelText { Val = "•" },
                                new PreviousParagraphProperties(new Indentation { Left = "720", Hanging = "360" })) { LevelIndex = 0 }) { AbstractNumberId = 0 },
                        new NumberingInstance(new AbstractNumId { Val = 0 }) { NumberID = BULLET_NUMBERING_ID });
                }
            }
            for (int i = 1; i <= pageCount; i++)
            {
                options.ReportProgress(ProgressEventType.ResultPageSaved, i, pageCount);
            }
            options.ReportProgress(ProgressEventType.TotalProgress, 100, 100);
        }

        /// <summary>
        /// The block's words, one list a paragraph: a line whose last word's style differs from the line before's
        /// (a heading above its text), that lies more than one and a half times the block's closest line spacing
        /// below the line before, or, when bullets are recognized, that starts with a bullet, starts a new one.
        /// </summary>
        private static IEnumerable<List<PdfWord>> SplitParagraphs(TextBlock block, bool recognizeBullets)
        {
            List<PdfWord> words = new List<PdfWord>();
            (bool Bold, bool Italic, string HalfPoints) lastStyle = default;
            double lineSpacing = block.TextLines.Zip(block.TextLines.Skip(1), (above, below) => above.BoundingBox.Bottom - below.BoundingBox.Bottom).DefaultIfEmpty().Min();
            double lastBottom = 0;
            foreach (TextLine line in block.TextLines)
            {
                (bool Bold, bool Italic, string HalfPoints) style = GetStyle(line.Words[line.Words.Count - 1]);
                if (words.Count > 0 && (!style.Equals(lastStyle) || lastBottom - line.BoundingBox.Bottom > 1.5 * lineSpacing || recognizeBullets && BULLETS.Contains(line.Words[0].Text)))
                {
                    yield return words;
                    words = new List<PdfWord>();
                }
                words.AddRange(line.Words);
                lastStyle = style;
                lastBottom = line.BoundingBox.Bottom;
            }
            yield return words;
        }

        /// <summary>
        /// Bold, italic and size in half-points of the word's first letter.
        /// </summary>
        private static (bool Bold, bool Italic, string HalfPoints) GetStyle(PdfWord word)
        {
            Letter letter = word.Letters[0];
            string fontName = letter.FontName ?? string.Empty;
            return (letter.FontDetails.IsBold || fontName.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0,
                letter.FontDetails.IsItalic || fontName.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || fontName.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0,
                ((int)Math.Round(letter.PointSize * 2)).ToString());
        }

        /// <summary>
        /// One paragraph, with a run for each stretch of words of the same bold, italic and size.
        /// </summary>
        private static Paragraph CreateParagraph(List<PdfWord> words, bool bullet, bool pageBreakBefore)
        {
            ParagraphProperties properties = new ParagraphProperties();
            if (pageBreakBefore)
            {
                properties.Append(new PageBreakBefore());
            }
            if (bullet)
            {
                properties.Append(new NumberingProperties(new NumberingLevelReference { Val = 0 }, new NumberingId { Val = BULLET_NUMBERING_ID }));
            }
            Paragraph paragraph = new Paragraph(properties);

            Run run = null;
            (bool Bold, bool Italic, string HalfPoints) runStyle = default;
            foreach (PdfWord word in words)
            {
                (bool Bold, bool Italic, string HalfPoints) style = GetStyle(word);
                if (run != null && style.Equals(runStyle))
                {
                    run.GetFirstChild<Text>().Text += " " + word.Text;
                    continue;
                }
                RunProperties runProperties = new RunProperties();
                if (style.Bold)
                {
                    runProperties.Append(new Bold());
                }
                if (style.Italic)
                {
                    runProperties.Append(new Italic());
                }
                runProperties.Append(new FontSize { Val = style.HalfPoints });
                run = new Run(runProperties, new Text((run == null ? "" : " ") + word.Text) { Space = SpaceProcessingModeValues.Preserve });
                runStyle = style;
                paragraph.Append(run);
            }
            return paragraph;
        }
    }
}

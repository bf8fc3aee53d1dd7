// Stands in for the commercial O2S.Components.PDF4NET library: a PDF document, its pages and information, loaded,
// changed and saved through PDFsharp. Only the members the editor calls.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using O2S.Components.PDF4NET.Forms;
using O2S.Components.PDF4NET.Graphics;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace O2S.Components.PDF4NET
{
    /// <summary>
    /// A PDF document read whole from a stream (the stream may be closed afterwards), changed in memory and saved.
    /// </summary>
    public class PDFDocument : IDisposable
    {
        private readonly PdfDocument _document;
        private readonly ReadOnlyCollection<PDFPage> _pages;

        /// <summary>Set when a text or choice value is written: viewers then rebuild those fields' appearances.</summary>
        internal bool _appearancesChanged;

        public PDFDocument(Stream stream)
        {
            SystemFontResolver.Install();
            _document = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
            _pages = _document.Pages.Cast<PdfPage>().Select(page => new PDFPage(this, page)).ToList().AsReadOnly();
        }

        /// <summary>Stored only; it changes nothing.</summary>
        public string SerialNumber { get; set; }

        /// <summary>The document's form: every terminal field listed by /AcroForm.</summary>
        public PDFForm Form
        {
            get { return new PDFForm(PDFFieldCollection.OfDocument(this)); }
        }

        public PDFDocumentInformation DocumentInformation
        {
            get { return new PDFDocumentInformation(_document.Info.Author); }
        }

        /// <summary>The pages, from index 0.</summary>
        public ReadOnlyCollection<PDFPage> Pages
        {
            get { return _pages; }
        }

        internal PdfDictionary AcroForm
        {
            get { return _document.Internals.Catalog.Elements.GetDictionary("/AcroForm"); }
        }

        internal PDFPage PageOf(PdfDictionary annotation)
        {
            return _pages.FirstOrDefault(page => page.HasAnnotation(annotation));
        }

        /// <summary>
        /// Writes the document with its field values and what was drawn on the pages; the file is written only once the
        /// whole document is ready, so it may be the file the document was read from. PDFsharp saves a document once:
        /// the file is opened first, so that one that cannot be written leaves the document as it was, without what was
        /// drawn for this save, to be saved elsewhere.
        /// </summary>
        public void Save(string fileName)
        {
            FileStream file = null;
            try
            {
                file = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
            }
            finally
            {
                foreach (PDFPage page in _pages)
                    page.CloseCanvas(file != null);
            }
            if (_appearancesChanged && AcroForm != null)
                AcroForm.Elements.SetBoolean("/NeedAppearances", true);
            using (file)
            using (var memory = new MemoryStream())
            {
                _document.Save(memory, false);
                file.SetLength(0);
                memory.WriteTo(file);
            }
        }

        public void Dispose()
        {
            _document.Dispose();
        }
    }

    /// <summary>The document's /Info entries that the editor shows.</summary>
    public class PDFDocumentInformation
    {
        internal PDFDocumentInformation(string author)
        {
            Author = author;
        }

        /// <summary>/Author, "" when absent.</summary>
        public string Author { get; }
    }

    /// <summary>
    /// One page. Positions are in points from the top-left corner of the page as a viewer shows it, that is after its
    /// crop box and /Rotate are applied, y going down.
    /// </summary>
    public class PDFPage
    {
        internal readonly PDFDocument _document;
        internal readonly PdfPage _page;
        private readonly XMatrix _displayToPdf;
        private PDFGraphics _canvas;

        internal PDFPage(PDFDocument document, PdfPage page)
        {
            _document = document;
            _page = page;
            PdfRectangle box = page.Elements.GetRectangle("/CropBox");
            if (box.IsZero)
                box = page.Elements.GetRectangle("/MediaBox");
            double left = Math.Min(box.X1, box.X2), right = Math.Max(box.X1, box.X2);
            double bottom = Math.Min(box.Y1, box.Y2), top = Math.Max(box.Y1, box.Y2);
            // Shown point (X, Y) to PDF user space, for a page turned clockwise by /Rotate.
            switch ((page.Elements.GetInteger("/Rotate") % 360 + 360) % 360)
            {
                case 90:
                    _displayToPdf = new XMatrix(0, 1, 1, 0, left, bottom);
                    break;
                case 180:
                    _displayToPdf = new XMatrix(-1, 0, 0, 1, right, bottom);
                    break;
                case 270:
                    _displayToPdf = new XMatrix(0, -1, -1, 0, right, top);
                    break;
                default:
                    _displayToPdf = new XMatrix(1, 0, 0, -1, left, top);
                    break;
            }
        }

        /// <summary>The fields that have a widget on this page, each with only its widgets on this page.</summary>
        public PDFFieldCollection Fields
        {
            get { return PDFFieldCollection.OfPage(this); }
        }

        /// <summary>
        /// Draws onto the page, over its content; the same object until the document is saved. The save puts what was
        /// drawn on the pages one page after the other: pages may share a resource dictionary (such as /Font), and
        /// PDFsharp picks the names a page adds from those present when the page first adds one.
        /// </summary>
        public PDFGraphics Canvas
        {
            get
            {
                if (_canvas == null)
                    _canvas = new PDFGraphics();
                return _canvas;
            }
        }

        internal RectangleF ToDisplay(PdfRectangle rectangle)
        {
            XMatrix pdfToDisplay = _displayToPdf;
            pdfToDisplay.Invert();
            XPoint a = pdfToDisplay.Transform(new XPoint(rectangle.X1, rectangle.Y1));
            XPoint b = pdfToDisplay.Transform(new XPoint(rectangle.X2, rectangle.Y2));
            return RectangleF.FromLTRB((float)Math.Min(a.X, b.X), (float)Math.Min(a.Y, b.Y), (float)Math.Max(a.X, b.X), (float)Math.Max(a.Y, b.Y));
        }

        internal bool HasAnnotation(PdfDictionary annotation)
        {
            PdfArray annotations = _page.Elements.GetArray("/Annots");
            return annotations != null && Enumerable.Range(0, annotations.Elements.Count).Any(i => annotations.Elements.GetDictionary(i) == annotation);
        }

        /// <summary>Puts what was drawn on the canvas onto the page, or drops it, and ends the canvas.</summary>
        internal void CloseCanvas(bool draw)
        {
            if (_canvas != null && draw)
            {
                // PDFsharp's page space: x from the left of the user space origin, y down from the media box height.
                XMatrix toPage = _displayToPdf;
                toPage.Append(new XMatrix(1, 0, 0, -1, 0, _page.Height.Point));
                using (XGraphics graphics = XGraphics.FromPdfPage(_page, XGraphicsPdfPageOptions.Append))
                {
                    graphics.MultiplyTransform(toPage);
                    _canvas.DrawOn(graphics);
                }
            }
            _canvas = null;
        }
    }
}

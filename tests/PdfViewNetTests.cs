/*
 * Exercises EngineV1 and its FileManager through the calls the viewer's readers make. Each test
 * opens an engine and a document with Open, then drives navigation, DPI and form filling through
 * Render and reads pixels of the returned bitmap. The two documents are written to the temp folder
 * once, when the class is first used. The last tests count the engines and documents PDFium holds
 * open by reading a private static counter through reflection. Each takes its baseline after
 * forcing finalizers, so readers left over by earlier tests do not skew it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.IO.PDFRead;
using PdfViewNet;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>003 driven the way 001's PDFiumWrapperRef drives it: an engine per file, navigate, DPI, form filling, render; and 001's readers letting it go.</summary>
    public class PdfViewNetTests
    {
        // Page 1 is Letter and empty; page 2 is 300 x 200 pt with a blue box from (50, 50) to (150, 100).
        static readonly string TwoPages = TestPdf.Write("pdfviewnet-two-pages.pdf",
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 200] /Contents 5 0 R >>",
            TestPdf.Stream("0 0 1 rg 50 50 100 50 re f"));

        // One 200 x 100 pt page whose text field fills (20, 20) to (180, 80) and holds "WWW".
        static readonly string Form = TestPdf.Write("pdfviewnet-form.pdf",
            "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R] /DR << /Font << /Helv 5 0 R >> >> >> >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] /Annots [4 0 R] >>",
            "<< /Type /Annot /Subtype /Widget /FT /Tx /T (name) /V (WWW) /Rect [20 20 180 80] /P 3 0 R /F 4 /DA (/Helv 30 Tf 0 g) >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");

        [Fact]
        public void GivesThePageCountAndEachPageSizeByIndex()
        {
            Open(TwoPages, file =>
            {
                Assert.Equal(2, file.GetPagesCount());
                double w = 0, h = 0;
                // GetPageSizeByIndex reports success with true and writes the size in points into
                // w and h. Indexes are 0-based, so index 1 is the 300 x 200 page.
                Assert.True(file.GetPageSizeByIndex(0, ref w, ref h));
                Assert.Equal((612.0, 792.0), (w, h));
                Assert.True(file.GetPageSizeByIndex(1, ref w, ref h));
                Assert.Equal((300.0, 200.0), (w, h));
                // Index 2 is one past the last page, and the call returns false rather than
                // throwing.
                Assert.False(file.GetPageSizeByIndex(2, ref w, ref h));
            });
        }

        [Fact]
        public void RendersAPageAtTheResolutionAsked()
        {
            Open(TwoPages, file =>
            {
                // At DPI 100 the engine gives one pixel per point, so scale is 1 for 100 and 2 for
                // 200. The asserts below multiply point positions by it.
                foreach (int dpi in new[] { 100, 200 })
                {
                    using (Bitmap page = Render(file, 1, dpi, false))
                    {
                        int scale = dpi / 100;
                        Assert.Equal(new Size(300 * scale, 200 * scale), page.Size);
                        // GetPageWidth and GetPageHeight stay in points whatever DPI was set.
                        Assert.Equal((300, 200), (file.GetPageWidth(), file.GetPageHeight()));
                        // The bitmap's own resolution stays 96 at both DPIs; only its pixel size
                        // changes.
                        Assert.Equal(96f, page.HorizontalResolution);
                        // The box's middle, (100, 75) pt, is 125 pt from the top.
                        Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), page.GetPixel(100 * scale, 125 * scale).ToArgb());
                        // (200, 125) lies right of the box, which ends at x = 150, so it is page
                        // white.
                        Assert.Equal(Color.White.ToArgb(), page.GetPixel(200 * scale, 125 * scale).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void RendersThePageAgainAtANewResolutionWithoutNavigating()
        {
            Open(TwoPages, file =>
            {
                // Rendering page 1 once makes it the current page.
                Render(file, 1, 100, false).Dispose();
                file.SetDPI(200);
                // There is no NavigateToPage here: RenderPage must reuse the current 300 x 200 pt
                // page at the new DPI, which doubles it to 600 x 400.
                using (Bitmap page = file.RenderPage())
                    Assert.Equal(new Size(600, 400), page.Size);
            });
        }

        [Fact]
        public void DrawsFormFieldValuesOnlyWithFillForm()
        {
            Open(Form, file =>
            {
                // The widget has no appearance stream, so without form filling nothing may be
                // drawn in its rectangle. With form filling, the 30 pt value text must darken well
                // over 100 pixels.
                Assert.Equal(0, DarkPixelsInField(file, false));
                Assert.True(DarkPixelsInField(file, true) > 100);
            });
        }

        [Fact]
        public void ClosingAnotherEngineLeavesOpenDocumentsWorking()
        {
            Open(TwoPages, file =>
            {
                // A second engine is opened, closed and disposed inside the first one's callback,
                // before the first document renders again.
                Open(Form, other => { });
                using (Bitmap page = Render(file, 1, 100, false))
                    Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), page.GetPixel(100, 125).ToArgb());
            });
        }

        [Fact]
        public void OpeningAMissingFileThrows()
        {
            using (var engine = new EngineV1())
            {
                engine.InitEngine();
                // OpenFile reports a missing path with IOException, and the engine is still closed
                // afterwards.
                Assert.Throws<IOException>(() => engine.OpenFile(Path.Combine(Path.GetTempPath(), "no-such-file.pdf")));
                engine.CloseEngine();
            }
        }

        [Fact]
        public void ADisposedReaderClosesItsDocumentAndEngine()
        {
            // The count after the wrapper is disposed must come back exactly to this settled
            // baseline.
            int open = OpenInPdfiumSettled();
            using (var wrapper = new PDFiumWrapperRef())
                wrapper.LoadPDF(TwoPages);
            Assert.Equal(open, OpenInPdfium());
        }

        [Fact]
        public void ASaveClosesTheDocumentsReadBeforeIt()
        {
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            int open = OpenInPdfiumSettled();
            using (var reader = new DirectPDFReader(TwoPages))
            {
                // Reading a page opens the document in PDFium. After SaveToFile the count must be
                // back at the baseline, although the reader is not disposed yet.
                reader.GetPage(1, false).Dispose();
                Assert.True(reader.SaveToFile(saved));
                Assert.Equal(open, OpenInPdfium());
            }
            File.Delete(saved);
        }

        [Fact]
        public void APageCacheOverItsSizeDisposesThePageItDrops()
        {
            // The cache holds one item. Adding a second must drop the first, and the test expects
            // the dropped item's Image to be null afterwards.
            using (var cache = new GraphicItemsCache(1))
            {
                cache.TryAddItem(0, new GraphicItem { ItemIndex = 1, Image = new Bitmap(2, 2) });
                // Reaches into the private _cache dictionary to keep a reference to the stored
                // item itself, which its entry exposes through an Item property.
                object entry = ((System.Collections.IDictionary)Editor.Private(cache, "_cache"))[0];
                var cached = (GraphicItem)entry.GetType().GetProperty("Item").GetValue(entry);
                // The pause makes the second addition come strictly later than the first.
                System.Threading.Thread.Sleep(1);
                cache.TryAddItem(1, new GraphicItem { ItemIndex = 2, Image = new Bitmap(2, 2) });
                Assert.Null(cached.Image);
            }
        }

        /// <summary>The engines and documents that PDFium holds open.</summary>
        static int OpenInPdfium()
        {
            // Reads the private static _libraryUsers of Module1 in the engine's assembly. If
            // either name is not found, the reflection chain throws.
            return (int)typeof(EngineV1).Assembly.GetType("Module1").GetField("_libraryUsers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>The same, once readers that earlier tests let go are finalized.</summary>
        static int OpenInPdfiumSettled()
        {
            // Collect queues unreachable readers for finalization, and WaitForPendingFinalizers
            // lets their finalizers run before the count is read.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return OpenInPdfium();
        }

        static int DarkPixelsInField(FileManager file, bool fillForm)
        {
            int dark = 0;
            using (Bitmap page = Render(file, 0, 100, fillForm))
            {
                // The field spans (20, 20) to (180, 80) pt on a 100 pt tall page. Flipped to
                // top-down rows, it covers the same rows 20 to 80, and at DPI 100 pixels equal
                // points.
                for (int x = 20; x < 180; x++)
                    for (int y = 20; y < 80; y++)
                        if (page.GetPixel(x, y).GetBrightness() < 0.5f)
                            dark++;
            }
            return dark;
        }

        /// <summary>
        /// Sets up and tears down in the order the engine needs: init, open, use, close file, close
        /// engine. If use throws, CloseFile and CloseEngine are skipped and only Dispose runs.
        /// </summary>
        internal static void Open(string path, Action<FileManager> use)
        {
            using (var engine = new EngineV1())
            {
                engine.InitEngine();
                FileManager file = engine.OpenFile(path);
                use(file);
                file.CloseFile();
                engine.CloseEngine();
            }
        }

        // As PDFiumWrapperRef.LoadPage, then DrawPage.
        internal static Bitmap Render(FileManager file, int page, int dpi, bool fillForm)
        {
            // The test fails here if the page index is out of range, before DPI or form filling
            // are set.
            Assert.True(file.NavigateToPage(page));
            file.SetDPI(dpi);
            file.SetFillForm(fillForm);
            // RenderPage's bitmap is disposed when the using block ends, so the caller gets a
            // clone that it owns and must dispose.
            using (Bitmap image = file.RenderPage())
                return (Bitmap)image.Clone();
        }
    }
}

/*
 * Drives the PDF editor's main window through whole user tasks and checks what it shows: tabs
 * opened by a drop or closed, view modes, zoom, page navigation, form filling and the left panel.
 * Each test writes its PDFs with TestPdf, then hands Run a list of steps that get the window in
 * turn. A step returns false while what it waits for, such as a loaded document or a drawn page,
 * isn't there yet. Checks on drawn pages go through Dark, the share of dark pixels in the view, so
 * a black page in sight can be told from a white one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.MainView;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>Opening by drop, tabs, view modes, zoom, page navigation and the left panel.</summary>
    public class ViewJobsTests
    {
        /// <summary>Pages one and three are black all over, two and four white.</summary>
        static string FourPages()
        {
            // Going by the references, the n-th string is object n, so pages 3 and 6 share the
            // black fill stream 4, while pages 5 and 7 have no contents and stay white.
            return TestPdf.Write(Path.GetRandomFileName() + " four pages.pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 5 0 R 6 0 R 7 0 R] /Count 4 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 4 0 R >>",
                TestPdf.Stream("0 g 0 0 300 400 re f"),
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 4 0 R >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>");
        }

        /// <summary>
        /// The media box is spliced in as given, so "0 0 6000 400" makes one blank page 6000 wide
        /// and 400 high.
        /// </summary>
        static string OnePage(string mediaBox)
        {
            return TestPdf.Write(Path.GetRandomFileName() + " one page.pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [" + mediaBox + "] >>");
        }

        /// <summary>Three 300 x 400 pages, the first black all over, the others white; a text field on the last.</summary>
        static string ThreePagesWithAFieldOnTheLast()
        {
            // The Kids list puts object 7, the black page, first, and object 4 last; object 4 is
            // the page whose /Annots holds the widget 5, which is also the form's only field.
            return TestPdf.Write(Path.GetRandomFileName() + " odd form.pdf",
                "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [5 0 R] /DA (/Helv 12 Tf 0 g) /DR << /Font << /Helv 6 0 R >> >> >> >>",
                "<< /Type /Pages /Kids [7 0 R 3 0 R 4 0 R] /Count 3 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Annots [5 0 R] >>",
                "<< /Type /Annot /Subtype /Widget /F 4 /P 4 0 R /FT /Tx /T (name) /V (Ann) /Rect [20 340 280 380] >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 8 0 R >>",
                TestPdf.Stream("0 g 0 0 300 400 re f"));
        }

        /// <summary>
        /// The cast throws if the editor's view isn't an IPdfViewContainer, which fails the test at
        /// once.
        /// </summary>
        static IPdfViewContainer View(Form window)
        {
            return (IPdfViewContainer)Editor.View(window);
        }

        /// <summary>
        /// The box reads as "current of count", for example "3 of 4" on the third of four pages.
        /// </summary>
        static string PageBox(Form window)
        {
            return Editor.Field<TextBox>(window, "txtPageNumber").Text;
        }

        /// <summary>Types the page into the page box and presses Enter.</summary>
        static void GoToPage(Form window, string page)
        {
            // The box is focused before its text is set and Enter raised, the same order as a user
            // typing into it.
            TextBox box = Editor.Field<TextBox>(window, "txtPageNumber");
            box.Focus();
            box.Text = page;
            Editor.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        /// <summary>
        /// Single throws unless the view holds exactly one PdfViewBase.
        /// </summary>
        static PdfViewBase PageView(Form window)
        {
            return Editor.View(window).Controls.OfType<PdfViewBase>().Single();
        }

        /// <summary>
        /// The field is stored as a RibbonItem, so the cast to RibbonButton is what gives
        /// PerformClick.
        /// </summary>
        static void FillForm(Form window)
        {
            ((RibbonButton)Editor.Field<RibbonItem>(window, "btnFillForm")).PerformClick();
        }

        /// <summary>The share of the view's area drawn dark, from 0 to 1.</summary>
        static double Dark(Form window)
        {
            Control view = View(window).AsControl;
            // The cast to double keeps the division from being integral: 3000 dark pixels in a 100
            // by 50 view give 0.6, not 0.
            return Editor.DarkPixels(view) / (double)(view.Width * view.Height);
        }

        static void Run(string[] files, string[] args, params Func<Form, bool>[] steps)
        {
            // The files are deleted in the finally block, so they go even when an assertion in a
            // step throws.
            try
            {
                Editor.Run(args, steps);
            }
            finally
            {
                // The files deleted and the files opened are separate lists, as some tests open
                // only some files at start and drop the rest.
                foreach (string file in files)
                    File.Delete(file);
            }
        }

        [Fact]
        public void FilesDroppedOnTheWindowOpenInATabEachOrBringTheirTabForward()
        {
            string[] files = { FourPages(), OnePage("0 0 300 400") };
            // Only the first file is opened at start; the second comes by the drop.
            Run(files, new[] { files[0] }, window =>
            {
                TabControl tabs = Editor.Field<TabControl>(window, "tabControlPages");
                // False until the first document has its tab.
                if (tabs.TabCount != 1)
                    return false;
                // The drop offers both files, the one already open and a new one.
                DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                Editor.Raise(window, "OnDragEnter", drop);
                // Entering with file data must accept a copy, or the drop that follows would be
                // refused by a user's system.
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                Editor.Raise(window, "OnDragDrop", drop);
                // Two tabs, not three: the file already open is not opened again.
                Assert.Equal(2, tabs.TabCount);
                // The last new file's tab is selected, and its text is compared after trimming.
                Assert.Equal(Path.GetFileName(files[1]), tabs.SelectedTab.Text.Trim());
                Assert.Equal("1 of 1", PageBox(window));
                return true;
            });
        }

        [Fact]
        public void SelectingATabBringsBackItsPageThumbnailsAndView()
        {
            string[] files = { FourPages(), OnePage("0 0 300 400") };
            // Both are set by the first step and read by the third, so they live outside the
            // lambdas.
            ThumbnalisViewer thumbnails = null;
            TabControl tabs = null;
            Run(files, files,
                window =>
                {
                    thumbnails = Editor.Field<ThumbnalisViewer>(window, "thumbnalisViewer");
                    tabs = Editor.Field<TabControl>(window, "tabControlPages");
                    if (tabs.TabCount != 2)
                        return false;
                    tabs.SelectedIndex = 0;
                    Editor.Field<Button>(window, "btnNextPage").PerformClick();
                    Editor.Field<Button>(window, "btnNextPage").PerformClick();
                    // Two clicks on Next from the first page land on the third.
                    Assert.Equal("3 of 4", PageBox(window));
                    tabs.SelectedIndex = 1;
                    Assert.Equal("1 of 1", PageBox(window));
                    // The thumbnails follow the selected tab's document.
                    Assert.Equal(files[1], thumbnails.GetState().Reader.FileName);
                    return true;
                },
                // The second file's page is white, the first file's third page black.
                window => Dark(window) < 0.05,
                window =>
                {
                    tabs.SelectedIndex = 0;
                    Assert.Equal("3 of 4", PageBox(window));
                    Assert.Equal(files[0], thumbnails.GetState().Reader.FileName);
                    // The thumbnail selection counts from 0, so 2 is the third page the first tab
                    // was left on.
                    Assert.Equal(2, thumbnails.SelectItem);
                    return true;
                },
                window => Dark(window) > 0.2);
        }

        [Fact]
        public void ClosingTheMiddleTabShowsThePageOfTheTabThatTakesItsPlace()
        {
            string[] files = { OnePage("0 0 300 400"), OnePage("0 0 300 400"), FourPages() };
            Run(files, files,
                window =>
                {
                    TabControl tabs = Editor.Field<TabControl>(window, "tabControlPages");
                    if (tabs.TabCount != 3)
                        return false;
                    // The tab's close button: centred from top to bottom, as far from the right as from the top.
                    Rectangle tab = tabs.GetTabRect(1);
                    // For a tab whose rectangle has Right 200, Top 0 and Height 20, the click
                    // lands at x 189, y 10.
                    Editor.Raise(tabs, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, tab.Right - 1 - tab.Height / 2, tab.Top + tab.Height / 2, 0));
                    Assert.Equal(2, tabs.TabCount);
                    // Closing the second of three tabs brings the third, the four-page file, into
                    // its place, and its black first page is what the next step waits for.
                    Assert.Equal(files[2], View(window).GetImageReader().FileName);
                    return true;
                },
                window => Dark(window) > 0.2);
        }

        [Fact]
        public void EachViewModeButtonSetsItsModeMarksItAndFitsThePagesToTheWidth()
        {
            // The first step waits until the four-page file is loaded.
            List<Func<Form, bool>> steps = new List<Func<Form, bool>> { window => PageBox(window) == "1 of 4" };
            // Ribbon and status-bar buttons in turn; a twin mode shows the black first page beside
            // the white second, a single mode the first page alone at the width of the view.
            foreach (var mode in new[] {
                Tuple.Create("rbShowOnly2Pages", EDisplayMode.TwinSet), Tuple.Create("btnShow1Column", EDisplayMode.SingleFlow),
                Tuple.Create("rbShow2Columns", EDisplayMode.TwinFlow), Tuple.Create("btnShowOnly1Page", EDisplayMode.SingleSet) })
            {
                // "rbShowOnly2Pages" gives "ShowOnly2Pages", so each mode is found under both its
                // ribbon name "rb…" and its status-bar name "btn…" whichever of the two was
                // clicked.
                string name = mode.Item1.Substring(mode.Item1.IndexOf("Show"));
                // Declared inside the loop, as is mode in a foreach, so each lambda keeps its own
                // mode and not the last one.
                bool twin = mode.Item2 == EDisplayMode.TwinSet || mode.Item2 == EDisplayMode.TwinFlow;
                steps.Add(window =>
                {
                    if (mode.Item1.StartsWith("rb"))
                        Editor.Field<RibbonButton>(window, mode.Item1).PerformClick();
                    else
                        Editor.Field<Button>(window, mode.Item1).PerformClick();
                    Assert.Equal(mode.Item2, View(window).DisplayMode);
                    // The ribbon button of the mode is checked and its status-bar twin drawn
                    // standard, so both show the mode whichever was clicked.
                    Assert.True(Editor.Field<RibbonButton>(window, "rb" + name).Checked, name);
                    Assert.Equal(FlatStyle.Standard, Editor.Field<Button>(window, "btn" + name).FlatStyle);
                    // Fitting to the width changes the zoom, and the zoom box must show the new
                    // value as a whole percent.
                    Assert.Equal(string.Format("{0:P0}", View(window).ZoomLevel), Editor.Field<ComboBox>(window, "selZoom").Text);
                    return true;
                });
                // A black page beside a white one darkens about half the view less the margins,
                // hence 0.25 to 0.6; a single black page at full width covers over 0.7.
                steps.Add(window => twin ? Dark(window) > 0.25 && Dark(window) < 0.6 : Dark(window) > 0.7);
            }
            string[] file = { FourPages() };
            Run(file, file, steps.ToArray());
        }

        [Fact]
        public void TwoPagesZoomsTheLastSetOfAnOddPageCountFormWithItsFieldRead()
        {
            string[] file = { ThreePagesWithAFieldOnTheLast() };
            Run(file, file, window =>
            {
                if (PageBox(window) != "1 of 3")
                    return false;
                Editor.Field<Button>(window, "btnShowOnly2Pages").PerformClick();
                // On three pages in sets of two, the third page is alone in the last set.
                GoToPage(window, "3");
                Editor.Field<Button>(window, "btnZoomOut").PerformClick();
                PdfViewBase set = PageView(window);
                // The pages of the current set are read from private fields of the layout
                // template.
                GraphicItem[] pages = (GraphicItem[])Editor.Private(Editor.Private(set, "_layoutTemplate"), "_pages");
                // The test expects the set's first slot to hold the third page, the one that has
                // the field.
                Assert.Equal(3, pages[0].ItemIndex);
                // The one field is the text field named by /T in the PDF, so the form was read for
                // that page after the zoom.
                Assert.Equal("name", pages[0].Fields.Single().Name);
                return true;
            });
        }

        [Fact]
        public void AColumnViewAfterFillFormShowsThePageOfThePageBoxFromItsTop()
        {
            string[] file = { ThreePagesWithAFieldOnTheLast() };
            Func<Form, int> pageTop = window =>
            {
                PdfViewBase flow = PageView(window);
                // Index 2 is the third page's rectangle at the view's current zoom.
                return ((ILayoutTemplate)Editor.Private(flow, "_layoutTemplate")).GetPagesStretched(flow.ZoomLevel)[2].Top;
            };
            Run(file, file, window =>
            {
                if (PageBox(window) != "1 of 3")
                    return false;
                GoToPage(window, "3");
                FillForm(window);
                Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                Assert.Equal("3 of 3", PageBox(window));
                // The highlighted page counts from 0, so 2 is the third page the box shows.
                Assert.Equal(2, View(window).GetHighlighedPage());
                int top = pageTop(window);
                GoToPage(window, "3");
                // Going again to the page already shown must not move the third page, so the
                // column view already showed it from its top.
                Assert.Equal(pageTop(window), top);
                return true;
            });
        }

        [Fact]
        public void FillFormInAColumnViewReadsEveryPageInSightAgain()
        {
            string[] file = { ThreePagesWithAFieldOnTheLast() };
            Run(file, file,
                window =>
                {
                    if (PageBox(window) != "1 of 3")
                        return false;
                    Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                    GoToPage(window, "2");
                    // Back by 200 pixels: the end of the black first page comes in sight above the second.
                    Editor.Raise(PageView(window), "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 200));
                    return true;
                },
                window => Dark(window) > 0.2,
                window =>
                {
                    FillForm(window);
                    // Each page in sight is read again, so none is drawn blank.
                    PdfViewBase flow = PageView(window);
                    NFlowLayout layout = (NFlowLayout)Editor.Private(flow, "_layoutTemplate");
                    // ItemIndex counts from 1 here: pages 1 and 2 are the ones in sight after the
                    // scroll.
                    Assert.Equal(new[] { 1, 2 }, layout.GetAlreadyAvailablePages().Select(page => page.ItemIndex));
                    return true;
                });
        }

        [Fact]
        public void TheColumnLayoutPutsEachPageUnderThePageAboveItWhateverItsHeight()
        {
            // A page twice as high as the two after it.
            string[] file = { TestPdf.Write(Path.GetRandomFileName() + " tall first page.pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R 4 0 R] /Count 3 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 800] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>") };
            Run(file, file, window =>
            {
                if (PageBox(window) != "1 of 3")
                    return false;
                Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                PdfViewBase flow = PageView(window);
                Rectangle[] pages = ((ILayoutTemplate)Editor.Private(flow, "_layoutTemplate")).GetPagesStretched(flow.ZoomLevel);
                // The gaps above the second and third pages may differ by at most one pixel, so
                // the tall first page doesn't push the second out of line.
                Assert.Equal(pages[1].Top - pages[0].Bottom, pages[2].Top - pages[1].Bottom, 1.0);
                return true;
            });
        }

        [Fact]
        public void TheSliderPlusMinusRibbonButtonsAndZoomBoxZoomTheView()
        {
            TrackBar slider = null;
            ComboBox box = null;
            // The check takes no window, so it reads the view through Program.Form.
            Action<double> zoomed = zoom =>
            {
                Assert.Equal(zoom, View(Program.Form).ZoomLevel, 3);
                // The slider holds the zoom as a truncated percent: 1.75 gives 175.
                Assert.Equal((int)(zoom * 100), slider.Value);
                Assert.Equal(string.Format("{0:P0}", zoom), box.Text);
            };
            string[] file = { FourPages() };
            Run(file, file,
                window =>
                {
                    slider = Editor.Field<TrackBar>(window, "sliderZoom");
                    box = Editor.Field<ComboBox>(window, "selZoom");
                    if (PageBox(window) != "1 of 4")
                        return false;
                    slider.Value = 200;
                    // Setting Value alone raises no Scroll, so the event is raised as a user's
                    // drag would.
                    Editor.Raise(slider, "OnScroll", EventArgs.Empty);
                    zoomed(2.0);
                    Editor.Field<Button>(window, "btnZoomOut").PerformClick();
                    // From 200 %, one Zoom out gives 175 %, and one Zoom in brings back 200 %.
                    zoomed(1.75);
                    Editor.Field<RibbonButton>(window, "rbButtonZoomIn").PerformClick();
                    zoomed(2.0);
                    // Picking an item from the list zooms without Enter.
                    box.SelectedItem = "50 %";
                    zoomed(0.5);
                    box.Focus();
                    box.Text = "300";
                    // Typed text needs Enter to take effect; "300" gives 3.0.
                    Editor.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    zoomed(3.0);
                    return true;
                },
                // At 300 % the black first page covers the whole view.
                window => Dark(window) > 0.9);
        }

        [Fact]
        public void ATextAddedToAPageScrolledOutOfAZoomedColumnViewIsScrolledIntoSight()
        {
            // Two blank pages, both much wider than the view at 400 %.
            string[] file = { TestPdf.Write(Path.GetRandomFileName() + " wide pages.pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 3 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 1000 400] >>") };
            Run(file, file,
                window =>
                {
                    if (PageBox(window) != "1 of 2")
                        return false;
                    Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                    ComboBox box = Editor.Field<ComboBox>(window, "selZoom");
                    box.Focus();
                    box.Text = "400";
                    Editor.Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    // Down to the end of the second page, which leaves the first, the highlighted
                    // one, out of sight.
                    Editor.Raise(PageView(window), "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -100000));
                    // The new text goes to the highlighted page, which is now out of sight.
                    Editor.Field<RibbonButton>(window, "btnTextOverlay").PerformClick();
                    return true;
                },
                // The text goes to the middle of the first page, and the view to the text (the
                // scrollbars' arrows alone make far less).
                window => Dark(window) > 0.001);
        }

        [Fact]
        public void AViewModeThatFitsAPageWiderThanTheSmallestZoomLeavesTheSliderAtItsMinimum()
        {
            // A page 6000 wide needs a zoom below 0.25 to fit a view of ordinary width.
            string[] file = { OnePage("0 0 6000 400") };
            Run(file, file, window =>
            {
                if (PageBox(window) != "1 of 1")
                    return false;
                Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                Assert.True(View(window).ZoomLevel < 0.25);
                // The slider stays at 25 although the zoom is lower, the test expecting no value
                // below that.
                Assert.Equal(25, Editor.Field<TrackBar>(window, "sliderZoom").Value);
                return true;
            });
        }

        [Fact]
        public void PreviousNextThePageBoxAndAThumbnailClickShowThatPage()
        {
            string[] file = { FourPages() };
            Run(file, file,
                window =>
                {
                    if (PageBox(window) != "1 of 4")
                        return false;
                    // The thumbnails are as high as the strip is wide, so the second one is
                    // under y = 250.
                    ThumbnalisViewer thumbnails = Editor.Field<ThumbnalisViewer>(window, "thumbnalisViewer");
                    Editor.Raise(thumbnails, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 60, 250, 0));
                    // The second thumbnail shows the second page, which is white.
                    Assert.Equal("2 of 4", PageBox(window));
                    Assert.Equal(1, View(window).GetHighlighedPage());
                    return true;
                },
                window => Dark(window) < 0.05,
                window =>
                {
                    GoToPage(window, "4");
                    // Typing 4 and Enter shows the last page.
                    Assert.Equal("4 of 4", PageBox(window));
                    Editor.Field<Button>(window, "btnPrevPage").PerformClick();
                    Assert.Equal("3 of 4", PageBox(window));
                    // The thumbnail selection follows the Previous button, counting from 0.
                    Assert.Equal(2, Editor.Field<ThumbnalisViewer>(window, "thumbnalisViewer").SelectItem);
                    return true;
                },
                window => Dark(window) > 0.2,
                window =>
                {
                    Editor.Field<Button>(window, "btnNextPage").PerformClick();
                    Assert.Equal("4 of 4", PageBox(window));
                    // Next from the third page highlights the fourth, index 3.
                    Assert.Equal(3, View(window).GetHighlighedPage());
                    return true;
                });
        }

        [Fact]
        public void ClosingTheLeftPanelGivesItsWidthToTheDocumentAndOpeningItTakesItBack()
        {
            int width = 0;
            string[] file = { FourPages() };
            Run(file, file,
                window =>
                {
                    if (PageBox(window) != "1 of 4")
                        return false;
                    // Kept for the later steps, which compare the view's width against it.
                    width = View(window).AsControl.Width;
                    Editor.Field<Button>(window, "btnClosePanel").PerformClick();
                    // Closing hides the panel and shows the button that opens it again.
                    Assert.False(Editor.Field<Panel>(window, "pnlLeft").Visible);
                    Assert.True(Editor.Field<Button>(window, "btnOpenPanel").Visible);
                    return true;
                },
                window => View(window).AsControl.Width == width + 180,
                window =>
                {
                    Editor.Field<Button>(window, "btnOpenPanel").PerformClick();
                    Assert.True(Editor.Field<Panel>(window, "pnlLeft").Visible);
                    Assert.False(Editor.Field<Button>(window, "btnOpenPanel").Visible);
                    return true;
                },
                window => View(window).AsControl.Width == width);
        }

        [Fact]
        public void TheLeftPanelButtonAfterAColumnLayoutAndBackKeepsTheDocumentBehindAnotherAsItWas()
        {
            string[] files = { FourPages(), OnePage("0 0 300 400") };
            TabControl tabs = null;
            int width = 0;
            // Only the first file is opened at start; the second is dropped later.
            Run(files, new[] { files[0] },
                window =>
                {
                    tabs = Editor.Field<TabControl>(window, "tabControlPages");
                    if (PageBox(window) != "1 of 4")
                        return false;
                    // Column first, then one page at a time, so the first tab ends in SingleSet.
                    Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                    Editor.Field<Button>(window, "btnShowOnly1Page").PerformClick();
                    // The drop is raised without OnDragEnter, and opens the second file in its own
                    // tab.
                    Editor.Raise(window, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { files[1] }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
                    Assert.Equal(2, tabs.TabCount);
                    return true;
                },
                window =>
                {
                    // Read in a step of its own, after the second tab's layout has settled.
                    width = View(window).AsControl.Width;
                    Editor.Field<Button>(window, "btnClosePanel").PerformClick();
                    return true;
                },
                window => View(window).AsControl.Width == width + 180,
                window =>
                {
                    tabs.SelectedIndex = 0;
                    // Back on the first tab its mode and page are as they were before the panel
                    // closed.
                    Assert.Equal(EDisplayMode.SingleSet, View(window).DisplayMode);
                    Assert.Equal("1 of 4", PageBox(window));
                    return true;
                },
                window => Dark(window) > 0.2);
        }
    }
}

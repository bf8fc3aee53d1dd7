/*
 * Starts the editor with one PDF or with none and checks its first state: the tab, the page box
 * and the drawn page, or which ribbon buttons are enabled. Each check is a step handed to
 * Editor.Run, and a step returns false while the window is not yet in the state it looks for.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PDFEditor.Tests
{
    public class EditorStartTests
    {
        [Fact]
        public void StartedWithATwoPagePdfItShowsOneTabOnPageOneOfTwoWithThePageRendered()
        {
            // The file is written under a random name that has a space in it, and it is deleted
            // whatever the outcome. The first page's stream fills its whole 300 x 400 box black,
            // and the second page has no contents.
            string pdf = TestPdf.Write(Path.GetRandomFileName() + " two pages.pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 5 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 4 0 R >>",
                TestPdf.Stream("0 g 0 0 300 400 re f"),
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>");
            try
            {
                Editor.Run(new[] { pdf }, window =>
                {
                    TabControl tabs = Editor.Field<TabControl>(window, "tabControlPages");
                    if (tabs.TabCount != 1 || Editor.Field<TextBox>(window, "txtPageNumber").Text != "1 of 2")
                        return false;
                    Assert.Equal(Path.GetFileName(pdf), tabs.TabPages[0].Text.Trim());
                    // The first page is black all over and the second white, so a view that shows
                    // black has drawn the first page.
                    Control view = Editor.View(window);
                    // The view must be more than a tenth dark. For example, a 400 x 500 view needs
                    // over 20000 dark pixels.
                    return Editor.DarkPixels(view) > view.Width * view.Height / 10;
                });
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void StartedWithNoFileItShowsNoTabAndTheEditingButtonsAreDisabled()
        {
            Editor.Run(new string[0], window =>
            {
                Assert.Equal(0, Editor.Field<TabControl>(window, "tabControlPages").TabCount);
                // Each button's name is passed as the failure message, so a failure names the
                // button that is still enabled.
                foreach (string button in new[] { "btnSaveAs", "btnPrint", "btnTextOverlay", "btnInsertImage", "btnInsertWatermark", "btnDeleteSignature", "btnFontBold", "btnUndo" })
                    Assert.False(Editor.Field<RibbonItem>(window, button).Enabled, button);
                // With no document open, opening a file must still be possible.
                Assert.True(Editor.Field<RibbonItem>(window, "btnOpenFile").Enabled);
                return true;
            });
        }
    }
}

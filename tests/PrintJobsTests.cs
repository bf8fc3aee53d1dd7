/*
 * Drives the running editor through its UI and checks what reaches outside it. The first test
 * sends a print job from the preview and print dialog to the PDF printer, then reads back and
 * renders the output file. The second checks the default-application prompt, whose Yes writes the
 * PDF file association into the user's registry classes. Both tests pass Editor.Run a chain of
 * steps, each returning false while what it waits for is not there yet. Temp documents and printed
 * output are deleted in finally blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using PDFEditor.Properties;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>Printing through the preview and the print dialog to the CUPS-PDF printer, and the set-as-default prompt at start.</summary>
    public class PrintJobsTests
    {
        /// <summary>Where CUPS-PDF writes a job: PDF in the home the system gives the user, not $HOME.</summary>
        static readonly string Printed = Path.Combine(File.ReadLines("/etc/passwd").Select(line => line.Split(':'))
            .First(user => user[0] == Environment.UserName)[5], "PDF");

        /// <summary>
        /// Lists the PDFs in the printer's output folder, or none while that folder does not exist,
        /// so a new job can be found by difference.
        /// </summary>
        static string[] PrintedFiles()
        {
            return Directory.Exists(Printed) ? Directory.GetFiles(Printed, "*.pdf") : new string[0];
        }

        [Fact]
        public void CtrlPPrintsThePagesChosenInTheDialogFromThePreview()
        {
            // A4 pages: one and three are black on their left half, two is white.
            string pdf = TestPdf.Write(Path.GetRandomFileName() + ".pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 5 0 R 6 0 R] /Count 3 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R >>",
                TestPdf.Stream("0 g 0 0 297 842 re f"),
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R >>");
            // Snapshot of earlier output; the printed job is the single file not in it.
            string[] before = PrintedFiles();
            string printed = null;
            PrintPreviewDialog preview = null;
            try
            {
                // The first step waits for the document's tab, then queues Ctrl+P to the window's
                // key handler.
                Editor.Run(new[] { pdf },
                    window => Editor.Field<TabControl>(window, "tabControlPages").TabCount == 1
                        && Editor.Later(() => Editor.Raise(window, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.P))),
                    window =>
                    {
                        // Returns false until the preview window exists.
                        preview = Application.OpenForms.OfType<PrintPreviewDialog>().SingleOrDefault();
                        if (preview == null)
                            return false;
                        // The preview runs the pages when it is first painted, and shows the first two:
                        // half of one is black.
                        Control pages = preview.Controls.OfType<PrintPreviewControl>().Single();
                        // Refresh forces the paint that lays out the pages. Of the two pages
                        // shown, only page one's left half is black, so the dark share of the
                        // control must fall between 5% and 10%.
                        pages.Refresh();
                        Assert.InRange(Editor.DarkPixels(pages) / (double)(pages.Width * pages.Height), 0.05, 0.1);
                        ToolBar toolBar = preview.Controls.OfType<ToolBar>().Single();
                        // Queues a click on the first toolbar button, which brings up the print
                        // dialog. The next step answers it with printer PDF and the range 2 to 3.
                        return Editor.Later(() => Editor.Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBar.Buttons[0])));
                    },
                    window => Editor.AnswerPrintDialog("PDF", 2, 3),
                    window =>
                    {
                        // CUPS-PDF names the file itself and writes %%EOF last.
                        printed = PrintedFiles().Except(before).SingleOrDefault();
                        // A file that is still being written is passed over until its text ends
                        // with %%EOF.
                        if (printed == null || !File.ReadAllText(printed).TrimEnd().EndsWith("%%EOF"))
                            return false;
                        // Closing the preview releases the last step, which waits until the dialog
                        // is disposed.
                        preview.Close();
                        return true;
                    },
                    window => preview.IsDisposed);
                PdfViewNetTests.Open(printed, file =>
                {
                    // Rendered at DPI 10, a tenth of its size in points, an A4 page is 59 x 84 px.
                    Func<int, int, string> shade = (page, x) =>
                    {
                        using (Bitmap image = PdfViewNetTests.Render(file, page, 10, false))
                            return image.GetPixel(x, 42).GetBrightness() < 0.5 ? "black" : "white";
                    };
                    // Pages 2 and 3 were printed: page 2 is all white, and page 3 is black on its
                    // left half.
                    Assert.Equal(2, file.GetPagesCount());
                    // At a tenth of the size, the black edge at 297 pt falls near x = 30 px. So x
                    // = 15 is inside the black half and x = 45 is outside it, both at mid-height y
                    // = 42.
                    Assert.Equal("white white, black white", shade(0, 15) + " " + shade(0, 45) + ", " + shade(1, 15) + " " + shade(1, 45));
                });
            }
            finally
            {
                File.Delete(pdf);
                if (printed != null)
                    File.Delete(printed);
            }
        }

        [Fact]
        public void TheStartAsksOnceToBeTheDefaultPdfApplicationAndYesRegistersIt()
        {
            // A one-page document to open, so the end of the start can be seen by its tab.
            string pdf = TestPdf.Write(Path.GetRandomFileName() + ".pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>");
            // The file opens once the start, with its prompt, is over.
            Func<Form, bool> openedWithNoPromptOrWarningLeft = window =>
            {
                if (Editor.Field<TabControl>(window, "tabControlPages").TabCount != 1)
                    return false;
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is FrmSetAsDefault || form.GetType().Name == "MessageBoxForm");
                return true;
            };
            // Saving CheckDefault as true makes the start run the check and show the prompt.
            // StartPromptLeftToTest is set for both runs and cleared in finally, whatever the runs
            // did.
            Settings.Default.CheckDefault = true;
            Settings.Default.Save();
            Editor.StartPromptLeftToTest = true;
            try
            {
                Editor.Run(new[] { pdf }, window =>
                {
                    Form prompt = Application.OpenForms.OfType<FrmSetAsDefault>().SingleOrDefault();
                    if (prompt == null)
                        return false;
                    // The prompt's text must name this editor as not the PDF reader, and the skip
                    // box must start unchecked.
                    Assert.StartsWith("Contoso PDF Editor  is not currently your pdf reader.", prompt.Controls["lblText"].Text);
                    Assert.False(((CheckBox)prompt.Controls["chkSkipCheckAtStartup"]).Checked);
                    ((Button)prompt.Controls["btnYes"]).PerformClick();
                    return true;
                }, openedWithNoPromptOrWarningLeft);
                // Yes must have registered the association under HKCU\Software\Classes. The
                // default value of .pdf names a ProgID whose open command is the editor's assembly
                // path followed by %1, each quoted. The second run then expects no prompt at all.
                using (RegistryKey classes = Registry.CurrentUser.OpenSubKey(@"Software\Classes"))
                {
                    string progId = (string)classes.OpenSubKey(".pdf").GetValue("");
                    Assert.Equal("\"" + typeof(FrmSetAsDefault).Assembly.Location + "\" \"%1\"", classes.OpenSubKey(progId + @"\shell\open\command").GetValue(""));
                }
                // The next start does not ask again.
                Editor.Run(new[] { pdf }, openedWithNoPromptOrWarningLeft);
            }
            finally
            {
                Editor.StartPromptLeftToTest = false;
                File.Delete(pdf);
            }
        }
    }
}

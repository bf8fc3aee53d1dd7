/*
 * Drives the editor through the ribbon's file jobs on a generated one-page PDF, and checks what
 * lands outside the window: the outbox file, the written .docx, the new tab's PDF, the dialog
 * labels and the addresses handed to the desktop opener. Each test is a chain of steps handed to
 * Editor.Run, and each step returns false until the form or file it waits for is there. All files
 * live in one random temp folder, which ReportPdf creates and Run deletes with everything in it.
 * Environment variables that redirect the outside programs are set around the run and put back in
 * finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>The file jobs beside open and save: e-mail, properties, the two conversions and the About box.</summary>
    public class FileJobsTests
    {
        /// <summary>
        /// This field is static, so every test in the class shares one folder name. Run deletes the
        /// folder after each test, and ReportPdf makes it again.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>A one-page PDF, 300 x 400 points, with "Quarterly report" or the given text on it, in a folder of its own.</summary>
        static string ReportPdf(string text = "BT /F1 14 Tf 40 340 Td (Quarterly report) Tj ET")
        {
            Directory.CreateDirectory(Dir);
            // Each string becomes one object, and the n 0 R references count the objects in the
            // order given, from 1. So the page's content stream is object 4 and its F1 font is
            // object 5.
            return TestPdf.Write(Path.Combine(Dir, "report.pdf"),
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                TestPdf.Stream(text),
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
        }

        /// <summary>
        /// Clicks the button once the document given at start is open (files open only when the start,
        /// with its set-as-default prompt, is over).
        /// </summary>
        internal static Func<Form, bool> ClickWhenOpen(string button)
        {
            // Returns false while the document's tab is not there yet. Once it is, the click is
            // handed to Editor.Later, and that call's result becomes the step's result.
            return window => Tabs(window).TabCount == 1 && Editor.Later(() => Editor.Field<RibbonButton>(window, button).PerformClick());
        }

        static TabControl Tabs(Form window)
        {
            return Editor.Field<TabControl>(window, "tabControlPages");
        }

        static void Run(string pdf, params Func<Form, bool>[] steps)
        {
            try
            {
                Editor.Run(new[] { pdf }, steps);
            }
            finally
            {
                // Recursive, and run whether the steps passed or threw, so the next test starts
                // without this one's files.
                Directory.Delete(Dir, true);
            }
        }

        static T Open<T>() where T : Form
        {
            // SingleOrDefault gives null when no such form is open and throws when two are open.
            return Application.OpenForms.OfType<T>().SingleOrDefault();
        }

        /// <summary>Runs the steps, then expects the mail client stand-in to have been handed the file mailed.</summary>
        static void RunMailing(string pdf, string mailed, params Func<Form, bool>[] steps)
        {
            string outbox = Path.Combine(Dir, "outbox.txt");
            // Names the file the outbox is expected in. It is set for the whole test process and
            // cleared in finally, so later tests see no outbox.
            Environment.SetEnvironmentVariable("MAPI32_OUTBOX", outbox);
            try
            {
                // A last step is added after the caller's steps. It waits for the outbox file,
                // then expects exactly one line naming the mailed path and its file name.
                Run(pdf, steps.Concat(new Func<Form, bool>[] { window =>
                {
                    if (!File.Exists(outbox))
                        return false;
                    Assert.Equal(new[] { "flags=9\tpath=" + mailed + "\tname=" + Path.GetFileName(mailed) }, File.ReadAllLines(outbox));
                    return true;
                } }).ToArray());
            }
            finally
            {
                Environment.SetEnvironmentVariable("MAPI32_OUTBOX", null);
            }
        }

        [Fact]
        public void EmailStartsTheMailerWithTheOpenDocumentAttached()
        {
            string pdf = ReportPdf();
            // An unedited document is mailed as it is on disk, so the path expected is the opened
            // file's own path.
            RunMailing(pdf, pdf, ClickWhenOpen("btnTopEmail"));
        }

        [Fact]
        public void EmailOfAnEditedDocumentAsksToSaveItFirstAndMailsTheSavedFile()
        {
            string saved = Path.Combine(Dir, "report signed.pdf");
            // The text overlay marks the document as edited. Email then shows a message, answered
            // OK, and the save dialog is given the new name, which is the file that must be
            // mailed.
            RunMailing(ReportPdf(), saved, ClickWhenOpen("btnTextOverlay"), ClickWhenOpen("btnEmail"),
                window => Editor.AnswerMessageBox("OK"),
                window => Editor.AnswerFileDialog(saved));
        }

        [Fact]
        public void PropertiesShowNameSizePagesPageSizeAndAuthor()
        {
            string pdf = ReportPdf();
            // The author is written with PdfSharp before the editor starts, so the dialog has a
            // value to read back.
            using (PdfSharp.Pdf.PdfDocument document = PdfSharp.Pdf.IO.PdfReader.Open(pdf))
            {
                document.Info.Author = "Ann Lee";
                document.Save(pdf);
            }
            Run(pdf, ClickWhenOpen("rbButtonDocProps"), window =>
            {
                Form dialog = Open<FrmDocumentProperties>();
                if (dialog == null)
                    return false;
                string[] values = Enumerable.Range(0, 5).Select(i => dialog.Controls["lblValue" + i].Text).ToArray();
                // Expected order for lblValue0 to lblValue4: file name, size in bytes with the
                // current culture's group separators, page count, page width x height in points,
                // and author.
                Assert.Equal(new[] { "report.pdf", new FileInfo(pdf).Length.ToString("n0") + " bytes", "1", "300 x 400", "Ann Lee" }, values);
                dialog.Close();
                return true;
            });
        }

        /// <summary>Converts the PDF to Word, then expects the paragraphs of the .docx written to hold these texts.</summary>
        static void ConvertToWord(string pdf, params string[] paragraphs)
        {
            string docx = Path.Combine(Dir, "report.docx");
            // The steps follow the conversion's prompts: the destination file, the completion
            // message, then Editor.Idle before the .docx is read.
            Run(pdf, ClickWhenOpen("btnPdfToWord"),
                window => Editor.AnswerFileDialog(docx),
                window => Editor.AnswerMessageBox("OK"),
                window => Editor.Idle(),
                window =>
                {
                    using (WordprocessingDocument word = WordprocessingDocument.Open(docx, false))
                        Assert.Equal(paragraphs, word.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(paragraph => paragraph.InnerText));
                    return true;
                });
        }

        [Fact]
        public void PdfToWordWritesTheTextIntoADocx()
        {
            ConvertToWord(ReportPdf(), "Quarterly report");
        }

        /// <summary>
        /// Traced through the stream, the baselines fall at 340, 316, 304 and 280, giving gaps of
        /// 24, 12 and 24. That makes three paragraphs, with the two middle lines joined by a space.
        /// </summary>
        [Fact]
        public void PdfToWordStartsAParagraphAfterAGapWiderThanTheLineSpacing()
        {
            // 10 pt lines 12 pt apart, with 12 pt more between the paragraphs.
            ConvertToWord(ReportPdf("BT /F1 10 Tf 12 TL 40 340 Td (Dear Ann,) Tj T* T* (the minutes are attached;) Tj T* (please read them by Friday.) Tj T* T* (Kind regards, Bob) Tj ET"),
                "Dear Ann,", "the minutes are attached; please read them by Friday.", "Kind regards, Bob");
        }

        [Fact]
        public void PdfToWordAfterSavingUnderANewNameConvertsTheFileJustSaved()
        {
            string saved = Path.Combine(Dir, "report noted.pdf"), docx = Path.Combine(Dir, "report.docx");
            // The conversion is clicked only once the view's image reader reports the overlay as
            // an unsaved change, so the save prompt is certain to come. The prompt is answered OK,
            // and the new name is given. The .docx must hold the overlay's text, which shows the
            // file converted is the one just saved.
            Run(ReportPdf(), ClickWhenOpen("btnTextOverlay"),
                window => ((PDFEditor.PDFViewer.MainView.IPdfViewContainer)Editor.View(window)).GetImageReader().IsDirty
                    && Editor.Later(() => Editor.Field<RibbonButton>(window, "btnPdfToWord").PerformClick()),
                window => Editor.AnswerMessageBox("OK"),
                window => Editor.AnswerFileDialog(saved),
                // The file is written between the save dialog and the destination's.
                window => File.Exists(saved) && Editor.AnswerFileDialog(docx),
                window => Editor.AnswerMessageBox("OK"),
                window => Editor.Idle(),
                window =>
                {
                    using (WordprocessingDocument word = WordprocessingDocument.Open(docx, false))
                        Assert.Contains("my overlay", word.MainDocumentPart.Document.Body.InnerText);
                    return true;
                });
        }

        [Fact]
        public void PdfToWordRefusesTheOldDocFormatWithAMessage()
        {
            string doc = Path.Combine(Dir, "report.doc");
            // A destination named .doc must be refused before anything is written. The pattern
            // report.doc* also matches report.docx, so neither file may exist afterwards.
            Run(ReportPdf(), ClickWhenOpen("btnPdfToWord"),
                window => Editor.AnswerFileDialog(doc),
                window =>
                {
                    // The box is matched by its type's name. The step returns false while no such
                    // box is open yet.
                    Form box = Application.OpenForms.Cast<Form>().SingleOrDefault(form => form.GetType().Name == "MessageBoxForm");
                    if (box == null)
                        return false;
                    Assert.Equal("Error", box.Text);
                    Assert.Equal("There was an error converting!" + Environment.NewLine + "The Word 97-2003 format (.doc) cannot be written; save as .docx instead.", Editor.Field<string>(box, "msgbox_text"));
                    Assert.Empty(Directory.GetFiles(Dir, "report.doc*"));
                    return Editor.AnswerMessageBox("OK");
                });
        }

        [Fact]
        public void WordToPdfOpensTheResultInANewTab()
        {
            string report = ReportPdf();
            string docx = Path.Combine(Dir, "minutes.docx");
            string pdf = Path.Combine(Dir, "minutes.pdf");
            // A one-paragraph .docx, made with the Open XML SDK, is the source for the conversion.
            using (WordprocessingDocument word = WordprocessingDocument.Create(docx, WordprocessingDocumentType.Document))
                word.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Minutes of the meeting")))));
            Run(report, ClickWhenOpen("btnWordToPdf"),
                window => Editor.AnswerFileDialog(docx),
                window => Application.OpenForms.Cast<Form>().Any(form => form.Text == "Select destination") && Editor.AnswerFileDialog(pdf),
                window => Editor.AnswerMessageBox("OK"),
                window =>
                {
                    if (Tabs(window).TabCount != 2)
                        return false;
                    // The new tab is named by the full path of the PDF it shows, and it must be
                    // the selected tab.
                    Assert.Equal(pdf, Tabs(window).SelectedTab.Name);
                    using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(pdf))
                        Assert.Equal("Minutes of the meeting", document.GetPage(1).Text);
                    return true;
                });
        }

        [Fact]
        public void AboutShowsProductVersionAndCopyright()
        {
            Run(ReportPdf(), ClickWhenOpen("btnAbout"), window =>
            {
                FrmAboutUI about = Open<FrmAboutUI>();
                if (about == null)
                    return false;
                Assert.Equal("Contoso PDF Editor", Editor.Field<Label>(about, "lblProductName").Text);
                Assert.Equal("1.0", Editor.Field<Label>(about, "lblProductVersion").Text);
                Assert.Equal("Copyright © 2014", Editor.Field<Label>(about, "lblCopyright").Text);
                about.Close();
                return true;
            });
        }

        [Fact]
        public void AboutLinksHandTheirAddressesToTheDesktopsOpener()
        {
            string pdf = ReportPdf();
            string opened = Path.Combine(Dir, "opened.txt");
            // The desktop's opener, first on the path, notes each address handed to it.
            File.WriteAllText(Path.Combine(Dir, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            // Made executable and waited for, so that the script can run as soon as a link is
            // clicked.
            Process.Start("chmod", "+x \"" + Path.Combine(Dir, "xdg-open") + "\"").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Dir goes first, joined with the Unix separator, so a lookup of xdg-open finds the
            // script before any other. PATH is restored in finally, and Run deletes the script
            // along with the folder.
            Environment.SetEnvironmentVariable("PATH", Dir + ":" + path);
            try
            {
                Run(pdf, ClickWhenOpen("btnAbout"), window =>
                {
                    FrmAboutUI about = Open<FrmAboutUI>();
                    if (about == null)
                        return false;
                    foreach (LinkLabel link in new[] { Editor.Field<LinkLabel>(about, "lnkContact"), Editor.Field<LinkLabel>(about, "lnkSite") })
                        Editor.Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                    return true;
                }, window =>
                {
                    // Returns false until both addresses have been written.
                    if (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2)
                        return false;
                    // Sorting removes any dependence on the order in which the two runs of the
                    // script finished; the web address sorts before the mailto one.
                    Assert.Equal(new[] { "http://www.docsuite.example", "mailto:info@docsuite.example" }, File.ReadAllLines(opened).OrderBy(line => line));
                    Open<FrmAboutUI>().Close();
                    return true;
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}

/*
 * Tests form filling through the page view the way the mouse does it. Real left-button down and up
 * messages are sent to the view at page points, converted to pixels by the view's zoom and page
 * rectangle. The tests then read or set the editor control that the view holds. FormPdf builds one
 * page with each kind of field, and WithForm hands its path and a save name to a test and deletes
 * both afterwards. FillForm and FillEveryField are the first steps most tests hand to Editor.Run;
 * later steps undo, save, close or convert, and the saved file is read back with PdfSharp's
 * AcroForm classes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PDFEditor.PDFViewer.MainView;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>Filling a form, undoing, saving and closing it, as a user does with the mouse and the ribbon.</summary>
    public class FormJobsTests
    {
        /// <summary>
        /// A 300 x 400 page with a text field "name" (Ann), a check box "agree" (off), a radio group
        /// "color" (Red, Blue; Red chosen), a combo box "size" (S, M, L; S) and a list box "fruit"
        /// (Apple, Pear, Plum; Apple). The check box has no /F, as from makers that set no flags: it
        /// shows, but does not print.
        /// </summary>
        static string FormPdf()
        {
            // /F 4 is the PDF Print annotation flag, and every widget except the check box carries
            // it.
            const string widget = "/Type /Annot /Subtype /Widget /F 4 /P 3 0 R ";
            // Closes the /N and /AP dictionaries after the on state, and the caller adds the last
            // >> for the annotation. Both states point to object 12, the empty 40 x 40 form.
            const string onOff = " 12 0 R /Off 12 0 R >> >>";
            // In field flags, 49152 is Radio plus NoToggleToOff and 131072 is Combo. The fruit
            // choice has no /Ff, so it is a list box. The radio group, object 6, has no widget of
            // its own: its kids, objects 7 and 8, are the Red and Blue buttons.
            return TestPdf.Write(Path.GetRandomFileName() + " form.pdf",
                "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R 5 0 R 6 0 R 9 0 R 10 0 R] /DA (/Helv 12 Tf 0 g) /DR << /Font << /Helv 11 0 R >> >> >> >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Annots [4 0 R 5 0 R 7 0 R 8 0 R 9 0 R 10 0 R] >>",
                "<< " + widget + "/FT /Tx /T (name) /V (Ann) /Rect [20 340 280 380] >>",
                "<< /Type /Annot /Subtype /Widget /P 3 0 R /FT /Btn /T (agree) /V /Off /AS /Off /Rect [20 280 60 320] /AP << /N << /Yes" + onOff + " >>",
                "<< /FT /Btn /Ff 49152 /T (color) /V /Red /Kids [7 0 R 8 0 R] >>",
                "<< " + widget + "/Parent 6 0 R /AS /Red /Rect [20 220 60 260] /AP << /N << /Red" + onOff + " >>",
                "<< " + widget + "/Parent 6 0 R /AS /Off /Rect [100 220 140 260] /AP << /N << /Blue" + onOff + " >>",
                "<< " + widget + "/FT /Ch /Ff 131072 /T (size) /V (S) /Opt [(S) (M) (L)] /Rect [20 160 280 200] >>",
                "<< " + widget + "/FT /Ch /T (fruit) /V (Apple) /Opt [(Apple) (Pear) (Plum)] /Rect [20 40 280 140] >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Type /XObject /Subtype /Form /BBox [0 0 40 40] /Length 0 >>\nstream\n\nendstream");
        }

        /// <summary>Runs the test with the form and the name to save it under, and deletes both after.</summary>
        static void WithForm(Action<string, string> test)
        {
            string pdf = FormPdf();
            try
            {
                test(pdf, pdf + " saved.pdf");
            }
            finally
            {
                // File.Delete does nothing when the file is missing, so tests that never save
                // still clean up.
                File.Delete(pdf);
                File.Delete(pdf + " saved.pdf");
            }
        }

        /// <summary>The page view inside the selected tab's document view.</summary>
        static Control View(Form window)
        {
            // _pdfview is a private field, read by reflection.
            return (Control)Editor.Private(Editor.View(window), "_pdfview");
        }

        /// <summary>Clicks the control at the point: it gets the button's press and release as from the mouse.</summary>
        static void Press(Control control, int x, int y)
        {
            // WndProc is protected, so it is called by reflection. 0x201 and 0x202 are the Windows
            // left-button down and up messages, and wParam 1 marks the left button held during the
            // press.
            MethodInfo windowProcedure = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            // lParam packs y in the high 16 bits and x in the low 16. For example, x 100 and y 30
            // give 30 * 65536 + 100 = 1966180.
            windowProcedure.Invoke(control, new object[] { Message.Create(control.Handle, 0x201, (IntPtr)1, (IntPtr)(y << 16 | x)) });
            windowProcedure.Invoke(control, new object[] { Message.Create(control.Handle, 0x202, IntPtr.Zero, (IntPtr)(y << 16 | x)) });
        }

        /// <summary>Clicks the page at a point given in page points from its top-left corner.</summary>
        static void ClickPage(Form window, int x, int y)
        {
            Control view = View(window);
            // Page points become view pixels. With zoom 1.5 and a page rectangle starting at (10,
            // 20), the point (100, 30) is pressed at (160, 65); the casts drop any fraction.
            double zoom = ((IPdfView)view).ZoomLevel;
            // The rectangle is that of layout item 0 at the current zoom.
            Rectangle page = ((ILayoutTemplate)Editor.Private(view, "_layoutTemplate")).GetZoombable(0).GetDrawingRectangle(zoom);
            Press(view, page.Left + (int)(x * zoom), page.Top + (int)(y * zoom));
        }

        /// <summary>The editor open on the page, null when none of that kind is.</summary>
        static T Editing<T>(Form window) where T : Control
        {
            // Field editors are child controls of the page view. SingleOrDefault throws if two of
            // one kind are open at once.
            return View(window).Controls.OfType<T>().SingleOrDefault();
        }

        static void Click(Form window, string button)
        {
            ((RibbonButton)Editor.Field<RibbonItem>(window, button)).PerformClick();
        }

        /// <summary>Once the document is open, turns on Fill Form; true once the page shows that.</summary>
        static bool FillForm(Form window)
        {
            RibbonItem fill = Editor.Field<RibbonItem>(window, "btnFillForm");
            // The button is clicked only while it is unchecked and enabled, which waits for the
            // document to open. The step still returns false after the click, and it returns true
            // only once the button shows checked.
            if (!fill.Checked)
            {
                if (fill.Enabled)
                    Click(window, "btnFillForm");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Once the document is open, turns on Fill Form; once the page shows that, clicks each field
        /// and fills it: Bob, checked, Blue, L, Pear; then clicks beside the fields, which closes the
        /// last editor.
        /// </summary>
        static bool FillEveryField(Form window)
        {
            if (!FillForm(window))
                return false;
            // Coordinates are measured from the top-left. The PDF rectangle [20 340 280 380] spans
            // y 20 to 60 from the top of the 400-point page, so (100, 30) hits the name field.
            // Each click on the next field must leave only that field's editor open.
            ClickPage(window, 100, 30);
            TextBox text = Editing<TextBox>(window);
            Assert.True(text.Focused);
            Assert.Equal("Ann", text.Text);
            text.Text = "Bob";
            // The check box, [20 280 60 320], spans y 80 to 120 from the top.
            ClickPage(window, 40, 100);
            Editing<CheckBox>(window).Checked = true;
            // (120, 160) lies in the Blue button, which spans x 100 to 140 and y 140 to 180. The
            // click leaves its editor checked.
            ClickPage(window, 120, 160);
            Assert.True(Editing<RadioButton>(window).Checked);
            // The combo box, [20 160 280 200], spans y 200 to 240, and index 2 is L.
            ClickPage(window, 100, 220);
            Assert.Equal("S", Editing<ComboBox>(window).Text);
            Editing<ComboBox>(window).SelectedIndex = 2;
            // The list box, [20 40 280 140], spans y 260 to 360, and index 1 is Pear.
            ClickPage(window, 100, 300);
            Editing<ListBox>(window).SelectedIndex = 1;
            // Every field's rectangle ends at x 280, so (290, 390) opens no editor, and the view
            // must have no child controls left.
            ClickPage(window, 290, 390);
            Assert.Empty(View(window).Controls);
            return true;
        }

        static string SavedName(string saved)
        {
            // Import mode only reads the saved file, which is enough to get the field's text.
            using (PdfDocument document = PdfReader.Open(saved, PdfDocumentOpenMode.Import))
                return ((PdfTextField)document.AcroForm.Fields["name"]).Text;
        }

        [Fact]
        public void FillFormLetsEachKindOfFieldBeFilledAndShowsTheValueWhenOpenedAgain()
        {
            WithForm((pdf, saved) =>
            {
                // The second step clicks each field again after all the editors have closed, so
                // the values it sees come from what the view kept.
                Editor.Run(new[] { pdf }, FillEveryField, window =>
                {
                    ClickPage(window, 100, 30);
                    Assert.Equal("Bob", Editing<TextBox>(window).Text);
                    ClickPage(window, 40, 100);
                    Assert.True(Editing<CheckBox>(window).Checked);
                    ClickPage(window, 100, 220);
                    Assert.Equal("L", Editing<ComboBox>(window).Text);
                    ClickPage(window, 100, 300);
                    Assert.Equal(1, Editing<ListBox>(window).SelectedIndex);
                    return true;
                });
            });
        }

        [Fact]
        public void FillFormStaysOnThroughEveryViewModeSwitch()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf }, window =>
                {
                    if (!FillForm(window))
                        return false;
                    // One Page again first, then each other mode and back.
                    foreach (string mode in new[] { "btnShowOnly1Page", "btnShowOnly2Pages", "btnShow1Column", "btnShow2Columns", "btnShowOnly1Page" })
                    {
                        // The view-mode buttons are plain Buttons, not ribbon items.
                        Editor.Field<Button>(window, mode).PerformClick();
                        Assert.True(Editor.Field<RibbonItem>(window, "btnFillForm").Checked, mode);
                        // Drawn first, as a user sees the page before clicking it: the fields take
                        // their places on the page when drawn.
                        View(window).Refresh();
                        ClickPage(window, 100, 30);
                        Assert.True(Editing<TextBox>(window) != null, mode);
                        // Clicking outside the fields closes the text editor before the next mode
                        // is tried.
                        ClickPage(window, 290, 390);
                    }
                    return true;
                });
            });
        }

        [Fact]
        public void OneClickOnAnotherFieldWhileABoxIsOpenInOnePageOpensThatField()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf }, window =>
                {
                    if (!FillForm(window))
                        return false;
                    ClickPage(window, 100, 30);
                    Editing<TextBox>(window).Text = "Zed";
                    // Near the check box's bottom-right corner, which a field not yet drawn in its
                    // place misses.
                    ClickPage(window, 55, 115);
                    Assert.NotNull(Editing<CheckBox>(window));
                    return true;
                });
            });
        }

        [Fact]
        public void AValueTypedInAColumnViewIsKeptWhenTheScrollbarArrowClosesItsBox()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf }, window =>
                {
                    if (!FillForm(window))
                        return false;
                    Editor.Field<Button>(window, "btnShow1Column").PerformClick();
                    View(window).Refresh();
                    ClickPage(window, 100, 30);
                    Editing<TextBox>(window).Text = "Zed";
                    Control scrollbar = (Control)Editor.Private(Editor.View(window), "_verticalScrollbar");
                    // The press lands halfway across the scroll bar and 5 pixels above its bottom
                    // edge.
                    Press(scrollbar, scrollbar.Width / 2, scrollbar.Height - 5);
                    // The press must close the editor, and reopening the field must show the typed
                    // value.
                    Assert.Null(Editing<TextBox>(window));
                    ClickPage(window, 100, 30);
                    Assert.Equal("Zed", Editing<TextBox>(window).Text);
                    return true;
                });
            });
        }

        [Fact]
        public void SaveAsWritesTheFilledFieldsIntoTheNewPdf()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf },
                    window => FillEveryField(window) && Editor.Later(() => Click(window, "btnSaveAs")),
                    window => Editor.AnswerFileDialog(saved),
                    window => File.Exists(saved));
                using (PdfDocument document = PdfReader.Open(saved, PdfDocumentOpenMode.Import))
                {
                    PdfAcroField.PdfAcroFieldCollection fields = document.AcroForm.Fields;
                    Assert.Equal("Bob", ((PdfTextField)fields["name"]).Text);
                    Assert.True(((PdfCheckBoxField)fields["agree"]).Checked);
                    // The radio group's value is a name, hence the leading slash. The combo and
                    // list fields hold strings.
                    Assert.Equal("/Blue", fields["color"].Value.ToString());
                    Assert.Equal("L", ((PdfString)fields["size"].Value).Value);
                    Assert.Equal("Pear", ((PdfString)fields["fruit"].Value).Value);
                }
            });
        }

        [Fact]
        public void AfterACancelledSaveDialogOneClickOnATextFieldTakesTheTypedKeys()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf },
                    window => FillEveryField(window) && Editor.Later(() => Click(window, "btnSaveAs")),
                    window => Editor.AnswerFileDialog(null),
                    window =>
                    {
                        if (!Editor.Idle())
                            return false;
                        // One press on the name field must give its editor the keyboard.
                        // Editor.Type sends the keys, and the box must show them.
                        ClickPage(window, 100, 30);
                        Editor.Type(window, "Ann");
                        Assert.Equal("Ann", Editing<TextBox>(window).Text);
                        return true;
                    });
            });
        }

        [Fact]
        public void UndoPutsBackTheValuesBeforeTheEditsAndRedoTheEdits()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf }, FillEveryField, window =>
                {
                    // Five undos, one for each field FillEveryField changed, must leave Undo
                    // disabled.
                    for (int i = 0; i < 5; i++)
                        Click(window, "btnUndo");
                    Assert.False(Editor.Field<RibbonItem>(window, "btnUndo").Enabled);
                    ClickPage(window, 100, 30);
                    Assert.Equal("Ann", Editing<TextBox>(window).Text);
                    ClickPage(window, 100, 220);
                    Assert.Equal("S", Editing<ComboBox>(window).Text);
                    ClickPage(window, 290, 390);
                    // Five redos must put every edit back.
                    for (int i = 0; i < 5; i++)
                        Click(window, "btnRedo");
                    ClickPage(window, 100, 30);
                    Assert.Equal("Bob", Editing<TextBox>(window).Text);
                    ClickPage(window, 100, 220);
                    Assert.Equal("L", Editing<ComboBox>(window).Text);
                    // Redo first drops a choice still open in an editor, here the radio button Red.
                    Click(window, "btnUndo");
                    // (40, 160) is inside the Red button, which spans x 20 to 60 and y 140 to 180
                    // from the top.
                    ClickPage(window, 40, 160);
                    Click(window, "btnRedo");
                    ClickPage(window, 100, 300);
                    // Redo must have restored the list's Pear, at index 1.
                    Assert.Equal(1, Editing<ListBox>(window).SelectedIndex);
                    return true;
                });
            });
        }

        [Fact]
        public void ThePageBoxFollowsAnUndoThatGoesBackToAnotherPage()
        {
            // Two 300 x 400 pages with a text field at the top of each.
            string pdf = TestPdf.Write(Path.GetRandomFileName() + " two pages.pdf",
                "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [5 0 R 6 0 R] /DA (/Helv 12 Tf 0 g) /DR << /Font << /Helv 7 0 R >> >> >> >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Annots [5 0 R] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Annots [6 0 R] >>",
                "<< /Type /Annot /Subtype /Widget /F 4 /P 3 0 R /FT /Tx /T (first) /V (Ann) /Rect [20 340 280 380] >>",
                "<< /Type /Annot /Subtype /Widget /F 4 /P 4 0 R /FT /Tx /T (second) /V (Lee) /Rect [20 340 280 380] >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            try
            {
                Editor.Run(new[] { pdf }, window =>
                {
                    if (!FillForm(window))
                        return false;
                    ClickPage(window, 100, 30);
                    Editing<TextBox>(window).Text = "Bob";
                    // Next Page is a plain Button. Both fields share one rectangle, so (100, 30)
                    // then opens the second page's field.
                    Editor.Field<Button>(window, "btnNextPage").PerformClick();
                    ClickPage(window, 100, 30);
                    Editing<TextBox>(window).Text = "Kim";
                    ClickPage(window, 290, 390);
                    Assert.Equal("2 of 2", Editor.Field<TextBox>(window, "txtPageNumber").Text);
                    // Two undos take back both edits, the earlier of them on page 1. The view's
                    // highlighted page, counted from 0, must follow to 0, and the box must read 1
                    // of 2.
                    Click(window, "btnUndo");
                    Click(window, "btnUndo");
                    Assert.Equal(0, ((IPdfViewContainer)Editor.View(window)).GetHighlighedPage());
                    Assert.Equal("1 of 2", Editor.Field<TextBox>(window, "txtPageNumber").Text);
                    return true;
                });
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void ClosingAnEditedDocumentAsksToSaveItWhereCancelKeepsItOpenAndNoDiscardsTheEdits()
        {
            WithForm((pdf, saved) =>
            {
                // Read before the run so the end can prove that No left the file unchanged, byte
                // for byte.
                byte[] original = File.ReadAllBytes(pdf);
                Editor.Run(new[] { pdf },
                    window => FillEveryField(window) && Editor.Later(window.Close),
                    window => Editor.AnswerMessageBox("Cancel"),
                    window =>
                    {
                        if (!Editor.Idle())
                            return false;
                        // The tab's close button: centred from top to bottom, as far from the right as from the top.
                        TabControl tabs = Editor.Field<TabControl>(window, "tabControlPages");
                        Assert.Equal(1, tabs.TabCount);
                        // For example, a tab rectangle from x 0 to 120 and y 0 to 20 is pressed at
                        // (109, 10), half the height in from the right edge.
                        Rectangle tab = tabs.GetTabRect(0);
                        return Editor.Later(() => Press(tabs, tab.Right - 1 - tab.Height / 2, tab.Top + tab.Height / 2));
                    },
                    window => Editor.AnswerMessageBox("No"),
                    window => Editor.Field<TabControl>(window, "tabControlPages").TabCount == 0 && !Editor.Field<RibbonItem>(window, "btnFillForm").Enabled);
                Assert.Equal(original, File.ReadAllBytes(pdf));
            });
        }

        [Fact]
        public void CloseAllAsksToSaveAnEditedDocumentAndYesSavesItBeforeClosing()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf },
                    window => FillEveryField(window) && Editor.Later(() => Click(window, "btnCloseAll")),
                    window => Editor.AnswerMessageBox("Yes"),
                    window => Editor.AnswerFileDialog(saved),
                    window => Editor.Field<TabControl>(window, "tabControlPages").TabCount == 0);
                // Yes leads to a save dialog, and the name read back from the new file must be the
                // typed one.
                Assert.Equal("Bob", SavedName(saved));
            });
        }

        [Fact]
        public void PdfToWordAsksToSaveAValueStillBeingTyped()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf },
                    window =>
                    {
                        if (!FillForm(window))
                            return false;
                        ClickPage(window, 100, 30);
                        Editing<TextBox>(window).Text = "Bob";
                        // The name editor is still open with its new text when the conversion is
                        // clicked, so that unsaved value alone must bring the prompt.
                        return Editor.Later(() => Click(window, "btnPdfToWord"));
                    },
                    window =>
                    {
                        Form box = Application.OpenForms.Cast<Form>().SingleOrDefault(form => form.GetType().Name == "MessageBoxForm");
                        if (box == null)
                            return false;
                        // EndsWith is used because only the message's last sentence is checked.
                        Assert.EndsWith("Please save your document before converting it!", Editor.Field<string>(box, "msgbox_text"));
                        return Editor.AnswerMessageBox("Cancel");
                    });
            });
        }

        [Fact]
        public void ASaveThatCannotBeWrittenKeepsTheEditsForASaveElsewhere()
        {
            WithForm((pdf, saved) =>
            {
                Editor.Run(new[] { pdf },
                    window => FillEveryField(window) && Editor.Later(() => Click(window, "btnSaveAs")),
                    window => Editor.AnswerFileDialog("/proc/form.pdf"),
                    window => Editor.Idle() && Editor.Later(() => Click(window, "btnSaveAs")),
                    window => Editor.AnswerFileDialog(saved),
                    window => File.Exists(saved));
                Assert.Equal("Bob", SavedName(saved));
            });
        }
    }
}

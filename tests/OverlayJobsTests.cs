/*
 * Drives the PDF editor's window through text overlays, inserted images, watermarks, undo, delete
 * and Save As, then reads the saved file with PdfPig. Each test hands Editor.Run a list of steps
 * over the main form: a step returns false while the window has not reached the state it waits
 * for, and true once it has acted. Steps pass what they find on through captured locals. Insert
 * and SavedAs build the shared step runs placed before or after a test's own. GetPageFields and
 * CurrentPage count pages from 0, PdfPig's GetPage from 1, and PdfPig's y runs up from the page
 * bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.FormFieldExtra;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.PDFViewer.TextOverlay;
using UglyToad.PdfPig.Content;
using Xunit;
using PigDocument = UglyToad.PdfPig.PdfDocument;

namespace PDFEditor.Tests
{
    /// <summary>
    /// Text overlays, images, watermarks and their deletion (E9-E12), each saved with Save As.
    /// </summary>
    public class OverlayJobsTests : IDisposable
    {
        /// <summary>
        /// Every temp file a test makes, from Temp, from Pdf or added by hand; Dispose deletes
        /// them, and xUnit makes a new instance per test, so the list never outlives one test.
        /// </summary>
        readonly List<string> _files = new List<string>();

        public void Dispose()
        {
            foreach (string file in _files)
                File.Delete(file);
        }

        [Fact]
        public void TextTypedIntoATextOverlayAndStyledFromTheRibbonIsSavedAsText()
        {
            string pdf = Pdf(1), saved = Temp(".pdf");
            TextOverlay overlay = null;
            // The first step waits for the single tab of the opened file before adding the
            // overlay.
            Editor.Run(new[] { pdf }, new Func<Form, bool>[] { window =>
            {
                if (Editor.Field<TabControl>(window, "tabControlPages").TabCount != 1)
                    return false;
                Editor.Field<RibbonButton>(window, "btnTextOverlay").PerformClick();
                return true;
            }, window =>
            {
                // The new box shows its text on the page; a click on it opens it.
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                // Click opens the page's first field, the new overlay, and returns its editing
                // control.
                overlay = (TextOverlay)Click(window, 0);
                Assert.True(overlay.Focused);
                overlay.Update();
                // The bitmap from the paint just forced by Update, kept to show below that the
                // typing's repaint replaces it and lets it go.
                Image shown = (Image)Editor.Private(overlay, "_image");
                // Replace the whole text, copy the line to a new one and take a letter back out.
                Editor.Type(window, "^{END}+{HOME}Hello+{HOME}^c{END}{ENTER}^v{LEFT}{LEFT}{BACKSPACE}");
                // Trace: Ctrl+End, Shift+Home selects the one line of default text and Hello
                // replaces it; Shift+Home selects Hello again, Ctrl+C copies it, End drops the
                // selection, Enter starts line two and Ctrl+V pastes Hello; two Left moves put the
                // caret after Hel and Backspace removes that l, leaving Helo.
                Assert.Equal("Hello" + Environment.NewLine + "Helo", overlay.TextBehind);
                // Reading Width of a disposed GDI+ image throws ArgumentException, so this proves
                // the earlier painted image was disposed.
                Assert.Throws<ArgumentException>(() => shown.Width);
                Editor.Field<RibbonButton>(window, "btnFontBold").PerformClick();
                Pick(Editor.Field<RibbonItem>(window, "btnFontSize"), "24");
                // The colour button opens a dialog, so its click goes through Editor.Later and the
                // next step finds and answers the dialog.
                return Editor.Later(Editor.Field<RibbonButton>(window, "btnColorFore").PerformClick);
            }, window =>
            {
                // Returns false until the colour dialog is among the open forms.
                Form colours = Application.OpenForms.OfType<CustomColorPicker.FrmChooseColor>().FirstOrDefault();
                if (colours == null)
                    return false;
                // Colours are compared by ToArgb, since Color equality also compares names, and
                // Color.Red would not equal an unnamed swatch colour of the same value.
                Control red = colours.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.Cast<Control>())
                    .First(swatch => swatch.BackColor.ToArgb() == Color.Red.ToArgb());
                // The swatch is clicked by raising its OnClick directly, then OK confirms the
                // dialog.
                Editor.Raise(red, "OnClick", EventArgs.Empty);
                colours.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                return true;
            }, window =>
            {
                // Waits until the chosen colour has reached the overlay, then checks that the bold
                // and size set earlier are still held with it.
                StyleSettings style = overlay.StyleSettings;
                if (style.ForeColor.ToArgb() != Color.Red.ToArgb())
                    return false;
                Assert.True(style.Bold);
                Assert.Equal(24, style.FontSize);
                return true;
            } }.Concat(SavedAs(saved, document =>
            {
                // PdfPig's Text joins the two lines with nothing between them, hence HelloHelo.
                Page page = document.GetPage(1);
                Assert.Equal("HelloHelo", page.Text);
                Assert.All(page.Letters, letter =>
                {
                    Assert.Contains("Bold", letter.FontName);
                    Assert.Equal(24, letter.PointSize, 0.5);
                    // PdfPig shows an RGB colour in parts from 0 to 1, so this is pure red on
                    // every letter.
                    Assert.Equal("RGB: (1, 0, 0)", letter.Color.ToString());
                });
            })).ToArray());
        }

        [Fact]
        public void ASizeOrFamilyTypedIntoTheRibbonIsAppliedToTheOpenTextOverlay()
        {
            // The && means the button is clicked only once the file's tab is there.
            Editor.Run(new[] { Pdf(1) }, window => Editor.Field<TabControl>(window, "tabControlPages").TabCount == 1
                && Editor.Later(Editor.Field<RibbonButton>(window, "btnTextOverlay").PerformClick), window =>
            {
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                TextOverlay overlay = (TextOverlay)Click(window, 0);
                // A click on the text part of the box, then the keys.
                foreach (string[] typed in new[] { new[] { "btnFontSize", "20{ENTER}" }, new[] { "btnFontFamily", "dejavu serif{ENTER}" } })
                {
                    RibbonItem box = Editor.Field<RibbonItem>(window, typed[0]);
                    // Raised on the ribbon that owns the item, 10 pixels in from the item's left
                    // edge and halfway down, so the click lands in its text entry; the typed value
                    // and Enter then set it.
                    Editor.Raise(box.Owner, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, box.Bounds.X + 10, box.Bounds.Y + box.Bounds.Height / 2, 0));
                    Editor.Type(window, typed[1]);
                }
                Assert.Equal(20, overlay.StyleSettings.FontSize);
                // The family was typed in lower case and must come back as DejaVu Serif, so the
                // typed name is matched without regard to case.
                Assert.Equal("DejaVu Serif", overlay.StyleSettings.FontFamily);
                return true;
            });
        }

        [Fact]
        public void TheCaretMovedUpOntoABlankLineOfPastedWindowsTextStaysOnThatLine()
        {
            Editor.Run(new[] { Pdf(1) }, FileJobsTests.ClickWhenOpen("btnTextOverlay"), window =>
            {
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                TextOverlay overlay = (TextOverlay)Click(window, 0);
                // Lines that end in CR LF, as copied from a Windows text: the blank one is a lone CR.
                Clipboard.SetText("Hello\r\n\r\nWorld");
                // Ctrl+End, Shift+Home selects the default text, the paste replaces it, and Up
                // moves the caret from the end of World onto the blank line before X is typed.
                Editor.Type(window, "^{END}+{HOME}^v{UP}X");
                // Hello is 5 characters, so X at index 5 or earlier would mean the caret went to
                // the first line; past it, X sits on the blank line. The text is shown if the
                // check fails.
                Assert.True(overlay.TextBehind.IndexOf('X') > "Hello".Length, overlay.TextBehind);
                return true;
            });
        }

        [Fact]
        public void UndoAfterBoldIsSetAndClearedAgainTakesTheNewTextOverlayAway()
        {
            Editor.Run(new[] { Pdf(1) }, FileJobsTests.ClickWhenOpen("btnTextOverlay"), window =>
            {
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                Click(window, 0);
                // The style is as it was, so there is no change to undo but the overlay's making.
                Editor.Field<RibbonButton>(window, "btnFontBold").PerformClick();
                Editor.Field<RibbonButton>(window, "btnFontBold").PerformClick();
                Editor.Field<RibbonButton>(window, "btnUndo").PerformClick();
                // No field remains on the first page, so the single undo removed the overlay the
                // button made.
                Assert.Empty(((IPdfViewContainer)Editor.View(window)).GetImageReader().GetPageFields(0).Fields);
                return true;
            });
        }

        [Fact]
        public void UndoOfTheDeleteOfATextOverlayJustTypedIntoBringsItBackWithTheTypedText()
        {
            Editor.Run(new[] { Pdf(1) }, FileJobsTests.ClickWhenOpen("btnTextOverlay"), window =>
            {
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                IPdfViewContainer view = (IPdfViewContainer)Editor.View(window);
                // Single throws unless the page holds exactly one field, so every check through
                // text also proves there is just one overlay.
                Func<string> text = () => ((TextOverlayValue)view.GetImageReader().GetPageFields(0).Fields.Single().Value).Textbehind;
                Click(window, 0);
                // Selects the default text and replaces it with Alpha.
                Editor.Type(window, "^{END}+{HOME}Alpha");
                // A click on the page below the overlay closes it: the press, then the release's click.
                Point overlay = ((FormFieldExtraValue)view.GetImageReader().GetPageFields(0).Fields[0].Value).Location;
                PdfViewBase page = Editor.View(window).Controls.OfType<PdfViewBase>().Single();
                Mouse(page, "OnMouseDown", MouseButtons.Left, overlay + new Size(30, 200));
                Editor.Raise(page, "OnClick", EventArgs.Empty);
                // Reopening and typing Beta makes a second edit, so there are two text changes and
                // a delete to undo.
                Click(window, 0);
                Editor.Type(window, "^{END}+{HOME}Beta");
                Editor.Field<RibbonButton>(window, "btnDeleteSignature").PerformClick();
                Editor.Field<RibbonButton>(window, "btnUndo").PerformClick();
                // Trace: the first undo brings back the deleted overlay with Beta, the second
                // takes the Beta edit back to Alpha, and two redos replay the Beta edit and the
                // delete, leaving no field.
                Assert.Equal("Beta", text());
                Editor.Field<RibbonButton>(window, "btnUndo").PerformClick();
                Assert.Equal("Alpha", text());
                Editor.Field<RibbonButton>(window, "btnRedo").PerformClick();
                Editor.Field<RibbonButton>(window, "btnRedo").PerformClick();
                Assert.Empty(view.GetImageReader().GetPageFields(0).Fields);
                return true;
            });
        }

        [Fact]
        public void AnImageMovedResizedAndRotatedIsSavedOnItsPageWhereItIsShown()
        {
            // Two pages, so the saved file can show that the image stays on page 1 and none
            // reaches page 2.
            string pdf = Pdf(2), png = SignaturePng(), saved = Temp(".pdf");
            ImageOverlay image = null;
            PointF shownCentre = PointF.Empty;
            Editor.Run(new[] { pdf }, Insert("btnInsertImage", png, window =>
            {
                // Opens the inserted image and keeps its editing control for the next step.
                image = (ImageOverlay)Click(window, 0);
                return true;
            }, window =>
            {
                // Dragged by its middle 40 to the right and 60 down, by its lower right grip to
                // twice its size (120 x 60), and by its turning grip a quarter turn to the right:
                // its box, 60 wide and 120 high, then has its top left 40, 60 from where it was.
                if (((ImageOverlayValue)image.Value).ContainerPage == null)
                    return false;
                // The centre before any drag, in points: the image's old top left plus its half
                // size, 30 and 15.
                PointF before = ShownCentre(image);
                image.Update();
                // The bitmap from the paint forced by Update, kept to check below that a later
                // paint disposes it.
                Bitmap shown = (Bitmap)Editor.Private(image, "_image");
                Rectangle border = image.LastCalculatedPieces.DottedBorder;
                // 20 right and 10 down from the dotted border's corner is inside the 60 x 30 box,
                // so this drag moves the image.
                Drag(image, new Point(border.X + 20, border.Y + 10), new Size(40, 60));
                Drag(image, Centre(image.LastCalculatedPieces.GrabResize_S_E), new Size(60, 30));
                // The stretch after the resize alone, to compare with what the undo of the turn
                // leaves.
                double stretch = ((ImageOverlayValue)image.Value).ImageWidthStretchFactor;
                Drag(image, Centre(((ImageOverlayPieces)image.LastCalculatedPieces).GrabRotate), new Size(90, 0));
                Assert.Equal(90, ((ImageOverlayValue)image.Value).Angle);
                // The picture a paint keeps for the next is let go once another replaces it.
                Assert.Throws<ArgumentException>(() => shown.Width);
                shownCentre = ShownCentre(image);
                // Trace: take off the old half size 30, 15 to reach the old top left, then add the
                // 40, 60 move and the half size 30, 60 of the turned 60 x 120 box.
                Assert.Equal(before.X - 30 + 40 + 30, shownCentre.X, 1.0);
                Assert.Equal(before.Y - 15 + 60 + 60, shownCentre.Y, 1.0);
                // Undo takes back the turn alone, and redo turns the image again.
                Func<ImageOverlayValue> stored = () => (ImageOverlayValue)((IPdfViewContainer)Editor.View(window)).GetImageReader().GetPageFields(0).Fields[0].Value;
                // One undo must revert only the last drag, the turn, so the angle goes back to 0
                // while the stretch from the resize stays.
                Editor.Field<RibbonButton>(window, "btnUndo").PerformClick();
                Assert.Equal(0, stored().Angle);
                Assert.Equal(stretch, stored().ImageWidthStretchFactor);
                Editor.Field<RibbonButton>(window, "btnRedo").PerformClick();
                Assert.Equal(90, stored().Angle);
                return true;
            }).Concat(SavedAs(saved, document =>
            {
                // GetPage counts from 1: page 2 has no image and page 1 exactly one.
                Assert.Empty(document.GetPage(2).GetImages());
                UglyToad.PdfPig.Core.PdfRectangle bounds = document.GetPage(1).GetImages().Single().Bounds;
                // The image's top edge now runs down the page, twice as long as before.
                Assert.Equal(bounds.TopLeft.X, bounds.TopRight.X, 0.5);
                // With PdfPig's y growing upward, TopLeft being 120 above TopRight means the
                // image's top edge runs down the page at its stretched width of 120 points.
                Assert.Equal(120, bounds.TopLeft.Y - bounds.TopRight.Y, 1.0);
                // TopLeft lying 60 right of BottomLeft means the left edge now runs leftwards, the
                // 60 point height after a quarter turn to the right.
                Assert.Equal(60, bounds.TopLeft.X - bounds.BottomLeft.X, 1.0);
                Assert.Equal(shownCentre.X, bounds.Centroid.X, 1.5);
                // The view measures y down from the page top and PdfPig up from the bottom of the
                // 400 point page, so the shown y is 400 less the saved centroid's y.
                Assert.Equal(shownCentre.Y, 400 - bounds.Centroid.Y, 1.5);
            })).ToArray());
        }

        [Fact]
        public void AnImageTurnedByHalfARightAngleKeepsItsShapeAndGrowsWithItsBox()
        {
            ImageOverlay image = null;
            Editor.Run(new[] { Pdf(1) }, Insert("btnInsertImage", SignaturePng(), window =>
            {
                image = (ImageOverlay)Click(window, 0);
                return true;
            }, window =>
            {
                ImageOverlayValue value = (ImageOverlayValue)image.Value;
                if (value.ContainerPage == null)
                    return false;
                Drag(image, Centre(((ImageOverlayPieces)image.LastCalculatedPieces).GrabRotate), new Size(45, 0));
                Assert.Equal(45, value.Angle);
                // Trace: the turned box is (60 + 30) × 0.707 ≈ 63.6 each way, and 20 more makes
                // about 83.6, a factor near 1.31 for both width and height, so the image keeps its
                // shape.
                Drag(image, Centre(image.LastCalculatedPieces.GrabResize_S_E), new Size(20, 20));
                // 60 x 30 turned by 45 degrees takes a box of 64 x 64; 20 more on each side
                // makes it about a third larger.
                Assert.InRange(value.ImageWidthStretchFactor, 1.25, 1.35);
                Assert.InRange(value.ImageHeightStretchFactor, 1.25, 1.35);
                return true;
            }));
        }

        [Fact]
        public void AnImageShrunkByItsTopLeftGripStopsAtItsSmallestSizeWithItsBottomRightInPlace()
        {
            ImageOverlay image = null;
            Editor.Run(new[] { Pdf(1) }, Insert("btnInsertImage", SignaturePng(), window =>
            {
                image = (ImageOverlay)Click(window, 0);
                return true;
            }, window =>
            {
                if (((ImageOverlayValue)image.Value).ContainerPage == null)
                    return false;
                // Kept to check that the shrink moves only the top left corner.
                Point bottomRight = new Point(image.Right, image.Bottom);
                // 70 right and 40 down is more than the 60 x 30 image, which would leave it no
                // width or height, so the grip must stop at the least size.
                Drag(image, Centre(image.LastCalculatedPieces.GrabResize_N_W), new Size(70, 40));
                Assert.Equal(new Size(21, 21), image.Size);
                Assert.Equal(bottomRight, new Point(image.Right, image.Bottom));
                return true;
            }));
        }

        [Fact]
        public void APageOfItsOwnSizeIsShownAtItAndAnImageOnItIsSavedWhereItIsShown()
        {
            // Page 2, US Letter landscape, between two A4 portrait pages.
            string pdf = TestPdf.Write(Path.GetRandomFileName() + ".pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R 3 0 R] /Count 3 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 792 612] >>");
            // Kids lists object 3 twice, so pages 1 and 3 are the same A4 page object and page 2,
            // object 4, is the landscape one; the file is not made by Pdf, so it is listed for
            // deletion here.
            _files.Add(pdf);
            string png = SignaturePng(), saved = Temp(".pdf");
            // True when a size's width to height ratio is within 0.02 of 792 / 612, about 1.294,
            // the Letter landscape shape.
            Func<Size, bool> landscape = size => Math.Abs(size.Width / (double)size.Height - 792.0 / 612) < 0.02;
            ImageOverlay image = null;
            PointF shownCentre = PointF.Empty;
            Editor.Run(new[] { pdf }, new Func<Form, bool>[]
            {
                window =>
                {
                    // Waits for the page box to read 1 of 3, then moves to page 2.
                    if (Editor.Field<TextBox>(window, "txtPageNumber").Text != "1 of 3")
                        return false;
                    Editor.Field<Button>(window, "btnNextPage").PerformClick();
                    return true;
                },
                window =>
                {
                    // The second thumbnail tile, page 2's; the step waits while its _item is still
                    // null.
                    object tile = ((System.Collections.IList)Editor.Private(Editor.Field<ThumbnalisViewer>(window, "thumbnalisViewer"), "_tiles"))[1];
                    GraphicItem thumbnail = (GraphicItem)Editor.Private(tile, "_item");
                    if (thumbnail == null)
                        return false;
                    // The thumbnail must have page 2's landscape shape, not the A4 shape of its
                    // neighbours.
                    Assert.True(landscape(thumbnail.FullSize));
                    return Editor.Later(Editor.Field<RibbonButton>(window, "btnInsertImage").PerformClick);
                },
                window => Editor.AnswerFileDialog(png),
                window => Editor.Idle() && ((IPdfViewContainer)Editor.View(window)).GetImageReader().GetPageFields(1).Fields.Count == 1
                    && Editor.DarkPixels(Editor.View(window)) > 0,
                window =>
                {
                    // Opens the image on the second page, index 1.
                    image = (ImageOverlay)Click(window, 1);
                    return true;
                },
                window =>
                {
                    ImageOverlayValue value = (ImageOverlayValue)image.Value;
                    if (value.ContainerPage == null)
                        return false;
                    // The page the image sits on must be drawn in the landscape shape too.
                    Assert.True(landscape(value.ContainerPage.GetDrawingRectangle(value.ZoomLevel).Size));
                    shownCentre = ShownCentre(image);
                    return true;
                }
            }.Concat(SavedAs(saved, document =>
            {
                UglyToad.PdfPig.Core.PdfRectangle bounds = document.GetPage(2).GetImages().Single().Bounds;
                Assert.Equal(shownCentre.X, bounds.Centroid.X, 1.5);
                // Page 2 is 612 points high, so the shown y, measured from the top, is 612 less
                // the saved y.
                Assert.Equal(shownCentre.Y, 612 - bounds.Centroid.Y, 1.5);
            })).ToArray());
        }

        [Fact]
        public void AWatermarkIsShownAndSavedOnEveryPage()
        {
            string pdf = Pdf(2), png = SignaturePng(), saved = Temp(".pdf");
            Editor.Run(new[] { pdf }, Insert("btnInsertWatermark", png).Concat(SavedAs(saved, document =>
            {
                // One image on each page: the watermark is saved once per page.
                IPdfImage first = document.GetPage(1).GetImages().Single();
                IPdfImage second = document.GetPage(2).GetImages().Single();
                Assert.Equal(first.Bounds.ToString(), second.Bounds.ToString());
                // The bounds match on both pages, and the width is 60 points, as wide as the 60
                // pixel picture.
                Assert.Equal(60, first.Bounds.Width, 0.5);
            })).ToArray());
        }

        [Fact]
        public void TextOverlaysOnTwoPagesInTwoStylesAreSavedEachInItsOwnFontUnderAWatermark()
        {
            string pdf = Pdf(2), png = SignaturePng(), saved = Temp(".pdf");
            Editor.Run(new[] { pdf }, new Func<Form, bool>[] { FileJobsTests.ClickWhenOpen("btnTextOverlay"), window =>
            {
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                // Replaces the default text of the page 1 overlay with Hello world and makes it
                // bold before moving to page 2.
                Click(window, 0);
                Editor.Type(window, "^{END}+{HOME}Hello world");
                Editor.Field<RibbonButton>(window, "btnFontBold").PerformClick();
                Editor.Field<Button>(window, "btnNextPage").PerformClick();
                return true;
            }, window =>
            {
                // CurrentPage counts from 0, so 1 is page 2.
                if (((IPdfViewContainer)Editor.View(window)).CurrentPage != 1)
                    return false;
                // The second overlay keeps its default text and regular style; the watermark's
                // click goes through Later because it opens a file dialog.
                Editor.Field<RibbonButton>(window, "btnTextOverlay").PerformClick();
                return Editor.Later(Editor.Field<RibbonButton>(window, "btnInsertWatermark").PerformClick);
            }, window => Editor.AnswerFileDialog(png), window =>
            {
                // Page 2 has its text and the watermark.
                return Editor.Idle() && ((IPdfViewContainer)Editor.View(window)).GetImageReader().GetPageFields(1).Fields.Count == 2;
            } }.Concat(SavedAs(saved, document =>
            {
                // Both pages of Pdf(2) point at the one shared /Font dictionary, object 3, yet
                // each page's letters must be in the face of its own overlay: bold on page 1, not
                // bold on page 2. The watermark adds no text.
                Page first = document.GetPage(1), second = document.GetPage(2);
                Assert.Equal("Hello world", first.Text);
                Assert.All(first.Letters, letter => Assert.Contains("Bold", letter.FontName));
                Assert.Equal("my overlay", second.Text);
                Assert.All(second.Letters, letter => Assert.DoesNotContain("Bold", letter.FontName));
            })).ToArray());
        }

        [Fact]
        public void ATextOverlayInArialIsSavedInTheFaceItIsShownIn()
        {
            string pdf = Pdf(1), saved = Temp(".pdf"), shown = null;
            Editor.Run(new[] { pdf }, new Func<Form, bool>[] { FileJobsTests.ClickWhenOpen("btnTextOverlay"), window =>
            {
                if (Editor.DarkPixels(Editor.View(window)) == 0)
                    return false;
                // A new text overlay starts in Arial.
                StyleSettings style = ((TextOverlay)Click(window, 0)).StyleSettings;
                Assert.Equal("Arial", style.FontFamily);
                // Font.FontFamily.Name is the face GDI+ actually gave the font, which can differ
                // from Arial when that family is missing; the saved letters must name this face.
                shown = style.Font.FontFamily.Name;
                return true;
            } }.Concat(SavedAs(saved, document => Assert.All(document.GetPage(1).Letters, letter => Assert.Contains(shown, letter.FontName)))).ToArray());
        }

        [Fact]
        public void ASaveThatCannotBeWrittenLeavesATextOverlayToBeSavedOnce()
        {
            string pdf = Pdf(1), saved = Temp(".pdf");
            // The first Save As names a file in a random folder that does not exist, so the write
            // fails; the second must still save the overlay, and page text equal to my overlay
            // shows it is written once, not twice.
            Editor.Run(new[] { pdf }, new Func<Form, bool>[]
            {
                FileJobsTests.ClickWhenOpen("btnTextOverlay"),
                window => Editor.DarkPixels(Editor.View(window)) > 0 && Editor.Later(Editor.Field<RibbonButton>(window, "btnSaveAs").PerformClick),
                window => Editor.AnswerFileDialog(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "overlay.pdf")),
                window => Editor.Idle()
            }.Concat(SavedAs(saved, document => Assert.Equal("my overlay", document.GetPage(1).Text))).ToArray());
        }

        [Fact]
        public void DeleteTakesTheSelectedImageOffThePage()
        {
            string pdf = Pdf(1), png = SignaturePng();
            Editor.Run(new[] { pdf }, Insert("btnInsertImage", png, window =>
            {
                // Delete is off until an item is selected, on while it is, and off again once the
                // item is gone.
                RibbonButton delete = Editor.Field<RibbonButton>(window, "btnDeleteSignature");
                Assert.False(delete.Enabled);
                Click(window, 0);
                Assert.True(delete.Enabled);
                delete.PerformClick();
                Assert.False(delete.Enabled);
                return true;
            }, window =>
            {
                Assert.Empty(((IPdfViewContainer)Editor.View(window)).GetImageReader().GetPageFields(0).Fields);
                // Returns false until the page is drawn again without the image.
                return Editor.DarkPixels(Editor.View(window)) == 0;
            }));
        }

        /// <summary>
        /// Steps that click the button once the file is open, pick the picture in its file dialog
        /// and wait until the page shows it, then the given steps.
        /// </summary>
        static Func<Form, bool>[] Insert(string button, string png, params Func<Form, bool>[] then)
        {
            // The && means the button is clicked only after the file's single tab is open; the
            // last step waits until page index 0 holds the one new field and the view shows it.
            return new Func<Form, bool>[]
            {
                window => Editor.Field<TabControl>(window, "tabControlPages").TabCount == 1 && Editor.Later(Editor.Field<RibbonButton>(window, button).PerformClick),
                window => Editor.AnswerFileDialog(png),
                window => Editor.Idle() && ((IPdfViewContainer)Editor.View(window)).GetImageReader().GetPageFields(0).Fields.Count == 1
                    && Editor.DarkPixels(Editor.View(window)) > 0
            }.Concat(then).ToArray();
        }

        /// <summary>Steps that save the document with Save As and check the file written.</summary>
        static Func<Form, bool>[] SavedAs(string path, Action<PigDocument> check)
        {
            // The last step waits until the file exists and the editor is idle; the using closes
            // the PdfPig document before the step returns, so Dispose can delete the file.
            return new Func<Form, bool>[]
            {
                window => Editor.Later(Editor.Field<RibbonButton>(window, "btnSaveAs").PerformClick),
                window => Editor.AnswerFileDialog(path),
                window =>
                {
                    if (!File.Exists(path) || !Editor.Idle())
                        return false;
                    using (PigDocument document = PigDocument.Open(path))
                        check(document);
                    return true;
                }
            };
        }

        string Temp(string extension)
        {
            // A random name in the temp folder, listed for deletion.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            _files.Add(path);
            return path;
        }

        /// <summary>A PDF of blank 300 x 400 pages that share one font resource dictionary, as some writers make them.</summary>
        string Pdf(int pages)
        {
            // The objects are numbered from 1 in array order, as the references show: 1 catalog, 2
            // page tree, 3 the shared font dictionary, and the pages from 4.
            string[] objects = new string[3 + pages];
            objects[0] = "<< /Type /Catalog /Pages 2 0 R >>";
            // For pages = 2 this gives Kids [4 0 R 5 0 R] /Count 2.
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(4, pages).Select(i => i + " 0 R")) + "] /Count " + pages + " >>";
            objects[2] = "<< /F1 << /Type /Font /Subtype /Type1 /BaseFont /Helvetica >> >>";
            // Every page points at object 3 for its /Font, so all pages share it.
            for (int i = 0; i < pages; i++)
                objects[3 + i] = "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Resources << /Font 3 0 R >> >>";
            string path = TestPdf.Write(Path.GetRandomFileName() + ".pdf", objects);
            _files.Add(path);
            return path;
        }

        /// <summary>A 60 x 30 black picture, as a signature.</summary>
        string SignaturePng()
        {
            string path = Temp(".png");
            // 60 x 30 is the size the image tests' drag and stretch numbers are worked from.
            using (Bitmap bitmap = new Bitmap(60, 30))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Black);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>Clicks the first added item of the page in the view and returns the editor it opens.</summary>
        static Control Click(Form window, int page)
        {
            IPdfViewContainer view = (IPdfViewContainer)Editor.View(window);
            FormFieldExtraValue item = (FormFieldExtraValue)view.GetImageReader().GetPageFields(page).Fields[0].Value;
            // Presses 30 right and 25 down from the item's location, a point inside a 60 x 30
            // picture placed there; Fields[0] throws if the page has no field.
            Mouse(Editor.View(window).Controls.OfType<PdfViewBase>().Single(), "OnMouseDown", MouseButtons.Left, new Point(item.Location.X + 30, item.Location.Y + 25));
            Widget widget;
            Control editor;
            // The view reports the control now open for editing, and that control is returned.
            view.GetActiveControl(out widget, out editor);
            return editor;
        }

        /// <summary>The mouse as the control gets it: the pointer is put on the screen first, since the overlays read it.</summary>
        static void Mouse(Control control, string handler, MouseButtons button, Point point)
        {
            Cursor.Position = control.PointToScreen(point);
            Editor.Raise(control, handler, new MouseEventArgs(button, 1, point.X, point.Y, 0));
        }

        /// <summary>Presses the left button at a point, moves it by the given distance in a few steps and lets go.</summary>
        static void Drag(Control control, Point from, Size by)
        {
            control.Update();
            Mouse(control, "OnMouseMove", MouseButtons.None, from);
            Mouse(control, "OnMouseDown", MouseButtons.Left, from);
            // The start is kept in screen points because moving an overlay moves its control; each
            // step's target is turned back into the control's own points wherever it then is.
            Point start = control.PointToScreen(from);
            for (int i = 1; i <= 4; i++)
            {
                // Four steps of a quarter each, by integer division: a move of 40, 60 goes to +10,
                // +15, then +20, +30, +30, +45 and +40, +60, with a paint between moves.
                Mouse(control, "OnMouseMove", MouseButtons.Left, control.PointToClient(new Point(start.X + by.Width * i / 4, start.Y + by.Height * i / 4)));
                control.Update();
            }
            Mouse(control, "OnMouseUp", MouseButtons.Left, control.PointToClient(start + by));
        }

        /// <summary>Where the middle of an image's box is shown, in points from the top left of its page.</summary>
        static PointF ShownCentre(ImageOverlay image)
        {
            ImageOverlayValue value = (ImageOverlayValue)image.Value;
            Rectangle border = image.LastCalculatedPieces.DottedBorder;
            Rectangle page = value.ContainerPage.GetDrawingRectangle(value.ZoomLevel);
            // Pixels from the page's drawn top left, divided by the zoom to give points: at zoom
            // 2, a centre 100 pixels in is 50 points in.
            return new PointF((float)((image.Left + border.X + border.Width / 2f - page.X) / value.ZoomLevel),
                (float)((image.Top + border.Y + border.Height / 2f - page.Y) / value.ZoomLevel));
        }

        static Point Centre(Rectangle r)
        {
            // Halves round down: a width of 7 gives 3.
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>Opens a ribbon item's list and picks the entry with the given text.</summary>
        static void Pick(RibbonItem item, string text)
        {
            // OnClick opens the item's list, which is read from the private _dropDown field
            // because it is not public.
            item.OnClick(EventArgs.Empty);
            ContextMenuStrip list = (ContextMenuStrip)typeof(RibbonItem).GetField("_dropDown", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            list.Items.OfType<ToolStripMenuItem>().First(entry => entry.Text == text).PerformClick();
            // Closed so the list does not stay open over later steps.
            list.Close();
        }
    }
}

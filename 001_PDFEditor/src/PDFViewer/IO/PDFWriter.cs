/*
 * Loads a PDF through PDF4NET and turns each page into a GraphicItem listing field objects for
 * display. Those objects are the document's form fields plus the watermarks, signatures and text
 * overlays held by an ExtraFieldsManager. Edited form values are written back into the document's
 * fields by name. On save, overlays are drawn straight onto the in-memory page canvases and the
 * whole document is then written to a new path. One loaded document is shared by every member;
 * after Dispose it is reloaded from the original path on the next access through
 * FormsViewerInstance.
 */
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.FormFieldExtra;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.Maths;
using PDFEditor.PDFViewer.TextOverlay;
using O2S.Components.PDF4NET;
using O2S.Components.PDF4NET.Annotations;
using O2S.Components.PDF4NET.DocumentParser.FontEncoding;
using O2S.Components.PDF4NET.Forms;
using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET.Graphics.Fonts;
using O2S.Components.PDF4NET.Graphics.Shapes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.IO
{
    public class PDFWriter : IDisposable
    {
        /// <summary>
        /// Assigned to the document's SerialNumber right after each load in InitFormEditor.
        /// </summary>
        private const string _pdf4NETLicenceKey = "YOUR-PDF4NET-SERIAL-NUMBER";
        /// <summary>
        /// The only handle to the loaded document; Dispose sets it to null, and FormsViewerInstance
        /// then reloads it from _fileName.
        /// </summary>
        private PDFDocument _pdfFormEditor;
        private string _fileName;

        public PDFWriter(string fileName)
        {
            _fileName = fileName;
            InitFormEditor();
        }

        private void InitFormEditor()
        {
            // OpenRead throws if the path is missing or unreadable, so the constructor fails
            // instead of building a writer with no document; the stream is closed before the
            // method returns.
            using (FileStream stream = System.IO.File.OpenRead(_fileName))
            {
                _pdfFormEditor = new PDFDocument(stream);
                stream.Close();
            }
            _pdfFormEditor.SerialNumber = _pdf4NETLicenceKey;
        }

        /// <summary>
        /// All other members reach the document through this property, so a writer used after
        /// Dispose silently reopens the file rather than failing.
        /// </summary>
        private PDFDocument FormsViewerInstance
        {
            get
            {
                if (_pdfFormEditor == null)
                {
                    InitFormEditor();
                }
                return _pdfFormEditor;
            }
        }

        public bool HasForm
        {
            // Counts the fields of the document-level form, not those of any one page.
            get { return FormsViewerInstance.Form.Fields.Count != 0; }
        }

        public string Author
        {
            get { return FormsViewerInstance.DocumentInformation.Author; }
        }

        private IField ReadFormSignature(ImageOverlayValue signature, int pageNumber)
        {
            IField signatureField;
            signatureField = new FieldImageOverlaySignature();
            signatureField.ReadFromPDFField(signature, pageNumber);
            return signatureField;
        }

        private IField ReadFormWatermark(ImageOverlayValue watermark, int pageNumber)
        {
            IField watermarkField;
            watermarkField = new FieldImageOverlayWatermark();
            watermarkField.ReadFromPDFField(watermark, pageNumber);
            return watermarkField;
        }

        private IField ReadFormTextOverlay(TextOverlayValue textOverlay, int pageNumber)
        {
            IField textOverlayField;
            textOverlayField = new FieldTextOverlay();
            textOverlayField.ReadFromPDFField(textOverlay, pageNumber);
            return textOverlayField;
        }

        /// <summary>
        /// Maps a PDF4NET field type to an IField implementation and lets it read itself. A
        /// CheckBox field with more than one widget becomes a FieldRadioCheckbox, and a
        /// single-widget one becomes a FieldCheckbox. PushButton, Signature, Unknown and any other
        /// type get a FieldTextbox that never reads the field.
        /// </summary>
        private IField ReadFormField(PDFField field, int pageNumber)
        {
            IField formField;
            switch (field.Type)
            {
                case PDFFieldType.CheckBox:
                    if (field.Widgets.Count > 1)
                    {
                        formField = new FieldRadioCheckbox();
                        formField.ReadFromPDFField(field, pageNumber);
                    }
                    else
                    {
                        formField = new FieldCheckbox();
                        formField.ReadFromPDFField(field, pageNumber);
                    }
                    break;
                case PDFFieldType.DropDownList:
                    formField = new FieldCombobox();
                    formField.ReadFromPDFField(field, pageNumber);
                    break;
                case PDFFieldType.ListBox:
                    formField = new FieldListbox();
                    formField.ReadFromPDFField(field, pageNumber);
                    break;
                case PDFFieldType.PushButton:
                    //unsupported
                    formField = new FieldTextbox();
                    break;
                case PDFFieldType.RadioButtonList:
                    formField = new FieldRadiobox();
                    formField.ReadFromPDFField(field, pageNumber);
                    break;
                case PDFFieldType.Signature:
                    //unsupported
                    formField = new FieldTextbox();
                    break;
                case PDFFieldType.Text:
                    formField = new FieldTextbox();
                    formField.ReadFromPDFField(field, pageNumber);
                    break;
                case PDFFieldType.Unknown:
                    //unsupported
                    formField = new FieldTextbox();
                    break;
                default:
                    formField = new FieldTextbox();
                    break;
            }
            // Unsupported fields are read as nothing; an empty widget list lets callers that walk
            // the widgets pass over them.
            if (formField.Widgets == null)
            {
                formField.Widgets = new List<Widget>();
            }
            return formField;
        }

        /// <summary>
        /// Convenience overload that starts from a fresh GraphicItem.
        /// </summary>
        public GraphicItem GetPageFields(int pageNumber, ExtraFieldsManager extraFieldsManager)
        {
            GraphicItem page = new GraphicItem();
            GetPageFields(pageNumber, page,extraFieldsManager);
            return page;
        }

        /// <summary>
        /// Appends to whatever page.Fields already holds, so calling it twice on the same
        /// GraphicItem lists every field twice; pageNumber is zero-based.
        /// </summary>
        public void GetPageFields(int pageNumber,GraphicItem page,ExtraFieldsManager extraFieldsManager)
        {
            if (page.Fields == null)
            {
                page.Fields = new List<IField>();
            }
            if (extraFieldsManager.CountPageTextOverlays(pageNumber) > 0)
            {
                bool hasDrawingData = extraFieldsManager.GetTextOverlay(pageNumber, 0).DrawingData != null;
            }

            if (HasForm && pageNumber < FormsViewerInstance.Pages.Count)
            {
                // Read order: form fields first, then watermarks, signatures and text overlays. A
                // page past the last one, such as the empty cell of a last set, has no form fields.
                ReadBasicFields(pageNumber, page);
            }
            ReadWatermarks(pageNumber, extraFieldsManager, page);
            ReadSignatures(pageNumber, extraFieldsManager, page);
            ReadTextOverlays(pageNumber, extraFieldsManager, page);

            // ItemIndex is one-based: page 0 gets ItemIndex 1.
            page.ItemIndex = pageNumber + 1;
            SetZIndex(page);
        }

        /// <summary>
        /// Watermarks go on every page first, then signatures and text overlays per page, so
        /// watermarks lie beneath everything drawn later. What is drawn goes into the loaded
        /// document only with a file that Save can write; a failed save leaves the document as it
        /// was. Only an exception from Save gives false; errors while drawing propagate.
        /// </summary>
        public bool SaveToFile(string fileName, int pageCount, ExtraFieldsManager extraFieldsManager)
        {
            SaveWatermarks(pageCount, extraFieldsManager);
            SavePages(extraFieldsManager);
            try
            {
                FormsViewerInstance.Save(fileName);
            }
            catch (Exception ex)
            {
                ErrorLogger.Instance.LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Draws watermarks, then every page's signatures, then every page's text overlays; on a
        /// page with both, each signature ends up under each text overlay whatever their ZIndex,
        /// unlike SaveToFile, which sorts both kinds together per page.
        /// </summary>
        public bool SaveToFile_OLD(string fileName, int pageCount, ExtraFieldsManager extraFieldsManager)
        {
            SaveWatermarks(pageCount, extraFieldsManager);
            SaveSignatures(extraFieldsManager);
            SaveTextOverlays(extraFieldsManager);
            try
            {
                FormsViewerInstance.Save(fileName);
            }
            catch (Exception ex)
            {
                ErrorLogger.Instance.LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The expected type of value depends on the field: an int widget index for a checkbox
        /// group, a bool for a single checkbox, an int SelectedIndex for a radio list, and a string
        /// for drop-down, list and text fields. A value of another type throws InvalidCastException
        /// on unboxing, and other field types are left unchanged.
        /// </summary>
        public void UpdateFieldValue(int pageNumber,string name,int widgetIndex,object value)
        {
            switch (FormsViewerInstance.Pages[pageNumber].Fields[name].Type)
            {
                case PDFFieldType.CheckBox:
                    PDFCheckBoxField checkboxField = (PDFCheckBoxField)FormsViewerInstance.Pages[pageNumber].Fields[name];
                    if (checkboxField.Widgets.Count > 1)
                    {
                        // A negative index clears the group by setting Value to an empty string;
                        // otherwise the group takes the export value of the chosen widget, e.g.
                        // index 1 selects the second widget's ExportValue.
                        if ((int)value < 0)
                        {
                            checkboxField.Value = "";
                        }
                        else
                        {
                            checkboxField.Value = ((PDFCheckWidget)checkboxField.Widgets[(int)value]).ExportValue;
                        }
                    }
                    else
                    {
                        checkboxField.Checked = (bool)value;
                    }
                    break;
                case PDFFieldType.DropDownList:
                    (FormsViewerInstance.Pages[pageNumber].Fields[name] as PDFDropDownListField).Value = (string)value;
                    break;
                case PDFFieldType.ListBox:
                    (FormsViewerInstance.Pages[pageNumber].Fields[name] as PDFListBoxField).Value = (string)value;
                    break;
                case PDFFieldType.RadioButtonList:
                    PDFRadioButtonListField field = FormsViewerInstance.Pages[pageNumber].Fields[name] as PDFRadioButtonListField;
                    // Every item is unchecked before SelectedIndex is set, so at most the chosen
                    // item stays checked.
                    for (int i = 0; i < field.Widgets.Count; i++)
                    {
                        PDFRadioButtonItem item = field.Widgets[i] as PDFRadioButtonItem;
                        item.Checked = false;
                    }
                    field.SelectedIndex = (int)value;
                    break;
                case PDFFieldType.Text:
                    (FormsViewerInstance.Pages[pageNumber].Fields[name] as PDFTextBoxField).Value = (string)value;
                    break;
                default:
                    break;
            }
        }

        private void SetZIndex(GraphicItem page)
        {
            for (int i = 0; i < page.Fields.Count; i++)
            {
                EFieldType fType = page.Fields[i].FieldType;
            }
        }

        private void ReadBasicFields(int pageNumber, GraphicItem page)
        {
            PDFField field;
            PDFFieldCollection fc = FormsViewerInstance.Pages[pageNumber].Fields;
            for (int i = 0; i < fc.Count; i++)
            {
                field = fc[i];
                IField formField = ReadFormField(field, pageNumber);
                // Every form field gets the largest int as its ZIndex, so all form fields share
                // one value.
                formField.ZIndex = Int32.MaxValue;
                if (formField != null)
                {
                    page.Fields.Add(formField);
                }
            }
        }

        private void ReadTextOverlays(int pageNumber, ExtraFieldsManager extraFieldsManager, GraphicItem page)
        {
            for (int i = 0; i < extraFieldsManager.CountPageTextOverlays(pageNumber); i++)
            {
                TextOverlayValue textOverlay = extraFieldsManager.GetTextOverlay(pageNumber, i);
                IField textOverlayField = ReadFormTextOverlay(textOverlay, pageNumber);
                if (textOverlayField != null)
                {
                    page.Fields.Add(textOverlayField);
                }
            }
        }

        private void ReadSignatures(int pageNumber, ExtraFieldsManager extraFieldsManager, GraphicItem page)
        {
            for (int i = 0; i < extraFieldsManager.CountPageSignatures(pageNumber); i++)
            {
                ImageOverlayValue signature = extraFieldsManager.GetSignature(pageNumber, i);
                IField signatureField = ReadFormSignature(signature, pageNumber);
                if (signatureField != null)
                {
                    page.Fields.Add(signatureField);
                }
            }
        }

        private void ReadWatermarks(int pageNumber, ExtraFieldsManager extraFieldsManager, GraphicItem page)
        {
            // Watermarks are not tied to a page: each one is read into every page's list, tagged
            // with the page being built.
            for (int i = 0; i < extraFieldsManager.CountWatermarks(); i++)
            {
                ImageOverlayValue watermark = extraFieldsManager.GetWatermark(i);
                IField watermarkField = ReadFormWatermark(watermark, pageNumber);
                if (watermarkField != null)
                {
                    page.Fields.Add(watermarkField);
                }
            }
        }

        /// <summary>
        /// Draws every watermark on each page from 0 to pageCount - 1. Watermarks are sorted by
        /// descending ZIndex, so the lowest ZIndex is drawn last and lies on top: with ZIndex 3 and
        /// 1, the 3 is drawn first and the 1 covers it. OrderByDescending is stable, so ties keep
        /// the manager's order.
        /// </summary>
        private void SaveWatermarks(int pageCount, ExtraFieldsManager extraFieldsManager)
        {
            List<ImageOverlayValue> list = extraFieldsManager.Watermarks;
            list = list.OrderByDescending(f => f.ZIndex).ToList();
            
            for (int i = 0; i < pageCount; i++)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    ImageOverlayValue watermark = list[j];
                    SaveImageOverlay(i, watermark);
                }
            }
        }

        /// <summary>
        /// Same loop as SaveWatermarks, but draws in the manager's order without sorting by ZIndex.
        /// </summary>
        private void SaveWatermarks_OLD(int pageCount, ExtraFieldsManager extraFieldsManager)
        {
            for (int i = 0; i < pageCount; i++)
            {
                for (int j = 0; j < extraFieldsManager.CountWatermarks(); j++)
                {
                    ImageOverlayValue watermark = extraFieldsManager.GetWatermark(j);
                    SaveImageOverlay(i, watermark);
                }
            }
        }

        /// <summary>
        /// The overlay's position is converted once, and its ContainerPage is then cleared so later
        /// calls skip the conversion. A watermark drawn on many pages is converted on page 0, and
        /// every later page reuses that stored location.
        /// </summary>
        private void SaveImageOverlay(int pageNo, ImageOverlayValue watermark)
        {
            double zoomLevel;
            // ZoomLevel is set to 1 while the location is stored and restored afterwards, so the
            // point is remembered unscaled. For example, UserSelectedLocation.X 150, OriginalX 20
            // and OriginalLeft 100 give X 70; the int casts truncate any fraction.
            if (watermark.ContainerPage != null)
            {
                zoomLevel = watermark.ZoomLevel;
                watermark.ZoomLevel = 1;
                watermark.RememberThisLocation(new Point(
                                                        (int)(watermark.UserSelectedLocation.X + watermark.ContainerPage.OriginalX - watermark.ContainerPage.OriginalLeft),
                                                        (int)(watermark.UserSelectedLocation.Y + watermark.ContainerPage.OriginalY - watermark.ContainerPage.OriginalTop)));
                watermark.ZoomLevel = zoomLevel;
            }
            watermark.ContainerPage=null;
            PDFPage page = FormsViewerInstance.Pages[pageNo];
            // The overlay's Image must be a Bitmap, or this cast throws InvalidCastException.
            PDFImage image = new PDFImage((Bitmap)watermark.Image);

            double angle = 360 - watermark.Angle;
            if (angle == 360)
            {
                angle = 0;
            }

            ImagePrintCalculationInputs calcInput = new ImagePrintCalculationInputs();
            calcInput.Image = watermark.Image;
            calcInput.ImageAngle = watermark.Angle;
            calcInput.ImageOriginalHeight = watermark.Image.Height;
            calcInput.ImageOriginalWidth = watermark.Image.Width;
            calcInput.ImageHeightStretchFactor = watermark.ImageHeightStretchFactor;
            calcInput.ImageWidthStretchFactor = watermark.ImageWidthStretchFactor;
            calcInput.ContainerLocation = watermark.UserSelectedLocation;
            calcInput.InContainerPadding = watermark.InContainerPadding;

            // Combines the angle, stretch factors, location and padding into the top-left point,
            // size and angle actually drawn.
            ImagePrintingParameters printParameters = ImagePrintingParameters.GetPrintingImageParameters(calcInput);

            // PDFKeepAspectRatio.None makes the image fill exactly the computed width and height,
            // so unequal stretch factors distort it.
            page.Canvas.DrawImage(image, 
                printParameters.ImageTLPoint.X,
                printParameters.ImageTLPoint.Y,
                printParameters.ImageWidth,
                printParameters.ImageHeight,
                printParameters.ImageAngle,
                PDFKeepAspectRatio.None
                );
        }

        /// <summary>
        /// Draws every signature page by page, in the order the manager lists the pages.
        /// </summary>
        private void SaveSignatures(ExtraFieldsManager extraFieldsManager)
        {
            int[] signaturePages = extraFieldsManager.GetSignaturePages();
            foreach (int i in signaturePages)
            {
                for (int j = 0; j < extraFieldsManager.CountPageSignatures(i); j++)
                {
                    ImageOverlayValue signature = extraFieldsManager.GetSignature(i, j);
                    SaveImageOverlay(i, signature);
                }
            }

        }

        /// <summary>
        /// Draws every text overlay page by page, in the order the manager lists the pages.
        /// </summary>
        private void SaveTextOverlays(ExtraFieldsManager extraFieldsManager)
        {
            int[] textOverlayPages = extraFieldsManager.GetTextOverlayPages();
            foreach (int i in textOverlayPages)
            {
                for (int j = 0; j < extraFieldsManager.CountPageTextOverlays(i); j++)
                {
                    TextOverlayValue textOverlay = extraFieldsManager.GetTextOverlay(i, j);
                    SaveTextOverlay(i, textOverlay);
                }
            }
        }

        /// <summary>
        /// Converts the location the same way as SaveImageOverlay, then draws the background once
        /// and each line's highlight and text in turn.
        /// </summary>
        private void SaveTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            PDFPage page = FormsViewerInstance.Pages[pageNumber];
            double zoomLevel;
            if (textOverlay.ContainerPage != null)
            {
                zoomLevel = textOverlay.ZoomLevel;
                textOverlay.ZoomLevel = 1;
                textOverlay.RememberThisLocation(new Point(
                                                        (int)(textOverlay.UserSelectedLocation.X + textOverlay.ContainerPage.OriginalX - textOverlay.ContainerPage.OriginalLeft),
                                                        (int)(textOverlay.UserSelectedLocation.Y + textOverlay.ContainerPage.OriginalY - textOverlay.ContainerPage.OriginalTop)));
                textOverlay.ZoomLevel = zoomLevel;
            }
            textOverlay.ContainerPage = null;

            // An overlay without drawing data draws nothing, but its ContainerPage has already
            // been cleared and its location stored.
            if (textOverlay.DrawingData == null)
            {
                return;
            }
            SaveTextOverlayBackground(textOverlay, page);

            // Each line's highlight is drawn just before its text, so a later line's highlight can
            // cover an earlier line's text where they overlap.
            for (int i = 0; i < textOverlay.DrawingData.Value.Lines.Length; i++)
            {
                TextOverlayLine line = textOverlay.DrawingData.Value.Lines[i];

                SaveTextOverlayHighlight(textOverlay, page, line);
                SaveTextOverlayText(textOverlay, page, line);


            }

        }

        /// <summary>
        /// The overlay's bold, italic, strike and underline settings apply to every line; only the
        /// font family, size and colour come from the line itself.
        /// </summary>
        private static void SaveTextOverlayText(TextOverlayValue textOverlay, PDFPage page, TextOverlayLine line)
        {
            PDFFontBase font = GetBestFontBaseForFamily(line.Text.Font);
            PDFBrush brush = new PDFBrush(new PDFRgbColor(line.Text.ForeColor));
            font.Bold = textOverlay.StyleSettings.Bold;
            font.Italic = textOverlay.StyleSettings.Italic;
            font.Strikethrough = textOverlay.StyleSettings.Strike;
            font.Underline = textOverlay.StyleSettings.Underline;
            float textX;
            float textY;
            // Sums the overlay location, the padding, the line offset and its GDI indent: 100 + 4
            // + 10 + 2 gives X 116. Y adds a fixed 1.5 on top of the same kind of sum.
            textX = textOverlay.UserSelectedLocation.X + textOverlay.InContainerPadding.X + line.Text.Location.X + line.Text.GDILeftIndent;
            textY = textOverlay.UserSelectedLocation.Y + textOverlay.InContainerPadding.Y + line.Text.Location.Y + line.Text.GDITopIndent + 1.5f;
            // With a null pen, the glyphs are only filled with the brush and get no outline.
            page.Canvas.DrawText(line.Text.Text,
                                font,
                                (PDFPen)null,
                                brush,
                                textX,
                                textY
                                );
        }

        /// <summary>
        /// The highlight rectangle is mapped into page coordinates by TextOverlayPrintingParameters
        /// before it is filled.
        /// </summary>
        private static void SaveTextOverlayHighlight(TextOverlayValue textOverlay, PDFPage page, TextOverlayLine line)
        {
            RectangleF drawingRectangle = GetDrawingRectangle(line.Highlight.Rectangle, textOverlay);
            SaveColorRectangle(page, drawingRectangle, line.Highlight.Color);
        }

        /// <summary>
        /// Fills the overlay's whole background rectangle, mapped into page coordinates, before any
        /// line is drawn.
        /// </summary>
        private static void SaveTextOverlayBackground(TextOverlayValue textOverlay, PDFPage page)
        {
            RectangleF drawingRectangle;
            drawingRectangle = GetDrawingRectangle(textOverlay.DrawingData.Value.Background.Rectangle, textOverlay);
            SaveColorRectangle(page, drawingRectangle, textOverlay.DrawingData.Value.Background.Color);
        }

        /// <summary>
        /// Fills the rectangle on the page canvas with the colour; the annotation object only
        /// carries the rectangle and colours and is not added to the page.
        /// </summary>
        private static void SaveColorRectangle(PDFPage page, RectangleF rectangle, Color color)
        {
            PDFRectangleAnnotation background = new PDFRectangleAnnotation("", "");
            background.Rectangle = rectangle;
            // Color.Transparent draws nothing at all.
            if (color != Color.Transparent)
            {
                background.Color = new PDFRgbColor(color);
                background.InteriorColor = new PDFRgbColor(color);
                PDFBrush backgroundBrush = new PDFBrush(new PDFRgbColor(color));
                // Turns alpha into a transparency percentage: A 255 gives 0, A 128 gives about
                // 49.8, and A 0 gives 100.
                double transparencyLevel = 100.0 * (1 - (double)color.A / 255);
                page.Canvas.SetTransparency(transparencyLevel);
                page.Canvas.DrawRectangle(backgroundBrush, background.Rectangle);
                // Transparency is reset to 0 so that later drawing on the canvas is opaque again.
                page.Canvas.SetTransparency(0);
            }
        }

        private static RectangleF GetDrawingRectangle(RectangleF regularRectangle, TextOverlayValue textOverlay)
        {
            return TextOverlayPrintingParameters.GetGlyphRectangleInPage(regularRectangle, textOverlay);
        }

        /// <summary>
        /// Five names, compared in lower case, map to the built-in PDF font faces at the font's
        /// size. Any other font is embedded as a TrueType font built from the System.Drawing font.
        /// </summary>
        private static PDFFontBase GetBestFontBaseForFamily(System.Drawing.Font font)
        {
            if (font.OriginalFontName.ToLowerInvariant() == "zapfdingbats")
            {
                return new PDFFont(PDFFontFace.ZapfDingbats, (double)font.Size);
            }
            if (font.OriginalFontName.ToLowerInvariant() == "courier")
            {
                return new PDFFont(PDFFontFace.Courier, (double)font.Size);
            }
            if (font.OriginalFontName.ToLowerInvariant() == "timesroman")
            {
                return new PDFFont(PDFFontFace.TimesRoman, (double)font.Size);
            }
            if (font.OriginalFontName.ToLowerInvariant() == "symbol")
            {
                return new PDFFont(PDFFontFace.Symbol, (double)font.Size);
            }
            if (font.OriginalFontName.ToLowerInvariant() == "helvetica")
            {
                return new PDFFont(PDFFontFace.Helvetica, (double)font.Size);
            }

            TrueTypeFont ttfFont = new TrueTypeFont(font, true);
            ttfFont.Size = (double)font.Size;
            return ttfFont;
        }

        /// <summary>
        /// The finalizer calls Dispose(false), which touches nothing, so the document is released
        /// only by an explicit Dispose.
        /// </summary>
        ~PDFWriter()
        {
            Dispose(false);
        }

        /// <summary>
        /// disposing is true only from Dispose(); the document is disposed and the field is set to
        /// null, so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _pdfFormEditor != null)
            {
                _pdfFormEditor.Dispose();
                _pdfFormEditor = null;
            }
        }
        /// <summary>
        /// GC.SuppressFinalize skips the finalizer once the document has been released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds the list of pages that have signatures or text overlays, each page once, with
        /// signature pages first and then text-overlay pages not seen yet. Signature pages [2, 0]
        /// and text pages [0, 5] give [2, 0, 5], and page 0 is saved with both flags set.
        /// </summary>
        private void SavePages(ExtraFieldsManager extraFieldsManager)
        {
            int[] signaturePages = extraFieldsManager.GetSignaturePages();
            int[] textOverlayPages = extraFieldsManager.GetTextOverlayPages();
            List<int> pagesToSave = new List<int>();

            foreach (int i in signaturePages)
            {
                if (!pagesToSave.Contains(i))
                    pagesToSave.Add(i);
            }
            
            foreach (int i in textOverlayPages)
            {
                if (!pagesToSave.Contains(i))
                    pagesToSave.Add(i);
            }
            
            foreach (int i in pagesToSave)
            {
                bool hasTextOverlay = textOverlayPages.Contains(i);
                bool hasSignature = signaturePages.Contains(i);
                SavePage(i, extraFieldsManager, hasTextOverlay, hasSignature);
            }
        }

        /// <summary>
        /// Signatures and text overlays of the page go into one list and are sorted together by
        /// descending ZIndex. A text overlay with ZIndex 5 is therefore drawn before a signature
        /// with ZIndex 2, and the signature lies over it.
        /// </summary>
        private void SavePage(int pageNumber, ExtraFieldsManager extraFieldsManager, bool hasTextOverlay, bool hasSignature)
        {
            int[] signaturePage = extraFieldsManager.GetSignaturePages();
            
            List<IZIndexable> forSaveList = new List<IZIndexable>();
            ImageOverlayValue signature;
            if (hasSignature)
            {
                for (int i = 0; i < extraFieldsManager.CountPageSignatures(pageNumber); i++)
                {
                    signature = extraFieldsManager.GetSignature(pageNumber, i);
                    forSaveList.Add(signature);
                }
            }

            TextOverlayValue overlay;
            if (hasTextOverlay)
            {
                for (int i = 0; i < extraFieldsManager.CountPageTextOverlays(pageNumber); i++)
                {
                    overlay = extraFieldsManager.GetTextOverlay(pageNumber, i);
                    forSaveList.Add(overlay);
                }
            }

            forSaveList = forSaveList.OrderByDescending(f => f.ZIndex).ToList(); ;
            
            
            // Each item is dispatched by its runtime type; an IZIndexable of any other type is
            // skipped.
            for (int i = 0; i < forSaveList.Count; i++)
            {
                IZIndexable forSave = forSaveList[i];
                if (forSave is ImageOverlayValue)
                {
                    SaveImageOverlay(pageNumber, (ImageOverlayValue)forSave);
                }
                else if (forSave is TextOverlayValue)
                {
                    SaveTextOverlay(pageNumber, (TextOverlayValue)forSave);
                }
            }

        }
    }
}

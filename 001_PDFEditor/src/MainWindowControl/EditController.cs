/*
 * Connects the ribbon's editing controls to the PDF view that ControllerBase supplies as
 * `_pdfView`. The insert handlers build an overlay value with a new id and filled-in creation
 * parameters, and give it to the view's file reader. They then make the view reread its fields and
 * scroll to the new control. Each style control change rebuilds a complete StyleSettings from
 * every style control and applies it to the active text overlay. UpdateUI works the other way: it
 * copies the active overlay's settings back into the controls. The three color buttons share one
 * picker dialog and one growing list of past colors.
 */
using PDFEditor.PDFViewer.FormFieldExtra;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.PDFViewer.TextOverlay;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.TTF;
using CustomColorPicker;

namespace PDFEditor.MainWindowControl
{
    /// <summary>
    /// Keeps every ribbon control it is given, because style changes and UpdateUI read and write
    /// their state later. Event handlers are attached once, in the constructor.
    /// </summary>
    public class EditController : ControllerBase
    {
        #region Consts 
        /// <summary>
        /// OpenFileDialog filter: a description and its patterns, separated by a pipe. The
        /// watermark and image handlers both use it.
        /// </summary>
        private const string FILE_DIALOG_OPENIMAGE_FILTER = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png";
        /// <summary>
        /// `{0}` is filled with MainWindow.APPLICATION_NAME. The image insert handler uses this
        /// title.
        /// </summary>
        private const string FILE_DIALOG_IMAGE_SIGNATURE_TITLE = "Open signature - {0}";
        private const string FILE_DIALOG_IMAGE_WATERMARK_TITLE = "Open watermark - {0}";
        #endregion


        #region Members
        private MainWindow mainWindow;

        private MyRibbonButton btnFillForm;
        private MyRibbonButton btnTextOverlay;
        private MyRibbonButton btnInsertWatermark;
        private MyRibbonButton btnInsertImage;
        private MyRibbonButton btnDeleteSignature;

        private MyRibbonButton btnLineSpacing;
        private MyRibbonButton btnFontItalic;
        private MyRibbonButton btnFontUnderline;
        private MyRibbonButton btnFontStrike;
        private MyRibbonColorChooser btnColorFore;
        private MyRibbonColorChooser btnColorHighlight;
        private MyRibbonButton btnFontBold;
        private MyRibbonColorChooser btnColorBackground;
        private MyRibbonButton btnAlignLeft;
        private MyRibbonButton btnAlignCenter;
        private MyRibbonButton btnAlignRight;
        private RibbonComboBox btnFontSize;
        private RibbonComboBox btnFontFamily;

        /// <summary>
        /// One dialog instance serves all three color buttons. Each click resets its recent colors,
        /// transparency option and initial color before showing it, so no setting carries over from
        /// another button.
        /// </summary>
        FrmChooseColor frmColorPicker;
        /// <summary>
        /// Newest colors are at the end. Each accepted pick is appended, and nothing here removes
        /// entries. The pickers show at most the last 16, newest first.
        /// </summary>
        List<Color> _prevColors = new List<Color>();
        #endregion

        #region Constructor
        public EditController(
            MainWindow mainWindow,
            MyRibbonButton btnFillForm,
            MyRibbonButton btnTextOverlay,
            MyRibbonButton btnInsertWatermark,
            MyRibbonButton btnInsertImage,
            MyRibbonButton btnDeleteSignature,
            MyRibbonButton btnLineSpacing,
            MyRibbonButton btnFontItalic,
            MyRibbonButton btnFontUnderline,
            MyRibbonButton btnFontStrike,
            MyRibbonColorChooser btnColorFore,
            MyRibbonColorChooser btnColorHighlight,
            MyRibbonButton btnFontBold,
            MyRibbonColorChooser btnColorBackground,
            MyRibbonButton btnAlignLeft,
            MyRibbonButton btnAlignCenter,
            MyRibbonButton btnAlignRight,
            RibbonComboBox btnFontSize,
            RibbonComboBox btnFontFamily)
        {
            this.mainWindow = mainWindow;
            this.btnFillForm = btnFillForm;
            this.btnTextOverlay = btnTextOverlay;
            this.btnInsertWatermark = btnInsertWatermark;
            this.btnInsertImage = btnInsertImage;
            this.btnDeleteSignature = btnDeleteSignature;

            this.btnLineSpacing = btnLineSpacing;
            this.btnFontItalic = btnFontItalic;
            this.btnFontUnderline = btnFontUnderline;
            this.btnFontStrike = btnFontStrike;
            this.btnColorFore = btnColorFore;
            this.btnColorHighlight = btnColorHighlight;
            this.btnFontBold = btnFontBold;
            this.btnColorBackground = btnColorBackground;
            this.btnAlignLeft = btnAlignLeft;
            this.btnAlignCenter = btnAlignCenter;
            this.btnAlignRight = btnAlignRight;
            this.btnFontSize = btnFontSize;
            this.btnFontFamily = btnFontFamily;

            // Handlers are attached here and nowhere else, so the controls must exist when the
            // controller is built.
            btnFillForm.Click += new EventHandler(this.btnFillForm_Click);
            btnInsertImage.Click += new EventHandler(this.btnInsertImage_Click);
            btnInsertWatermark.Click += new EventHandler(this.btnInsertWatermark_Click);
            btnTextOverlay.Click += new EventHandler(this.btnTextOverlay_Click);
            btnDeleteSignature.Click += new EventHandler(this.btnDeleteSignature_Click);

            // Line Spacing
            btnLineSpacing.DropDownItemClicked += new RibbonButton.RibbonItemEventHandler(btnLineSpacing_DropDownItemClicked);

            // Align
            btnAlignLeft.Click += new EventHandler(this.btnAlignLeft_Click);
            btnAlignCenter.Click += new EventHandler(this.btnAlignCenter_Click);
            btnAlignRight.Click += new EventHandler(this.btnAlignRight_Click);

            // Font Family
            btnFontFamily.TextBoxValidating += new EventHandler(this.btnFontFamily_TextBoxValidating);
            btnFontFamily.DropDownItemClicked += new RibbonComboBox.RibbonItemEventHandler(btnFontFamily_DropDownItemClicked);

            // Font Size
            btnFontSize.TextBoxValidating += new EventHandler(this.btnFontSize_TextBoxValidating);
            btnFontSize.TextBoxValidated += new EventHandler(this.btnFontSize_TextBoxValidated);
            btnFontSize.DropDownItemClicked += new RibbonComboBox.RibbonItemEventHandler(btnFontSize_DropDownItemClicked);


            // Style
            btnFontBold.Click += new EventHandler(this.btnFontBold_Click);
            btnFontItalic.Click += new EventHandler(this.btnFontItalic_Click);
            btnColorHighlight.Click += new EventHandler(this.btnColorHighlight_Click);
            btnFontUnderline.Click += new EventHandler(this.btnFontUnderline_Click);
            btnFontStrike.Click += new EventHandler(this.btnFontStrike_Click);
            btnColorFore.Click += new EventHandler(this.btnColorFore_Click);
            btnColorBackground.Click += new EventHandler(this.btnColorBackground_Click);

            // Created once and reused, rather than built on every click.
            frmColorPicker = new FrmChooseColor();

            // Seeds the recent-color list, so the first picker opened already shows these three.
            _prevColors.Add(Color.Black);
            _prevColors.Add(Color.Yellow);
            _prevColors.Add(Color.CornflowerBlue);

            // Fills the font family drop-down before any typed family can be validated against it.
            FillFontsDropbox();
        }



        #endregion

        #region Style events
        /// <summary>
        /// Each alignment and font style handler does nothing but re-apply styles.
        /// CreateStyleSettings reads the buttons' Checked state at the moment it runs.
        /// </summary>
        private void btnAlignCenter_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        private void btnAlignRight_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        private void btnAlignLeft_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        private void btnFontBold_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        private void btnFontItalic_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        private void btnFontUnderline_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        private void btnFontStrike_Click(object sender, EventArgs e)
        {
            OnFontStyleChanged();
        }

        /// <summary>
        /// Builds the recent colors newest first and stops after 16. With 20 stored colors, t runs
        /// from 19 down to 4; at t = 3, 20 - 3 = 17 &gt; 16, so the loop breaks. Alpha is kept and
        /// transparency is allowed. Only an OK result updates the button, records the color and
        /// restyles the overlay.
        /// </summary>
        private void btnColorBackground_Click(object sender, EventArgs e)
        {
            List<Color> mruUndim = new List<Color>();
            for (int t = _prevColors.Count - 1; t >= 0; t--)
            {
                if (_prevColors.Count - t > 16) break;
                Color col = _prevColors[t];
                mruUndim.Add(col);
            }
            frmColorPicker.SetMRUColors(mruUndim.ToArray());
            frmColorPicker.EnableTransparency(true);
            frmColorPicker.InitialColor = btnColorBackground.Color;
            DialogResult res = frmColorPicker.ShowDialog(mainWindow);
            if (res == DialogResult.OK)
            {
                btnColorBackground.Color = frmColorPicker.Color;
                _prevColors.Add(frmColorPicker.Color);
                OnFontStyleChanged();
            }
        }

        /// <summary>
        /// Same flow as the background color: up to 16 recent colors, newest first, alpha kept and
        /// transparency enabled. Cancel leaves everything as it was.
        /// </summary>
        private void btnColorHighlight_Click(object sender, EventArgs e)
        {
            List<Color> mruUndim = new List<Color>();
            for (int t = _prevColors.Count - 1; t >= 0; t--)
            {
                if (_prevColors.Count - t > 16) break;
                Color col = _prevColors[t];
                mruUndim.Add(col);
            }
            frmColorPicker.SetMRUColors(mruUndim.ToArray());
            frmColorPicker.EnableTransparency(true);
            frmColorPicker.InitialColor = btnColorHighlight.Color;
            DialogResult res = frmColorPicker.ShowDialog(mainWindow);
            if (res == DialogResult.OK)
            {
                btnColorHighlight.Color = frmColorPicker.Color;
                _prevColors.Add(frmColorPicker.Color);
                OnFontStyleChanged();
            }
        }

        /// <summary>
        /// Unlike the other two pickers, transparency is turned off. Each recent color is forced to
        /// alpha 255, so a semi-transparent highlight shows here as opaque.
        /// </summary>
        private void btnColorFore_Click(object sender, EventArgs e)
        {
            List<Color> mruUndim = new List<Color>();
            for (int t = _prevColors.Count - 1; t >= 0; t--)
            {
                if (_prevColors.Count - t > 16) break;
                Color col = _prevColors[t];
                mruUndim.Add(Color.FromArgb(255, col));
            }
            frmColorPicker.SetMRUColors(mruUndim.ToArray());
            frmColorPicker.EnableTransparency(false);
            frmColorPicker.InitialColor = btnColorFore.Color;
            DialogResult res = frmColorPicker.ShowDialog(mainWindow);
            if (res == DialogResult.OK)
            {
                btnColorFore.Color = frmColorPicker.Color;
                _prevColors.Add(frmColorPicker.Color);
                OnFontStyleChanged();
            }
        }

        /// <summary>
        /// The item's Value becomes the spacing that CreateStyleSettings passes to float.Parse, so
        /// each drop-down value must be a number in the current culture.
        /// </summary>
        private void btnLineSpacing_DropDownItemClicked(object sender, RibbonItemEventArgs e)
        {
            btnLineSpacing.Text = e.Item.Text;
            btnLineSpacing.Value = e.Item.Value;
            OnFontStyleChanged();
        }

        /// <summary>
        /// Text, Value and TextBoxText are set together, so a later invalid typed size falls back
        /// to this choice.
        /// </summary>
        private void btnFontSize_DropDownItemClicked(object sender, RibbonItemEventArgs e)
        {
            btnFontSize.Text = e.Item.Text;
            btnFontSize.Value = e.Item.Value;
            btnFontSize.TextBoxText = e.Item.Text;
            OnFontStyleChanged();
        }

        /// <summary>
        /// Accepts only numbers from 6 to 32 inclusive. For "40" or "abc", the text box goes back
        /// to Value, the last accepted size, so the Validated step after it commits the old size
        /// again.
        /// </summary>
        private void btnFontSize_TextBoxValidating(object sender, EventArgs e)
        {
            string newVal = btnFontSize.TextBoxText;
            float size;
            if (float.TryParse(newVal, out size) && size >= 6 && size <= 32)
            {
                return;
            }
            btnFontSize.TextBoxText = btnFontSize.Value;
        }


        /// <summary>
        /// Commits whatever the text box holds. The range check in Validating has already put any
        /// bad text back to Value, which keeps float.Parse in CreateStyleSettings from seeing it.
        /// </summary>
        private void btnFontSize_TextBoxValidated(object sender, EventArgs e)
        {
            string newVal = btnFontSize.TextBoxText;
            btnFontSize.Value = newVal;
            btnFontSize.Text = newVal;
            OnFontStyleChanged();
        }

        /// <summary>
        /// Family names come from FillFontsDropbox, where Text and Value are equal, so the box, the
        /// label and the stored family all match.
        /// </summary>
        private void btnFontFamily_DropDownItemClicked(object sender, RibbonItemEventArgs e)
        {
            btnFontFamily.Text = e.Item.Text;
            btnFontFamily.Value = e.Item.Value;
            btnFontFamily.TextBoxText = e.Item.Text;
            OnFontStyleChanged();
        }

        private void btnFontFamily_TextBoxValidating(object sender, EventArgs e)
        {
            // A typed family is taken when the list holds it, as if picked there. Any other text
            // puts the box back to the last family taken.
            RibbonItem typed = btnFontFamily.DropDownItems.Find(item => string.Equals(item.Text, btnFontFamily.TextBoxText, StringComparison.OrdinalIgnoreCase));
            if (typed != null)
            {
                // Sends the match through the drop-down handler, so a typed family and a picked
                // family update the same three properties and restyle.
                btnFontFamily_DropDownItemClicked(sender, new RibbonItemEventArgs(typed));
                return;
            }
            btnFontFamily.TextBoxText = btnFontFamily.Value;
        }
        #endregion

        #region Button events

        /// <summary>
        /// Sets FillMode to the opposite of the current Checked state, then flips Checked, so both
        /// end up equal. Does nothing when no view is open.
        /// </summary>
        private void btnFillForm_Click(object sender, EventArgs e)
        {
            var pdfView = _pdfView; if (pdfView == null) return;
            pdfView.FillMode = !btnFillForm.Checked;
            btnFillForm.Checked = !btnFillForm.Checked;
        }

        /// <summary>
        /// Adds a text overlay to the page under the mouse, at 150×50, in the view's next free
        /// spot. Returns when the hovered page number is not below PagesCount. The blank bitmap
        /// only seeds the default value.
        /// </summary>
        private void btnTextOverlay_Click(object sender, EventArgs e)
        {
            var pdfView = _pdfView;
            int pageNumber = pdfView.GetHoveredPageNumber();
            if (pageNumber >= pdfView.PagesCount) return;
            Image img = new Bitmap(150, 50);
            TextOverlayValue extraVal = TextOverlayValue.CreateDefaultFormFieldExtraValue(img);

            // The id links the value passed to the reader with the control that
            // ExtraControlCreated later selects.
            extraVal.Id = Guid.NewGuid().ToString();
            // Set creation parameters
            ExtraFieldCreationParameters creationParameters;
            bool rotate;
            creationParameters.Angle = 0;
            creationParameters.FileName = "";
            creationParameters.ImageHeightStretchFactor = 1.0;
            creationParameters.ImageWidthStretchFactor = 1.0;
            creationParameters.Textbehind = "my overlay";
            creationParameters.ZoomLevel = 1.0;
            Size textSize = new Size(150, 50);
            // `rotate` comes back from the placement search. When it is true, the scroll to the
            // new control is skipped.
            Point location = pdfView.GetNextAvailableLocation(textSize, out rotate);

            creationParameters.Location = location;
            creationParameters.StyleSettings = StyleSettings.Default();
            extraVal.CreationParameters = creationParameters;
            // Set extra values
            extraVal.ZoomLevel = creationParameters.ZoomLevel;
            extraVal.Location = creationParameters.Location;

            extraVal.RememberThisLocation(extraVal.Location);
            extraVal.RealUserControl = false;
            extraVal.Textbehind = creationParameters.Textbehind;
            extraVal.StyleSettings = creationParameters.StyleSettings;
            
            IFileReader reader = pdfView.GetImageReader();
            // Here the widget is closed before the overlay is added. The two image handlers add
            // first and close afterwards.
            pdfView.CloseWidget();
            reader.AddTextOverlay(pageNumber, extraVal);
            pdfView.ForceReReadFields(false);

            // Must come after the field reread, because it refers to the control by the id set
            // above.
            pdfView.ExtraControlCreated(extraVal.Id);
            if (!rotate)
            {
                // Each property is assigned to itself, which runs its setter again with the same
                // value before the view scrolls.
                pdfView.CurrentPage = pdfView.CurrentPage;
                pdfView.HighlightedPageInSet = pdfView.HighlightedPageInSet;
                // Centre of the new box. At location (100, 200) with size 150×50, the point is
                // (175, 225).
                Point pCenter = new Point(location.X + textSize.Width / 2, location.Y + textSize.Height / 2);
                pdfView.ViewPagePoint(pCenter);
            }
        }

        /// <summary>
        /// Removes the selected extra control through the IFillableDocument interface of the
        /// current view.
        /// </summary>
        private void btnDeleteSignature_Click(object sender, EventArgs e)
        {
            var pdfView = _pdfView;
            (pdfView as IFillableDocument).DeleteExtraControl(false);
        }

        /// <summary>
        /// Same placement flow as the text overlay, but with a user-chosen image. A cancelled
        /// dialog is disposed and nothing else happens.
        /// </summary>
        private void btnInsertWatermark_Click(object sender, EventArgs e)
        {
            var pdfView = _pdfView;
            int pageNumber = pdfView.GetHoveredPageNumber();
            if (pageNumber >= pdfView.PagesCount) return;

            OpenFileDialog selectImage = new OpenFileDialog();
            selectImage.Filter = FILE_DIALOG_OPENIMAGE_FILTER;
            selectImage.Title = string.Format(FILE_DIALOG_IMAGE_WATERMARK_TITLE, MainWindow.APPLICATION_NAME);
            selectImage.Multiselect = false;

            DialogResult result = selectImage.ShowDialog(mainWindow);
            if (result != DialogResult.OK)
            {
                selectImage.Dispose();
                return;
            }

            // This image only builds the default overlay value. The value's Image is then loaded
            // again from the same file, and this one disposed.
            Image img = Image.FromFile(selectImage.FileName);
            ImageOverlayValue extraVal = ImageOverlayValue.CreateDefaultFormFieldExtraValue(img);

            extraVal.Id = Guid.NewGuid().ToString();
            // Set creation parameters
            ExtraFieldCreationParameters creationParameters;
            bool rotate;
            creationParameters.Angle = 0;
            creationParameters.FileName = selectImage.FileName;
            // FileName was copied into the struct just above, so the dialog can be released here.
            selectImage.Dispose();
            creationParameters.ImageHeightStretchFactor = 1.0;
            creationParameters.ImageWidthStretchFactor = 1.0;
            // Placement and centring use a fixed 150×50 box, whatever the image's real size.
            Size textSize = new Size(150, 50);
            Point location = pdfView.GetNextAvailableLocation(textSize, out rotate);
            creationParameters.Location = location;
            creationParameters.StyleSettings = StyleSettings.Default();
            creationParameters.Textbehind = "";
            creationParameters.ZoomLevel = 1.0;
            extraVal.CreationParameters = creationParameters;
            // Set extra values
            extraVal.Image = Image.FromFile(creationParameters.FileName);
            img.Dispose();
            extraVal.Angle = creationParameters.Angle;
            extraVal.ZoomLevel = creationParameters.ZoomLevel;
            extraVal.Location = creationParameters.Location;
            extraVal.ImageHeightStretchFactor = creationParameters.ImageHeightStretchFactor;
            extraVal.ImageWidthStretchFactor = creationParameters.ImageWidthStretchFactor;
            extraVal.RememberThisLocation(extraVal.Location);
            
            // Create image
            IFileReader reader = pdfView.GetImageReader();
            // Unlike the image handler, no page number is passed; the hovered page only gates the
            // bounds check above.
            reader.AddWatermark( extraVal);
            pdfView.CloseWidget();
            pdfView.ForceReReadFields(true);
            pdfView.ExtraControlCreated(extraVal.Id);
            if (!rotate)
            {
                pdfView.CurrentPage = pdfView.CurrentPage;
                pdfView.HighlightedPageInSet = pdfView.HighlightedPageInSet;
                Point pCenter = new Point(location.X + textSize.Width / 2, location.Y + textSize.Height / 2);
                pdfView.ViewPagePoint(pCenter);
            }
        }

        /// <summary>
        /// Inserts the chosen image as a signature on the hovered page. The image's own pixel size
        /// is used for placement.
        /// </summary>
        private void btnInsertImage_Click(object sender, EventArgs e)
        {
            var pdfView = _pdfView;
            int pageNumber = pdfView.GetHoveredPageNumber();
            if (pageNumber >= pdfView.PagesCount) return;

            OpenFileDialog selectImage = new OpenFileDialog();
            selectImage.Filter = FILE_DIALOG_OPENIMAGE_FILTER;
            selectImage.Title = string.Format(FILE_DIALOG_IMAGE_SIGNATURE_TITLE, MainWindow.APPLICATION_NAME);
            selectImage.Multiselect = false;

            DialogResult result = selectImage.ShowDialog(mainWindow);
            if (result != DialogResult.OK)
            {
                selectImage.Dispose();
                return;
            }

            Image img = Image.FromFile(selectImage.FileName);
            ImageOverlayValue extraVal = ImageOverlayValue.CreateDefaultFormFieldExtraValue(img);

            extraVal.Id = Guid.NewGuid().ToString();
            // Set creation parameters
            ExtraFieldCreationParameters creationParameters;
            bool rotate;
            creationParameters.Angle = 0;
            creationParameters.FileName = selectImage.FileName;
            selectImage.Dispose();
            creationParameters.ImageHeightStretchFactor = 1.0;
            creationParameters.ImageWidthStretchFactor = 1.0;
            // The size is read here, before `img` is disposed below; reading it after disposal
            // would fail. A 300×120 image centres at location + (150, 60).
            Size textSize = new Size(img.Width, img.Height);
            Point location = pdfView.GetNextAvailableLocation(textSize, out rotate);
            creationParameters.Location = location;
            creationParameters.StyleSettings = StyleSettings.Default();
            creationParameters.Textbehind = "";
            creationParameters.ZoomLevel = 1.0;
            extraVal.CreationParameters = creationParameters;
            // Set extra values
            extraVal.Image = Image.FromFile(creationParameters.FileName);
            img.Dispose();
            extraVal.Angle = creationParameters.Angle;
            extraVal.ZoomLevel = creationParameters.ZoomLevel;
            extraVal.Location = creationParameters.Location;
            extraVal.ImageHeightStretchFactor = creationParameters.ImageHeightStretchFactor;
            extraVal.ImageWidthStretchFactor = creationParameters.ImageWidthStretchFactor;
            extraVal.RememberThisLocation(extraVal.Location);
            
            // Create image
            IFileReader rd = pdfView.GetImageReader();
            // The hovered page is passed, so the image is tied to that page.
            rd.AddSignature(pageNumber, extraVal);
            pdfView.CloseWidget();
            pdfView.ForceReReadFields(true);
            pdfView.ExtraControlCreated(extraVal.Id);
            if (!rotate)
            {
                pdfView.CurrentPage = pdfView.CurrentPage;
                pdfView.HighlightedPageInSet = pdfView.HighlightedPageInSet;
                Point pCenter = new Point(location.X + textSize.Width / 2, location.Y + textSize.Height / 2);
                pdfView.ViewPagePoint(pCenter);
            }
        }
        #endregion

        /// <summary>
        /// Only a widget whose root field is a TextOverlay is restyled; anything else, or no active
        /// widget, returns. Styles are rebuilt from all controls, not just the one that changed.
        /// </summary>
        private void OnFontStyleChanged()
        {
            var pdfView = _pdfView; if (pdfView == null) return;
            Widget item;
            Control activeControl;
            pdfView.GetActiveControl(out item, out activeControl);
            if (item == null) return;
            if (item.RootField.FieldType != EFieldType.TextOverlay) return;
            TextOverlayValue val = (TextOverlayValue)item.RootField.Value;

            // Safe only because the field type was checked above: a TextOverlay field is taken to
            // have a TextOverlay as its active control.
            TextOverlay txtOverlay = (TextOverlay)activeControl;
            txtOverlay.StyleSettings = CreateStyleSettings();
            txtOverlay.Invalidate();
            txtOverlay.RefreshCaret();

        }
        /// <summary>
        /// Reads every style control into a new StyleSettings. Alignment precedence is Left, then
        /// Right, else Center, so with no button checked the result is Center. Size and spacing go
        /// through float.Parse in the current culture, which throws if a stored Value is not a
        /// number.
        /// </summary>
        private StyleSettings CreateStyleSettings()
        {
            StyleSettings res = new StyleSettings();
            res.Bold = btnFontBold.Checked;
            res.FontFamily = btnFontFamily.Value;
            res.FontSize = float.Parse(btnFontSize.Value);
            res.ForeColor = btnColorFore.Color;
            if (btnAlignLeft.Checked)
            {
                res.HAlign = HorizontalAlignment.Left;
            }
            else if (btnAlignRight.Checked)
            {
                res.HAlign = HorizontalAlignment.Right;

            }
            else
            {
                res.HAlign = HorizontalAlignment.Center;

            }
            res.Highlight = btnColorHighlight.Color;
            res.Italic = btnFontItalic.Checked;
            res.LineSpacing = float.Parse(btnLineSpacing.Value);
            res.Strike = btnFontStrike.Checked;
            res.Underline = btnFontUnderline.Checked;
            res.Background = btnColorBackground.Color;
            // Runs after every other field has been assigned.
            res.UpdateFont();

            return res;
        }
        /// <summary>
        /// Toggles the 13 style controls together. The insert, delete and fill-form buttons are
        /// handled separately in UpdateUI.
        /// </summary>
        private void EnableStyleSettings(bool enable)
        {
            btnFontBold.Enabled = enable;
            btnColorFore.Enabled = enable;
            btnAlignLeft.Enabled = enable;
            btnAlignRight.Enabled = enable;
            btnAlignCenter.Enabled = enable;
            btnColorHighlight.Enabled = enable;
            btnFontItalic.Enabled = enable;
            btnFontStrike.Enabled = enable;
            btnFontUnderline.Enabled = enable;
            btnColorBackground.Enabled = enable;
            btnLineSpacing.Enabled = enable;
            btnFontFamily.Enabled = enable;
            btnFontSize.Enabled = enable;
        }
        /// <summary>
        /// Inverse of CreateStyleSettings, and it enables the style controls first. Numbers are
        /// written with ToString in the current culture, which float.Parse reads back. The family
        /// keeps its raw name in Value and shows the friendly name: "TimesRoman" is stored, and
        /// "Times Roman" is displayed.
        /// </summary>
        private void UseStyleSettings(StyleSettings styleSettings)
        {
            EnableStyleSettings(true);

            btnFontBold.Checked = styleSettings.Bold;
            btnFontSize.Value = styleSettings.FontSize.ToString();
            btnFontSize.Text = styleSettings.FontSize.ToString();
            btnFontSize.TextBoxText = styleSettings.FontSize.ToString();

            btnFontFamily.Value = styleSettings.FontFamily;
            btnFontFamily.Text = GetFontFriendlyName(styleSettings.FontFamily);
            btnFontFamily.TextBoxText = GetFontFriendlyName(styleSettings.FontFamily);

            btnColorFore.Color = styleSettings.ForeColor;
            // These three comparisons check one button when HAlign is Left, Right or Center; any
            // other value leaves none checked, which CreateStyleSettings reads as Center.
            btnAlignLeft.Checked = (styleSettings.HAlign == HorizontalAlignment.Left);
            btnAlignRight.Checked = (styleSettings.HAlign == HorizontalAlignment.Right);
            btnAlignCenter.Checked = (styleSettings.HAlign == HorizontalAlignment.Center);

            btnColorHighlight.Color = styleSettings.Highlight;
            btnFontItalic.Checked = styleSettings.Italic;

            btnLineSpacing.Value = styleSettings.LineSpacing.ToString();
            btnLineSpacing.Text = styleSettings.LineSpacing.ToString();
            btnFontStrike.Checked = styleSettings.Strike;
            btnFontUnderline.Checked = styleSettings.Underline;
            btnColorBackground.Color = styleSettings.Background;
        }
        /// <summary>
        /// Only "ZapfDingbats" and "TimesRoman" change, gaining a space. Any other name, including
        /// the three listed unchanged, is returned as it came.
        /// </summary>
        private string GetFontFriendlyName(string fontFamily)
        {
            switch (fontFamily)
            {
                case "Courier":
                    {
                        return "Courier";
                    }
                case "Symbol":
                    {
                        return "Symbol";
                    }
                case "Helvetica":
                    {
                        return "Helvetica";
                    }
                case "ZapfDingbats":
                    {
                        return "Zapf Dingbats";
                    }
                case "TimesRoman":
                    {
                        return "Times Roman";
                    }
                default:
                    {
                        return fontFamily;
                    }
            }
        }
        /// <summary>
        /// Adds one drop-down item per name from TrueTypeFonts.List, with equal Text and Value. The
        /// typed-family lookup relies on this when it matches on Text.
        /// </summary>
        private void FillFontsDropbox()
        {
            List<string> fonts = TrueTypeFonts.List();
            for (int i = 0; i < fonts.Count; i++)
            {
                RibbonButton btn = new RibbonButton();
                btn.Text = fonts[i];
                btn.Value = fonts[i];
                btnFontFamily.DropDownItems.Add(btn);
            }
        }

        /// <summary>
        /// With no view, every edit control is disabled. With a view, the insert buttons are
        /// enabled even if the reader turns out to be null; in that case the fill-form, delete and
        /// style controls keep their previous state.
        /// </summary>
        public override void UpdateUI()
        {
            IPdfViewContainer pdfView = this._pdfView;
            if (pdfView == null)
            {
                btnFillForm.Enabled = false;
                btnFillForm.Checked = false;
                btnInsertImage.Enabled = false;
                btnDeleteSignature.Enabled = false;
                btnInsertWatermark.Enabled = false;
                btnTextOverlay.Enabled = false;
                EnableStyleSettings(false);
                btnDeleteSignature.Enabled = false;
                return;
            }
            btnInsertImage.Enabled = true;
            btnInsertWatermark.Enabled = true;
            btnTextOverlay.Enabled = true;
            IFileReader imgReader = pdfView.GetImageReader();
            if (imgReader == null) return;

            // Fill mode is offered only when the reader reports a form. The check mark mirrors the
            // view's current FillMode.
            btnFillForm.Enabled = pdfView.GetImageReader().HasForm;
            btnFillForm.Checked = pdfView.FillMode;
            Widget item;
            Control activeControl;
            // Locks the reader instance, so this read of the active control does not interleave
            // with other code that locks the same object. Each early return releases the lock.
            lock (imgReader)
            {
                // Everything is disabled first; the lines below re-enable only what the active
                // widget allows.
                EnableStyleSettings(false);
                btnDeleteSignature.Enabled = false;

                pdfView.GetActiveControl(out item, out activeControl);
                if (item == null) return;

                // Delete is offered for extra controls only. The style controls come back only for
                // a text overlay, through UseStyleSettings.
                btnDeleteSignature.Enabled = item.IsExtraControl;
                if (item.RootField.FieldType != EFieldType.TextOverlay) return;
                UseStyleSettings(((TextOverlay)activeControl).StyleSettings);
            }
        }

    }
}

namespace PDFEditor
{
    partial class MainWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ribbon icons are blank placeholders of the sizes the buttons lay out with; the
        /// labels carry the names. The quick-access buttons show no label, so their placeholder
        /// holds the button's initial.
        /// </summary>
        private void InitializeComponent()
        {
            System.Drawing.Image largeIcon = new System.Drawing.Bitmap(32, 32);
            System.Drawing.Image smallIcon = new System.Drawing.Bitmap(16, 16);
            this.ribbon = new System.Windows.Forms.Ribbon();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.btnClosePanel = new System.Windows.Forms.Button();
            this.thumbnalisViewer = new PDFEditor.ThumbnalisViewer();
            this.btnOpenPanel = new System.Windows.Forms.Button();
            this.tabControlPages = new PDFEditor.CtrlOverrides.TabControlEx();
            this.lblPage = new System.Windows.Forms.Label();
            this.btnPrevPage = new System.Windows.Forms.Button();
            this.txtPageNumber = new System.Windows.Forms.PageNoTextbox();
            this.btnNextPage = new System.Windows.Forms.Button();
            this.lblDownloadProgress = new System.Windows.Forms.Label();
            this.btnShowOnly1Page = new System.Windows.Forms.Button();
            this.btnShowOnly2Pages = new System.Windows.Forms.Button();
            this.btnShow1Column = new System.Windows.Forms.Button();
            this.btnShow2Columns = new System.Windows.Forms.Button();
            this.btnZoomOut = new System.Windows.Forms.Button();
            this.sliderZoom = new System.Windows.Forms.TrackBar();
            this.btnZoomIn = new System.Windows.Forms.Button();
            this.selZoom = new System.Windows.Forms.ComboBox();
            this.rbTabHome = new System.Windows.Forms.RibbonTab();
            this.rbPanelFile = new System.Windows.Forms.RibbonPanel();
            this.btnOpenFile = new System.Windows.Forms.MyRibbonButton();
            this.btnSaveAs = new System.Windows.Forms.MyRibbonButton();
            this.btnPrint = new System.Windows.Forms.MyRibbonButton();
            this.btnEmail = new System.Windows.Forms.MyRibbonButton();
            this.btnCloseAll = new System.Windows.Forms.MyRibbonButton();
            this.rbButtonDocProps = new System.Windows.Forms.MyRibbonButton();
            this.rbPanelEdit = new System.Windows.Forms.RibbonPanel();
            this.btnFillForm = new System.Windows.Forms.MyRibbonButton();
            this.btnTextOverlay = new System.Windows.Forms.MyRibbonButton();
            this.btnInsertImage = new System.Windows.Forms.MyRibbonButton();
            this.btnInsertWatermark = new System.Windows.Forms.MyRibbonButton();
            this.btnDeleteSignature = new System.Windows.Forms.MyRibbonButton();
            this.rbPanelFont = new System.Windows.Forms.RibbonPanel();
            this.btnFontFamily = new System.Windows.Forms.RibbonComboBox();
            this.btnFontSize = new System.Windows.Forms.RibbonComboBox();
            this.btnColorFore = new System.Windows.Forms.MyRibbonColorChooser();
            this.btnFontBold = new System.Windows.Forms.MyRibbonButton();
            this.btnFontItalic = new System.Windows.Forms.MyRibbonButton();
            this.btnFontUnderline = new System.Windows.Forms.MyRibbonButton();
            this.btnFontStrike = new System.Windows.Forms.MyRibbonButton();
            this.btnColorHighlight = new System.Windows.Forms.MyRibbonColorChooser();
            this.btnColorBackground = new System.Windows.Forms.MyRibbonColorChooser();
            this.rbPanelParagraph = new System.Windows.Forms.RibbonPanel();
            this.btnAlignLeft = new System.Windows.Forms.MyRibbonButton();
            this.btnAlignCenter = new System.Windows.Forms.MyRibbonButton();
            this.btnAlignRight = new System.Windows.Forms.MyRibbonButton();
            this.btnLineSpacing = new System.Windows.Forms.MyRibbonButton();
            this.rbTabView = new System.Windows.Forms.RibbonTab();
            this.rbPanelViewDocView = new System.Windows.Forms.RibbonPanel();
            this.rbShowOnly1Page = new System.Windows.Forms.MyRibbonButton();
            this.rbShowOnly2Pages = new System.Windows.Forms.MyRibbonButton();
            this.rbShow1Column = new System.Windows.Forms.MyRibbonButton();
            this.rbShow2Columns = new System.Windows.Forms.MyRibbonButton();
            this.rbPanelZoom = new System.Windows.Forms.RibbonPanel();
            this.rbButtonZoomIn = new System.Windows.Forms.MyRibbonButton();
            this.rbButtonZoomOut = new System.Windows.Forms.MyRibbonButton();
            this.rbTabConvert = new System.Windows.Forms.RibbonTab();
            this.rbPanelConvert = new System.Windows.Forms.RibbonPanel();
            this.btnPdfToWord = new System.Windows.Forms.MyRibbonButton();
            this.btnWordToPdf = new System.Windows.Forms.MyRibbonButton();
            this.rbTabHelp = new System.Windows.Forms.RibbonTab();
            this.rbPanelHelp = new System.Windows.Forms.RibbonPanel();
            this.btnCheckForUpdates = new System.Windows.Forms.MyRibbonButton();
            this.btnAbout = new System.Windows.Forms.MyRibbonButton();
            this.btnTopOpen = new System.Windows.Forms.RibbonButton();
            this.btnTopSave = new System.Windows.Forms.RibbonButton();
            this.btnTopPrint = new System.Windows.Forms.RibbonButton();
            this.btnTopEmail = new System.Windows.Forms.RibbonButton();
            this.btnUndo = new System.Windows.Forms.RibbonButton();
            this.btnRedo = new System.Windows.Forms.RibbonButton();
            this.pnlLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sliderZoom)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbon
            // 
            this.ribbon.QuickAccessItems.Add(this.btnTopOpen);
            this.ribbon.QuickAccessItems.Add(this.btnTopSave);
            this.ribbon.QuickAccessItems.Add(this.btnTopPrint);
            this.ribbon.QuickAccessItems.Add(this.btnTopEmail);
            this.ribbon.QuickAccessItems.Add(this.btnUndo);
            this.ribbon.QuickAccessItems.Add(this.btnRedo);
            this.ribbon.Tabs.Add(this.rbTabHome);
            this.ribbon.Tabs.Add(this.rbTabView);
            this.ribbon.Tabs.Add(this.rbTabConvert);
            this.ribbon.Tabs.Add(this.rbTabHelp);
            this.ribbon.Name = "ribbon";
            // 
            // btnTopOpen
            // 
            this.btnTopOpen.SmallImage = CreateQuickAccessIcon("O");
            this.btnTopOpen.Text = "Open";
            // 
            // btnTopSave
            // 
            this.btnTopSave.SmallImage = CreateQuickAccessIcon("S");
            this.btnTopSave.Text = "Save";
            // 
            // btnTopPrint
            // 
            this.btnTopPrint.SmallImage = CreateQuickAccessIcon("P");
            this.btnTopPrint.Text = "Print";
            // 
            // btnTopEmail
            // 
            this.btnTopEmail.SmallImage = CreateQuickAccessIcon("E");
            this.btnTopEmail.Text = "Email";
            // 
            // btnUndo
            // 
            this.btnUndo.SmallImage = CreateQuickAccessIcon("U");
            this.btnUndo.Text = "Undo";
            // 
            // btnRedo
            // 
            this.btnRedo.SmallImage = CreateQuickAccessIcon("R");
            this.btnRedo.Text = "Redo";
            // 
            // rbTabHome
            // 
            this.rbTabHome.Panels.Add(this.rbPanelFile);
            this.rbTabHome.Panels.Add(this.rbPanelEdit);
            this.rbTabHome.Panels.Add(this.rbPanelFont);
            this.rbTabHome.Panels.Add(this.rbPanelParagraph);
            this.rbTabHome.Text = "Home";
            // 
            // rbPanelFile
            // 
            this.rbPanelFile.Items.Add(this.btnOpenFile);
            this.rbPanelFile.Items.Add(this.btnSaveAs);
            this.rbPanelFile.Items.Add(this.btnPrint);
            this.rbPanelFile.Items.Add(this.btnEmail);
            this.rbPanelFile.Items.Add(this.btnCloseAll);
            this.rbPanelFile.Items.Add(this.rbButtonDocProps);
            this.rbPanelFile.Text = "File";
            // 
            // btnOpenFile
            // 
            this.btnOpenFile.RegularIcon = largeIcon;
            this.btnOpenFile.Text = "Open";
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.RegularIcon = largeIcon;
            this.btnSaveAs.Text = "Save As";
            // 
            // btnPrint
            // 
            this.btnPrint.RegularIcon = largeIcon;
            this.btnPrint.Text = "Print";
            // 
            // btnEmail
            // 
            this.btnEmail.RegularIcon = largeIcon;
            this.btnEmail.Text = "Email";
            // 
            // btnCloseAll
            // 
            this.btnCloseAll.RegularIcon = largeIcon;
            this.btnCloseAll.Text = "Close All";
            // 
            // rbButtonDocProps
            // 
            this.rbButtonDocProps.RegularIcon = largeIcon;
            this.rbButtonDocProps.Text = "Properties";
            // 
            // rbPanelEdit
            // 
            this.rbPanelEdit.Items.Add(this.btnFillForm);
            this.rbPanelEdit.Items.Add(this.btnTextOverlay);
            this.rbPanelEdit.Items.Add(this.btnInsertImage);
            this.rbPanelEdit.Items.Add(this.btnInsertWatermark);
            this.rbPanelEdit.Items.Add(this.btnDeleteSignature);
            this.rbPanelEdit.Text = "Edit";
            // 
            // btnFillForm
            // 
            this.btnFillForm.Enabled = false;
            this.btnFillForm.RegularIcon = largeIcon;
            this.btnFillForm.Text = "Fill Form";
            // 
            // btnTextOverlay
            // 
            this.btnTextOverlay.RegularIcon = largeIcon;
            this.btnTextOverlay.Text = "Text";
            // 
            // btnInsertImage
            // 
            this.btnInsertImage.RegularIcon = largeIcon;
            this.btnInsertImage.Text = "Insert Image";
            // 
            // btnInsertWatermark
            // 
            this.btnInsertWatermark.RegularIcon = largeIcon;
            this.btnInsertWatermark.Text = "Watermark";
            // 
            // btnDeleteSignature
            // 
            this.btnDeleteSignature.RegularIcon = largeIcon;
            this.btnDeleteSignature.Text = "Delete";
            // 
            // rbPanelFont
            // 
            this.rbPanelFont.Items.Add(this.btnFontFamily);
            this.rbPanelFont.Items.Add(this.btnFontSize);
            this.rbPanelFont.Items.Add(this.btnColorFore);
            this.rbPanelFont.Items.Add(this.btnFontBold);
            this.rbPanelFont.Items.Add(this.btnFontItalic);
            this.rbPanelFont.Items.Add(this.btnFontUnderline);
            this.rbPanelFont.Items.Add(this.btnFontStrike);
            this.rbPanelFont.Items.Add(this.btnColorHighlight);
            this.rbPanelFont.Items.Add(this.btnColorBackground);
            this.rbPanelFont.Text = "Font";
            // 
            // btnFontFamily
            // 
            this.btnFontFamily.Text = "Arial";
            this.btnFontFamily.TextBoxText = "Arial";
            this.btnFontFamily.TextBoxWidth = 130;
            this.btnFontFamily.Value = "Arial";
            // 
            // btnFontSize
            // 
            this.btnFontSize.Text = "12";
            this.btnFontSize.TextBoxText = "12";
            this.btnFontSize.Value = "12";
            foreach (int size in new int[] { 6, 7, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 32 })
                this.btnFontSize.DropDownItems.Add(new System.Windows.Forms.RibbonButton() { Text = size.ToString(), Value = size.ToString() });
            // 
            // btnColorFore
            // 
            this.btnColorFore.Color = System.Drawing.Color.Black;
            this.btnColorFore.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnColorFore.RegularIcon = smallIcon;
            this.btnColorFore.Text = "Font Color";
            // 
            // btnFontBold
            // 
            this.btnFontBold.CheckOnClick = true;
            this.btnFontBold.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnFontBold.RegularIcon = smallIcon;
            this.btnFontBold.Text = "Bold";
            // 
            // btnFontItalic
            // 
            this.btnFontItalic.CheckOnClick = true;
            this.btnFontItalic.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnFontItalic.RegularIcon = smallIcon;
            this.btnFontItalic.Text = "Italic";
            // 
            // btnFontUnderline
            // 
            this.btnFontUnderline.CheckOnClick = true;
            this.btnFontUnderline.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnFontUnderline.RegularIcon = smallIcon;
            this.btnFontUnderline.Text = "Underline";
            // 
            // btnFontStrike
            // 
            this.btnFontStrike.CheckOnClick = true;
            this.btnFontStrike.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnFontStrike.RegularIcon = smallIcon;
            this.btnFontStrike.Text = "Strike";
            // 
            // btnColorHighlight
            // 
            this.btnColorHighlight.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnColorHighlight.RegularIcon = smallIcon;
            this.btnColorHighlight.Text = "Highlight";
            // 
            // btnColorBackground
            // 
            this.btnColorBackground.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnColorBackground.RegularIcon = smallIcon;
            this.btnColorBackground.Text = "Background";
            // 
            // rbPanelParagraph
            // 
            this.rbPanelParagraph.Items.Add(this.btnAlignLeft);
            this.rbPanelParagraph.Items.Add(this.btnAlignCenter);
            this.rbPanelParagraph.Items.Add(this.btnAlignRight);
            this.rbPanelParagraph.Items.Add(this.btnLineSpacing);
            this.rbPanelParagraph.Text = "Paragraph";
            // 
            // btnAlignLeft
            // 
            this.btnAlignLeft.CheckOnClick = true;
            this.btnAlignLeft.Checked = true;
            this.btnAlignLeft.CheckedGroup = "Align";
            this.btnAlignLeft.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnAlignLeft.RegularIcon = smallIcon;
            this.btnAlignLeft.Text = "Align Left";
            // 
            // btnAlignCenter
            // 
            this.btnAlignCenter.CheckOnClick = true;
            this.btnAlignCenter.CheckedGroup = "Align";
            this.btnAlignCenter.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnAlignCenter.RegularIcon = smallIcon;
            this.btnAlignCenter.Text = "Center";
            // 
            // btnAlignRight
            // 
            this.btnAlignRight.CheckOnClick = true;
            this.btnAlignRight.CheckedGroup = "Align";
            this.btnAlignRight.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnAlignRight.RegularIcon = smallIcon;
            this.btnAlignRight.Text = "Align Right";
            // 
            // btnLineSpacing
            // 
            this.btnLineSpacing.MaxSizeMode = System.Windows.Forms.RibbonElementSizeMode.Medium;
            this.btnLineSpacing.RegularIcon = smallIcon;
            this.btnLineSpacing.Style = System.Windows.Forms.RibbonButtonStyle.DropDown;
            this.btnLineSpacing.Text = "1";
            this.btnLineSpacing.Value = "1";
            foreach (float spacing in new float[] { 1f, 1.5f, 2f, 2.5f, 3f })
                this.btnLineSpacing.DropDownItems.Add(new System.Windows.Forms.RibbonButton() { Text = spacing.ToString(), Value = spacing.ToString() });
            // 
            // rbTabView
            // 
            this.rbTabView.Panels.Add(this.rbPanelViewDocView);
            this.rbTabView.Panels.Add(this.rbPanelZoom);
            this.rbTabView.Text = "View";
            // 
            // rbPanelViewDocView
            // 
            this.rbPanelViewDocView.Items.Add(this.rbShowOnly1Page);
            this.rbPanelViewDocView.Items.Add(this.rbShowOnly2Pages);
            this.rbPanelViewDocView.Items.Add(this.rbShow1Column);
            this.rbPanelViewDocView.Items.Add(this.rbShow2Columns);
            this.rbPanelViewDocView.Text = "Page Display";
            // 
            // rbShowOnly1Page
            // 
            this.rbShowOnly1Page.RegularIcon = largeIcon;
            this.rbShowOnly1Page.Text = "One Page";
            // 
            // rbShowOnly2Pages
            // 
            this.rbShowOnly2Pages.RegularIcon = largeIcon;
            this.rbShowOnly2Pages.Text = "Two Pages";
            // 
            // rbShow1Column
            // 
            this.rbShow1Column.RegularIcon = largeIcon;
            this.rbShow1Column.Text = "One Column";
            // 
            // rbShow2Columns
            // 
            this.rbShow2Columns.RegularIcon = largeIcon;
            this.rbShow2Columns.Text = "Two Columns";
            // 
            // rbPanelZoom
            // 
            this.rbPanelZoom.Items.Add(this.rbButtonZoomIn);
            this.rbPanelZoom.Items.Add(this.rbButtonZoomOut);
            this.rbPanelZoom.Text = "Zoom";
            // 
            // rbButtonZoomIn
            // 
            this.rbButtonZoomIn.RegularIcon = largeIcon;
            this.rbButtonZoomIn.Text = "Zoom In";
            // 
            // rbButtonZoomOut
            // 
            this.rbButtonZoomOut.RegularIcon = largeIcon;
            this.rbButtonZoomOut.Text = "Zoom Out";
            // 
            // rbTabConvert
            // 
            this.rbTabConvert.Panels.Add(this.rbPanelConvert);
            this.rbTabConvert.Text = "Convert";
            // 
            // rbPanelConvert
            // 
            this.rbPanelConvert.Items.Add(this.btnPdfToWord);
            this.rbPanelConvert.Items.Add(this.btnWordToPdf);
            this.rbPanelConvert.Text = "Convert";
            // 
            // btnPdfToWord
            // 
            this.btnPdfToWord.RegularIcon = largeIcon;
            this.btnPdfToWord.Text = "PDF to Word";
            // 
            // btnWordToPdf
            // 
            this.btnWordToPdf.RegularIcon = largeIcon;
            this.btnWordToPdf.Text = "Word to PDF";
            // 
            // rbTabHelp
            // 
            this.rbTabHelp.Panels.Add(this.rbPanelHelp);
            this.rbTabHelp.Text = "Help";
            // 
            // rbPanelHelp
            // 
            this.rbPanelHelp.Items.Add(this.btnCheckForUpdates);
            this.rbPanelHelp.Items.Add(this.btnAbout);
            this.rbPanelHelp.Text = "Help";
            // 
            // btnCheckForUpdates
            // 
            this.btnCheckForUpdates.RegularIcon = largeIcon;
            this.btnCheckForUpdates.Text = "Check for Updates";
            // 
            // btnAbout
            // 
            this.btnAbout.RegularIcon = largeIcon;
            this.btnAbout.Text = "About";
            // 
            // ribbon
            // 
            // 
            // pnlLeft
            // 
            this.pnlLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlLeft.Controls.Add(this.btnClosePanel);
            this.pnlLeft.Controls.Add(this.thumbnalisViewer);
            this.pnlLeft.Location = new System.Drawing.Point(5, 148);
            this.pnlLeft.Size = new System.Drawing.Size(180, 546);
            this.pnlLeft.Name = "pnlLeft";
            // 
            // btnClosePanel
            // 
            this.btnClosePanel.Location = new System.Drawing.Point(0, 0);
            this.btnClosePanel.Size = new System.Drawing.Size(180, 23);
            this.btnClosePanel.Text = "Pages  \u00AB";
            this.btnClosePanel.Name = "btnClosePanel";
            // 
            // thumbnalisViewer
            // 
            this.thumbnalisViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.thumbnalisViewer.Location = new System.Drawing.Point(0, 25);
            this.thumbnalisViewer.Size = new System.Drawing.Size(180, 521);
            this.thumbnalisViewer.Name = "thumbnalisViewer";
            // 
            // btnOpenPanel
            // 
            this.btnOpenPanel.Location = new System.Drawing.Point(5, 178);
            this.btnOpenPanel.Size = new System.Drawing.Size(20, 80);
            this.btnOpenPanel.Text = "\u00BB";
            this.btnOpenPanel.Visible = false;
            this.btnOpenPanel.Name = "btnOpenPanel";
            // 
            // tabControlPages
            // 
            this.tabControlPages.AllowDrop = true;
            this.tabControlPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlPages.ItemSize = new System.Drawing.Size(200, 24);
            this.tabControlPages.Location = new System.Drawing.Point(191, 148);
            this.tabControlPages.Size = new System.Drawing.Size(812, 546);
            this.tabControlPages.TabCloseButtonImage = CreateCloseButtonImage(System.Drawing.Color.Gray);
            this.tabControlPages.TabCloseButtonImageOnHover = CreateCloseButtonImage(System.Drawing.Color.Red);
            this.tabControlPages.Name = "tabControlPages";
            // 
            // lblPage
            // 
            this.lblPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblPage.AutoSize = true;
            this.lblPage.Location = new System.Drawing.Point(191, 705);
            this.lblPage.Text = "Page";
            this.lblPage.Name = "lblPage";
            // 
            // btnPrevPage
            // 
            this.btnPrevPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPrevPage.Location = new System.Drawing.Point(230, 700);
            this.btnPrevPage.Size = new System.Drawing.Size(24, 23);
            this.btnPrevPage.Text = "<";
            this.btnPrevPage.Name = "btnPrevPage";
            // 
            // txtPageNumber
            // 
            this.txtPageNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtPageNumber.Location = new System.Drawing.Point(256, 701);
            this.txtPageNumber.Size = new System.Drawing.Size(70, 20);
            this.txtPageNumber.Name = "txtPageNumber";
            // 
            // btnNextPage
            // 
            this.btnNextPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNextPage.Location = new System.Drawing.Point(328, 700);
            this.btnNextPage.Size = new System.Drawing.Size(24, 23);
            this.btnNextPage.Text = ">";
            this.btnNextPage.Name = "btnNextPage";
            // 
            // lblDownloadProgress
            // 
            this.lblDownloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDownloadProgress.AutoSize = true;
            this.lblDownloadProgress.Location = new System.Drawing.Point(370, 705);
            this.lblDownloadProgress.Name = "lblDownloadProgress";
            // 
            // btnShowOnly1Page
            // 
            this.btnShowOnly1Page.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShowOnly1Page.Location = new System.Drawing.Point(580, 700);
            this.btnShowOnly1Page.Size = new System.Drawing.Size(30, 23);
            this.btnShowOnly1Page.Text = "1";
            this.btnShowOnly1Page.Name = "btnShowOnly1Page";
            // 
            // btnShowOnly2Pages
            // 
            this.btnShowOnly2Pages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShowOnly2Pages.Location = new System.Drawing.Point(612, 700);
            this.btnShowOnly2Pages.Size = new System.Drawing.Size(30, 23);
            this.btnShowOnly2Pages.Text = "2";
            this.btnShowOnly2Pages.Name = "btnShowOnly2Pages";
            // 
            // btnShow1Column
            // 
            this.btnShow1Column.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShow1Column.Location = new System.Drawing.Point(644, 700);
            this.btnShow1Column.Size = new System.Drawing.Size(30, 23);
            this.btnShow1Column.Text = "1C";
            this.btnShow1Column.Name = "btnShow1Column";
            // 
            // btnShow2Columns
            // 
            this.btnShow2Columns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShow2Columns.Location = new System.Drawing.Point(676, 700);
            this.btnShow2Columns.Size = new System.Drawing.Size(30, 23);
            this.btnShow2Columns.Text = "2C";
            this.btnShow2Columns.Name = "btnShow2Columns";
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZoomOut.Location = new System.Drawing.Point(720, 700);
            this.btnZoomOut.Size = new System.Drawing.Size(24, 23);
            this.btnZoomOut.Text = "-";
            this.btnZoomOut.Name = "btnZoomOut";
            // 
            // sliderZoom
            // 
            this.sliderZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.sliderZoom.AutoSize = false;
            this.sliderZoom.Location = new System.Drawing.Point(746, 700);
            this.sliderZoom.Size = new System.Drawing.Size(150, 24);
            this.sliderZoom.TickStyle = System.Windows.Forms.TickStyle.None;
            this.sliderZoom.Name = "sliderZoom";
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZoomIn.Location = new System.Drawing.Point(898, 700);
            this.btnZoomIn.Size = new System.Drawing.Size(24, 23);
            this.btnZoomIn.Text = "+";
            this.btnZoomIn.Name = "btnZoomIn";
            // 
            // selZoom
            // 
            this.selZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.selZoom.Location = new System.Drawing.Point(928, 701);
            this.selZoom.Size = new System.Drawing.Size(75, 21);
            this.selZoom.Name = "selZoom";
            // 
            // MainWindow
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Controls.Add(this.ribbon);
            this.Controls.Add(this.pnlLeft);
            this.Controls.Add(this.btnOpenPanel);
            this.Controls.Add(this.tabControlPages);
            this.Controls.Add(this.lblPage);
            this.Controls.Add(this.btnPrevPage);
            this.Controls.Add(this.txtPageNumber);
            this.Controls.Add(this.btnNextPage);
            this.Controls.Add(this.lblDownloadProgress);
            this.Controls.Add(this.btnShowOnly1Page);
            this.Controls.Add(this.btnShowOnly2Pages);
            this.Controls.Add(this.btnShow1Column);
            this.Controls.Add(this.btnShow2Columns);
            this.Controls.Add(this.btnZoomOut);
            this.Controls.Add(this.sliderZoom);
            this.Controls.Add(this.btnZoomIn);
            this.Controls.Add(this.selZoom);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(800, 500);
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = APPLICATION_NAME;
            this.pnlLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sliderZoom)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Ribbon ribbon;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.Button btnClosePanel;
        private PDFEditor.ThumbnalisViewer thumbnalisViewer;
        private System.Windows.Forms.Button btnOpenPanel;
        private PDFEditor.CtrlOverrides.TabControlEx tabControlPages;
        private System.Windows.Forms.Label lblPage;
        private System.Windows.Forms.Button btnPrevPage;
        private System.Windows.Forms.PageNoTextbox txtPageNumber;
        private System.Windows.Forms.Button btnNextPage;
        private System.Windows.Forms.Label lblDownloadProgress;
        private System.Windows.Forms.Button btnShowOnly1Page;
        private System.Windows.Forms.Button btnShowOnly2Pages;
        private System.Windows.Forms.Button btnShow1Column;
        private System.Windows.Forms.Button btnShow2Columns;
        private System.Windows.Forms.Button btnZoomOut;
        private System.Windows.Forms.TrackBar sliderZoom;
        private System.Windows.Forms.Button btnZoomIn;
        private System.Windows.Forms.ComboBox selZoom;
        private System.Windows.Forms.RibbonTab rbTabHome;
        private System.Windows.Forms.RibbonPanel rbPanelFile;
        private System.Windows.Forms.MyRibbonButton btnOpenFile;
        private System.Windows.Forms.MyRibbonButton btnSaveAs;
        private System.Windows.Forms.MyRibbonButton btnPrint;
        private System.Windows.Forms.MyRibbonButton btnEmail;
        private System.Windows.Forms.MyRibbonButton btnCloseAll;
        private System.Windows.Forms.MyRibbonButton rbButtonDocProps;
        private System.Windows.Forms.RibbonPanel rbPanelEdit;
        private System.Windows.Forms.MyRibbonButton btnFillForm;
        private System.Windows.Forms.MyRibbonButton btnTextOverlay;
        private System.Windows.Forms.MyRibbonButton btnInsertImage;
        private System.Windows.Forms.MyRibbonButton btnInsertWatermark;
        private System.Windows.Forms.MyRibbonButton btnDeleteSignature;
        private System.Windows.Forms.RibbonPanel rbPanelFont;
        private System.Windows.Forms.RibbonComboBox btnFontFamily;
        private System.Windows.Forms.RibbonComboBox btnFontSize;
        private System.Windows.Forms.MyRibbonColorChooser btnColorFore;
        private System.Windows.Forms.MyRibbonButton btnFontBold;
        private System.Windows.Forms.MyRibbonButton btnFontItalic;
        private System.Windows.Forms.MyRibbonButton btnFontUnderline;
        private System.Windows.Forms.MyRibbonButton btnFontStrike;
        private System.Windows.Forms.MyRibbonColorChooser btnColorHighlight;
        private System.Windows.Forms.MyRibbonColorChooser btnColorBackground;
        private System.Windows.Forms.RibbonPanel rbPanelParagraph;
        private System.Windows.Forms.MyRibbonButton btnAlignLeft;
        private System.Windows.Forms.MyRibbonButton btnAlignCenter;
        private System.Windows.Forms.MyRibbonButton btnAlignRight;
        private System.Windows.Forms.MyRibbonButton btnLineSpacing;
        private System.Windows.Forms.RibbonTab rbTabView;
        private System.Windows.Forms.RibbonPanel rbPanelViewDocView;
        private System.Windows.Forms.MyRibbonButton rbShowOnly1Page;
        private System.Windows.Forms.MyRibbonButton rbShowOnly2Pages;
        private System.Windows.Forms.MyRibbonButton rbShow1Column;
        private System.Windows.Forms.MyRibbonButton rbShow2Columns;
        private System.Windows.Forms.RibbonPanel rbPanelZoom;
        private System.Windows.Forms.MyRibbonButton rbButtonZoomIn;
        private System.Windows.Forms.MyRibbonButton rbButtonZoomOut;
        private System.Windows.Forms.RibbonTab rbTabConvert;
        private System.Windows.Forms.RibbonPanel rbPanelConvert;
        private System.Windows.Forms.MyRibbonButton btnPdfToWord;
        private System.Windows.Forms.MyRibbonButton btnWordToPdf;
        private System.Windows.Forms.RibbonTab rbTabHelp;
        private System.Windows.Forms.RibbonPanel rbPanelHelp;
        private System.Windows.Forms.MyRibbonButton btnCheckForUpdates;
        private System.Windows.Forms.MyRibbonButton btnAbout;
        private System.Windows.Forms.RibbonButton btnTopOpen;
        private System.Windows.Forms.RibbonButton btnTopSave;
        private System.Windows.Forms.RibbonButton btnTopPrint;
        private System.Windows.Forms.RibbonButton btnTopEmail;
        private System.Windows.Forms.RibbonButton btnUndo;
        private System.Windows.Forms.RibbonButton btnRedo;
    }
}

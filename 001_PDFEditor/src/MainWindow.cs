using System;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.FileTypeAssoc;
using PDFEditor.MainWindowControl;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor
{
    /// <summary>
    /// The editor's window. Its controllers do the work; the window hands them the view of the
    /// selected tab, forwards the view's events to them and asks them before it closes.
    /// </summary>
    public partial class MainWindow : Form
    {
        public const string APPLICATION_NAME = "Contoso PDF Editor";

        private FilesController filesController;
        private EditController editController;
        private PageController pageController;
        private UndoRedoController undoRedoController;
        private UpdatesController updatesController;
        private ConversionOperationHandler pdf2WordHandler;
        private ConversionOperationHandler word2PdfHandler;
        private ControllerBase[] controllers;

        public MainWindow()
        {
            InitializeComponent();
            PreviousWindowsState = WindowState;

            // Zoom is created before the view modes, which update it, and the files before the
            // updates, so that on Load a file given at start opens before the update check.
            filesController = new FilesController(this, tabControlPages, btnOpenFile, btnCloseAll, btnSaveAs, btnEmail, btnPrint,
                btnTopSave, btnTopOpen, btnTopPrint, btnTopEmail, rbButtonDocProps);
            editController = new EditController(this, btnFillForm, btnTextOverlay, btnInsertWatermark, btnInsertImage, btnDeleteSignature,
                btnLineSpacing, btnFontItalic, btnFontUnderline, btnFontStrike, btnColorFore, btnColorHighlight,
                btnFontBold, btnColorBackground, btnAlignLeft, btnAlignCenter, btnAlignRight, btnFontSize, btnFontFamily);
            LeftPanelController leftPanelController = new LeftPanelController(pnlLeft, btnOpenPanel, btnClosePanel, tabControlPages);
            pageController = new PageController(thumbnalisViewer, txtPageNumber, btnPrevPage, btnNextPage, lblPage);
            undoRedoController = new UndoRedoController(btnUndo, btnRedo);
            ZoomController zoomController = new ZoomController(sliderZoom, btnZoomOut, btnZoomIn, selZoom, rbButtonZoomIn, rbButtonZoomOut);
            ViewModeController viewModeController = new ViewModeController(rbShowOnly1Page, rbShow1Column, rbShowOnly2Pages, rbShow2Columns,
                btnShowOnly1Page, btnShow1Column, btnShowOnly2Pages, btnShow2Columns, zoomController, rbPanelViewDocView);
            updatesController = new UpdatesController(this, btnCheckForUpdates, lblDownloadProgress);
            pdf2WordHandler = new ConversionPdf2WordOperationHandler(this, filesController.FileSaveHandler);
            word2PdfHandler = new ConversionWord2PdfOperationHandler(this, filesController.FileSaveHandler);
            controllers = new ControllerBase[] { filesController, editController, leftPanelController, pageController,
                undoRedoController, zoomController, viewModeController, updatesController };

            tabControlPages.SelectedIndexChanged += new EventHandler(tabControlPages_SelectedIndexChanged);
            filesController.FileOpened += new EventHandler<FileOperationEventArgs>(filesController_FileOpened);
            filesController.FileClosed += new EventHandler<FileOperationEventArgs>(filesController_FileClosed);
            filesController.FileSaved += new EventHandler<FileOperationEventArgs>(filesController_FileSaved);
            btnPdfToWord.Click += new EventHandler(btnPdfToWord_Click);
            btnWordToPdf.Click += new EventHandler(btnWordToPdf_Click);
            btnAbout.Click += new EventHandler(btnAbout_Click);
            Shown += new EventHandler(MainWindow_Shown);
            Resize += new EventHandler(MainWindow_Resize);
            FormClosing += new FormClosingEventHandler(MainWindow_FormClosing);

            SetActiveView();
        }

        /// <summary>
        /// The window state to go back to when a file or command arrives while minimised.
        /// </summary>
        public FormWindowState PreviousWindowsState { get; private set; }

        public bool IsBusyOpeningAFile
        {
            get { return filesController.IsBusyOpeningAFile; }
        }

        public void OpenFile(string fileName)
        {
            filesController.OpenFile(fileName);
        }

        public void ExecuteSpecialCommand(string command)
        {
            updatesController.ExecuteSpecialCommand(command);
        }

        /// <summary>
        /// Hands the view of the selected tab, or null, to every controller and refreshes them.
        /// </summary>
        private void SetActiveView()
        {
            TabPage tab = tabControlPages.SelectedTab;
            IPdfViewContainer view = tab == null ? null : tab.Controls["scrollablePdfView"] as IPdfViewContainer;
            foreach (ControllerBase controller in controllers)
                controller.PdfView = view;
            foreach (ControllerBase controller in controllers)
                controller.UpdateUI();
        }

        /// <summary>
        /// The view may raise its events from a reader thread, so they are handled on the UI thread.
        /// </summary>
        private void OnUIThread(Action action)
        {
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        /// <summary>
        /// A cross for the tabs' close button, which the tab control draws 7 pixels wide.
        /// </summary>
        private static Image CreateCloseButtonImage(Color color)
        {
            Bitmap image = new Bitmap(7, 7);
            using (Graphics g = Graphics.FromImage(image))
            using (Pen pen = new Pen(color, 1.5f))
            {
                g.DrawLine(pen, 0, 0, 6, 6);
                g.DrawLine(pen, 0, 6, 6, 0);
            }
            return image;
        }

        private static Image CreateQuickAccessIcon(string initial)
        {
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(initial, font, Brushes.DimGray, new RectangleF(0, 0, 16, 16), format);
            }
            return image;
        }

        private void tabControlPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetActiveView();
        }

        private void filesController_FileOpened(object sender, FileOperationEventArgs e)
        {
            IPdfViewContainer view = (IPdfViewContainer)e.tabPage.Controls["scrollablePdfView"];
            // Only the active view's page moves the thumbnails and the page box.
            view.ActivePageIndexChanged += (s, a) => OnUIThread(() => { if (pageController.PdfView == view) pageController.SaveState(); });
            view.StateChanged += (s, a) => OnUIThread(undoRedoController.UpdateUI);
            view.ActiveControlCreated += (s, a) => OnUIThread(editController.UpdateUI);
            view.ActiveControlDestroyed += (s, a) => OnUIThread(editController.UpdateUI);
            SetActiveView();
        }

        /// <summary>
        /// Raised before the tab and its reader are disposed: the thumbnails let go of the reader
        /// now, and the controllers get the next view once the tab is gone. The tab that takes the
        /// closed one's place is shown then too: Mono's tab control leaves it hidden when the
        /// selected index stays the same.
        /// </summary>
        private void filesController_FileClosed(object sender, FileOperationEventArgs e)
        {
            thumbnalisViewer.Clear();
            BeginInvoke((Action)(() =>
            {
                if (tabControlPages.SelectedTab != null)
                    tabControlPages.SelectedTab.Show();
                SetActiveView();
            }));
        }

        private void filesController_FileSaved(object sender, FileOperationEventArgs e)
        {
            SetActiveView();
        }

        private void btnPdfToWord_Click(object sender, EventArgs e)
        {
            Convert(pdf2WordHandler);
        }

        private void btnWordToPdf_Click(object sender, EventArgs e)
        {
            Convert(word2PdfHandler);
        }

        private void Convert(ConversionOperationHandler handler)
        {
            string output = handler.Convert(tabControlPages.SelectedTab);
            if (handler.OpenOutput())
                filesController.OpenFile(output);
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            using (FrmAboutUI about = new FrmAboutUI())
                about.ShowDialog(this);
        }

        private void MainWindow_Shown(object sender, EventArgs e)
        {
            CheckDefault.EnsureCheckAtStartup(this);
        }

        private void MainWindow_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
                PreviousWindowsState = WindowState;
        }

        /// <summary>
        /// A busy controller, or a close the user cancels, keeps the window open.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (ControllerBase controller in controllers)
            {
                if (controller.CheckIsBussy())
                {
                    e.Cancel = true;
                    return;
                }
            }
            if (!filesController.CloseAllFiles())
                e.Cancel = true;
        }
    }
}

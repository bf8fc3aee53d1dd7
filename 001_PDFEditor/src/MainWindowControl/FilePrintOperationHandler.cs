/*
 * Prints the PDF open in a tab through a print preview dialog. PrintFile selects the tab, offers
 * to save unsaved edits, then builds a fresh PrintDocument and preview dialog and wires BeginPrint
 * and PrintPage to them. BeginPrint asks for printer and page range only for real printing.
 * PrintPage then draws one page per call from the tab's reader. The handlers share referenceTab,
 * _printDocument and the page counter _indexOfPagePrinting, so PrintFile must set them before the
 * preview fires any print event.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.MainWindowControl
{
    public class FilePrintOperationHandler : FileOperationHandler
    {
        //Constans
        private const string FILE_DIALOG_PRINTPDF_TITLE = "Print PDF - {0}";
        /// <summary>
        /// Placeholder {0} takes the tab name and {1} a newline, as filled in by PrintFile.
        /// </summary>
        private const string FILE_DIALOG_PRINTPDF_MESSAGE = "File edited: {1}{0}{1}{1}In order to print the document you have to save it first!{1}Would you like to save your changes first?";

        private readonly MainWindow mainWindow;
        private readonly FileSaveOperationHandler _fileSaveHandler;

        /// <summary>
        /// Set by PrintFile so the print event handlers, which receive no tab, can find the reader
        /// to print from.
        /// </summary>
        private TabPage referenceTab;

        private PrintDocument _printDocument;
        private PrintPreviewDialog _printPreviewDialog;
        /// <summary>
        /// Zero-based offset from the first page of the chosen range; reset before every preview
        /// and every print dialog so each run starts at the range start.
        /// </summary>
        private int _indexOfPagePrinting;

        public FilePrintOperationHandler(MainWindow mainWindow, FileSaveOperationHandler _fileSaveHandler)
        {
            this.mainWindow = mainWindow;
            this._fileSaveHandler = _fileSaveHandler;

            // Created here so the first PrintFile call has a document to detach handlers from
            // before replacing it.
            _printDocument = new PrintDocument();
        }
        #region File Print

        public void PrintFile(TabPage tab)
        {
            referenceTab = tab;

            try
            {
                EnsureSelected(tab);

                IPdfViewContainer container = GetTabPdfView(tab);

                if (container != null)
                {
                    container.CloseWidget();
                }

                if (container == null)
                {
                    return;
                }

                // Unsaved edits must be saved before printing; choosing Cancel, or a save that
                // reports failure, ends the operation without printing.
                if (container.GetImageReader().IsDirty)
                {
                    string operationMessage = string.Format(FILE_DIALOG_PRINTPDF_MESSAGE, tab.Name, Environment.NewLine);
                    DialogResult result = MessageBox.Show(mainWindow, operationMessage,
                                    string.Format(FILE_DIALOG_PRINTPDF_TITLE, "DL PDF Editor"),
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                    if (result == DialogResult.Cancel)
                        return;
                    else if (result == DialogResult.OK)
                    {
                        if (!_fileSaveHandler.SaveFile(tab))
                        {
                            return;
                        }
                    }
                }

                container.GetImageReader().ResetPrinter();
                _indexOfPagePrinting = 0;

                // Handlers are detached from the previous document before it is replaced, so a run
                // never fires handlers wired in an earlier one.
                _printDocument.BeginPrint -= new PrintEventHandler(PrintDocument_BeginPrint);
                _printDocument.PrintPage -= new PrintPageEventHandler(PrintDocument_PrintPage);
                _printDocument = null;

                _printDocument = new PrintDocument();

                _printPreviewDialog = new PrintPreviewDialog();
                _printPreviewDialog.ShowIcon = false;
                _printPreviewDialog.Width = 600;
                _printPreviewDialog.Height = 600;
                _printPreviewDialog.StartPosition = FormStartPosition.CenterScreen;
                // Mono's preview only logs a click on its Print button (tagged 0), so the document is
                // printed here then, on the printer's own controller.
                foreach (ToolBar toolBar in _printPreviewDialog.Controls.OfType<ToolBar>())
                    toolBar.ButtonClick += (sender, e) =>
                    {
                        // 0.Equals only matches a Tag that is a boxed int 0, so other toolbar
                        // buttons are ignored.
                        if (0.Equals(e.Button.Tag))
                        {
                            // A StandardPrintController is not a preview controller, so BeginPrint
                            // shows the print dialog for this run.
                            _printDocument.PrintController = new StandardPrintController();
                            _printDocument.Print();
                        }
                    };

                _printDocument.DocumentName = Path.GetFileName(container.GetImageReader().FileName);
                _printDocument.BeginPrint += new PrintEventHandler(PrintDocument_BeginPrint);
                _printDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
                _printPreviewDialog.Document = _printDocument;
                // Blocks until the preview closes; printing started from the preview also runs
                // inside this call, so cleanup below happens only afterwards.
                _printPreviewDialog.ShowDialog();

                _printDocument.BeginPrint -= new PrintEventHandler(PrintDocument_BeginPrint);
                _printDocument.PrintPage -= new PrintPageEventHandler(PrintDocument_PrintPage);

                container.GetImageReader().ResetPrinter();

                _printPreviewDialog.Dispose();
                _printDocument.Dispose();
                GC.Collect();
            }
            catch (Exception ex)
            {
                ErrorLogger.Instance.LogException(ex);
                MessageBox.Show(mainWindow, "There was an error printing your file!");
            }

        }

        void PrintDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            // Preview rendering raises BeginPrint too; only a real print asks for printer and
            // range.
            if (!_printDocument.PrintController.IsPreview)
            {
                EPrintDialogStatus status = EPrintDialogStatus.ValidationError;
                var printDlg = new PrintDialog();

                // Reopens the dialog until the range is valid or the user cancels; each reopening
                // resets the range to the whole document.
                while (status == EPrintDialogStatus.ValidationError)
                {
                    status = ShowPrintDialog(printDlg);
                }

                if (status == EPrintDialogStatus.Canceled)
                {
                    // Cancelling here stops the print job before any PrintPage call.
                    e.Cancel = true;
                }
            }
        }
        private EPrintDialogStatus ShowPrintDialog(PrintDialog printDlg)
        {
            IPdfViewContainer container = GetTabPdfView(referenceTab);
            IFileReader reader = container.GetImageReader();
            // The dialog starts with the whole document, pages 1 to PageCount, selected.
            int from = 1;
            int to = 1;
            if (container != null)
            {
                to = reader.PageCount;
            }

            _indexOfPagePrinting = 0;
            printDlg.AllowSelection = false;
            printDlg.AllowSomePages = true;
            // With the document attached, the dialog edits the document's own PrinterSettings,
            // which is why the chosen range is read back from _printDocument.
            printDlg.Document = _printDocument;
            printDlg.PrinterSettings.FromPage = from;
            printDlg.PrinterSettings.ToPage = to;
            printDlg.PrinterSettings.MinimumPage = 1;
            printDlg.PrinterSettings.MaximumPage = reader.PageCount;

            if (printDlg.ShowDialog() == DialogResult.OK)
            {
                from = _printDocument.PrinterSettings.FromPage;
                to = _printDocument.PrinterSettings.ToPage;
                // Only a custom range is checked; all-pages prints need no validation.
                if (printDlg.PrinterSettings.PrintRange != PrintRange.SomePages || IsValidPageSelection(from, to, reader.PageCount))
                {
                    _printDocument.PrinterSettings.PrinterName = printDlg.PrinterSettings.PrinterName;
                    _printDocument.PrinterSettings.PrintRange = printDlg.PrinterSettings.PrintRange;
                    return EPrintDialogStatus.Successfull;
                }
                else
                {
                    MessageBox.Show(mainWindow, "Please enter a valid page range");
                    return EPrintDialogStatus.ValidationError;
                }
            }
            else
            {
                return EPrintDialogStatus.Canceled;
            }
        }

        /// <summary>
        /// A range is valid when 1 &lt;= from &lt;= to &lt;= page count; for a 10-page document, 3
        /// to 12 fails and 3 to 10 passes.
        /// </summary>
        private bool IsValidPageSelection(int from, int to, int allDocPagesCount)
        {
            if (to < from)
            {
                return false;
            }
            if (from < 1)
            {
                return false;
            }
            if (to > allDocPagesCount)
            {
                return false;
            }
            return true;
        }

        void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                IPdfViewContainer container = GetTabPdfView(referenceTab);
                if (container == null)
                {
                    return;
                }

                IFileReader reader = container.GetImageReader();
                // The 1-based FromPage becomes a 0-based reader index while to stays a count of
                // pages, an exclusive upper bound. For example, pages 3 to 5 give from 2 and to 5,
                // printing indexes 2, 3 and 4.
                int from = e.PageSettings.PrinterSettings.FromPage - 1;
                int to = e.PageSettings.PrinterSettings.ToPage;

                //Ranges checking
                if (from < 0)
                {
                    from = 0;
                }
                if (to > reader.PageCount)
                {
                    to = reader.PageCount;
                }
                // An all-pages run ignores any From and To values left in the settings.
                if (e.PageSettings.PrinterSettings.PrintRange == PrintRange.AllPages)
                {
                    from = 0;
                    to = reader.PageCount;
                }
                //endRangeCheck
                if (from > reader.PageCount || to < from || to < 1 || (from + _indexOfPagePrinting > reader.PageCount))
                {
                    e.HasMorePages = false;
                    return;
                }


                // Each call renders the next page of the range, offset by the pages already
                // printed in this run.
                GraphicItem pageImage = reader.GetPrintingPage(from + _indexOfPagePrinting, 300);

                using (System.Drawing.Bitmap img = (System.Drawing.Bitmap)pageImage.Image)
                {
                    float scaleFactor;

                    // The clip bounds are in hundredths of an inch, and the factors turn image
                    // pixels into them. For example, 800 units over a 2550 px wide page image is
                    // about 0.31. Mono gives the printer's Graphics no clip, so there the whole
                    // page counts.
                    System.Drawing.RectangleF area = e.Graphics.VisibleClipBounds;
                    if (area.IsEmpty)
                    {
                        area = e.PageBounds;
                    }
                    float scaleFactorWidth = area.Width / img.Width;
                    float scaleFactorHeigth = area.Height / img.Height;
                    // The smaller factor keeps the aspect ratio and fits both sides.
                    if (scaleFactorHeigth > scaleFactorWidth)
                    {
                        scaleFactor = scaleFactorWidth;
                    }
                    else
                    {
                        scaleFactor = scaleFactorHeigth;
                    }

                    // Draws from the top-left corner of the page at the fitted size.
                    e.Graphics.DrawImage(img, 0, 0, img.Width * scaleFactor, img.Height * scaleFactor);
                    img.Dispose();

                    _indexOfPagePrinting++;
                    // With from 2 and to 5, the first call prints index 2 and leaves the offset at
                    // 1, and 5 > 3 asks for another page. After index 4 the offset is 3, and 5 > 5
                    // ends the job.
                    e.HasMorePages = to > (from + _indexOfPagePrinting);
                }

                GC.Collect();
            }
            catch (Exception ex)
            {
                // A failed page is only logged; HasMorePages keeps its default of false, so
                // printing stops there.
                ErrorLogger.Instance.LogException(ex);
            }
        }
        #endregion
        #region Distructor
        /// <summary>
        /// Dispose(false) releases nothing, since only the disposing branch frees the print
        /// objects.
        /// </summary>
        ~FilePrintOperationHandler()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the current print document and preview dialog through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Either field may already have been disposed at the end of PrintFile; null checks only
        /// guard against the dialog never having been created.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_printDocument != null)
                {
                    _printDocument.Dispose();
                }
                if (_printPreviewDialog != null)
                {
                    _printPreviewDialog.Dispose();
                }
            }
        }
        #endregion
    }
}

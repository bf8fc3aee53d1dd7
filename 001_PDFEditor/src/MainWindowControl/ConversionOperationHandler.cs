/*
 * Runs a document conversion from the user interface. Convert(TabPage) picks a source file, which
 * is either the tab's viewed document or one the user browses to. It can make the user save
 * unsaved edits first, then asks for a destination and runs the format-specific Convert on a
 * background task while a modal progress form is shown. Subclasses supply the dialog filters,
 * whether the viewed document may serve as source, whether saving comes first, and the conversion
 * itself: one turns PDF into Word with Aspose.Pdf, the other Word into PDF with Aspose.Words.
 * Progress text and the busy flag are written by the worker and exposed through read-only
 * properties.
 */
using System;
using System.Windows.Forms;
using PDFEditor.PDFViewer.MainView;
using System.IO;
using System.Threading.Tasks;
using Aspose.Pdf;
using Aspose.Words;
using Aspose.Words.Saving;
using PDFEditor.PDFViewer.IO;

namespace PDFEditor.MainWindowControl
{
    public class ConversionOperationHandler
    {
        /// <summary>
        /// Used only to save a dirty viewed document before converting it.
        /// </summary>
        private FileSaveOperationHandler _fileSaveHandler = null;
        /// <summary>
        /// Checked only when the tab has a PDF view; the Word-to-PDF subclass turns it off.
        /// </summary>
        protected bool _saveBeforeConversion = true;
        /// <summary>
        /// Raised on the calling thread before the task starts and cleared by the worker when
        /// conversion ends, with no lock.
        /// </summary>
        protected bool _isBusyConverting = false;

        #region const
        private const string FILE_DIALOG_SAVEPDF_TITLE = "CONVERT PDF - {0}";
        /// <summary>
        /// Formatted with the source path as {0} and Environment.NewLine as {1}, so the path sits
        /// on its own line between blank lines.
        /// </summary>
        private const string FILE_DIALOG_SAVEPDF_MESSAGE = "File edited: {1}{0}{1}{1}Please save your document before converting it!";
        #endregion

        public ConversionOperationHandler(MainWindow mainWindow, FileSaveOperationHandler fileSaveHandler)
        {
            this.mainWindow = mainWindow;
            this._fileSaveHandler = fileSaveHandler;
        }

        public bool IsBusyConverting
        {
            get
            {
                return _isBusyConverting;
            }
        }

        /// <summary>
        /// Overwritten by the worker and by the Aspose progress callback, and reset to empty when
        /// the conversion finishes.
        /// </summary>
        protected string _conversionProgressIndicator = string.Empty;
        public string ConversionProgressIndicator
        {
            get
            {
                return _conversionProgressIndicator;
            }
        }

        /// <summary>
        /// Controls[key] gives null when no child has that name, so the cast then yields null; a
        /// child of another type makes the cast throw.
        /// </summary>
        protected IPdfViewContainer GetTabPdfView(TabPage tab)
        {
            if (tab == null)
            {
                return null;
            }

            return (IPdfViewContainer)tab.Controls["scrollablePdfView"];
        }

        /// <summary>
        /// Returns the destination path on success, or an empty string whenever the user cancels,
        /// saving fails, or the conversion reports failure.
        /// </summary>
        public string Convert(TabPage tab)
        {
            IPdfViewContainer pdfView = GetTabPdfView(tab);
            string errorMessage = string.Empty;

            // The source is resolved before any save prompt; an empty path or a file that no
            // longer exists ends the call without a message.
            string source = GetSourceFile(pdfView);
            if (string.IsNullOrWhiteSpace(source) || !File.Exists(source))
            {
                return string.Empty;
            }
            if (pdfView != null && _saveBeforeConversion)
            {
                pdfView.CloseWidget();
                IFileReader fileReader = pdfView.GetImageReader();
                // A reader that is not dirty needs no save, so the viewed file is converted as it
                // is on disk.
                if (fileReader != null && fileReader.IsDirty)
                {
                    string message = string.Format(FILE_DIALOG_SAVEPDF_MESSAGE, source, Environment.NewLine);
                    DialogResult result = MessageBox.Show(this.mainWindow, message, string.Format(FILE_DIALOG_SAVEPDF_TITLE, MainWindow.APPLICATION_NAME), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Cancel)
                    {
                        return string.Empty;
                    }
                    // If saving is cancelled or fails, nothing is converted.
                    if (!this._fileSaveHandler.SaveFile(tab))
                    {
                        return string.Empty;
                    }
                    // The save may have gone under a new name: the file just saved is converted.
                    source = fileReader.FileName;
                }
            }

            string destination = GetDestinationFile(pdfView);
            if (string.IsNullOrWhiteSpace(destination))
            {
                return string.Empty;
            }

            // Set before the task starts so the flag already reads true when the progress form
            // opens.
            _isBusyConverting = true;
            // The lambda captures the local errorMessage; the worker writes it and this method
            // reads it only after the task has completed.
            Task<string> task = new Task<string>(
                () =>
                {
                    bool result = Convert(source, destination, out errorMessage);
                    _isBusyConverting = false;
                    _conversionProgressIndicator = string.Empty;
                    if (!result)
                    {
                        return string.Empty;
                    }
                    return destination;
                });

            task.Start();
            // ShowDialog blocks this thread until the form closes, so the polling loop below only
            // covers whatever time the task still needs after that, checking every 100 ms.
            ShowProgress();
            while (!task.IsCompleted)
            {
                System.Threading.Thread.Sleep(100);
            }

            // The outcome box is chosen by the error text, not by the task's result value.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(string.Format("There was an error converting!{0}{1}", Environment.NewLine, errorMessage), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            else
            {                
                // OpenOutput only changes the wording here; nothing in this method opens the file.
                string message = this.OpenOutput() ? string.Format("Conversion completed!{0}Opening file...", Environment.NewLine) : "Conversion completed!";
                MessageBox.Show(message, "Success", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            // The task has completed by now, so reading Result does not block.
            return task.Result;
        }

        protected void ShowProgress()
        {
            FrmConverting frm = new FrmConverting();
            frm.Handler = this;
            frm.ShowDialog(this.mainWindow);
        }

        /// <summary>
        /// Answer from PromptBrowseOrUseCurrent when the viewed document is optional as source.
        /// </summary>
        protected enum EUserDecision
        {
            Browse = 0,
            UseCurrent,
            Cancel
        }
        /// <summary>
        /// Tells GetFileName whether the viewed document must, may, or may not be used in place of
        /// a file dialog.
        /// </summary>
        protected enum EUseViewedDocument
        {
            NoWay = 0,
            Must,
            Optional
        }
        protected MainWindow mainWindow;

        protected string _selectSourceTitle = "Select source - {0}";
        protected string _selectSourceFilter = string.Empty;
        /// <summary>
        /// The dialog is built with the subclass filter and title but is shown only if GetFileName
        /// does not take the viewed document instead.
        /// </summary>
        protected string GetSourceFile(IPdfViewContainer pdfView)
        {
            OpenFileDialog openfd = new OpenFileDialog();
            openfd.Filter = GetSelectSourceFilter();
            openfd.Title = GetSelectSourceTitle();
            openfd.Multiselect = false;
            openfd.CheckFileExists = true;
            return GetFileName(pdfView, ViewCanBeSource, openfd);
        }

        /// <summary>
        /// Must returns the viewed file name without a dialog, or empty if there is no view or
        /// reader; Optional with a view asks the subclass, where Browse falls through to the
        /// dialog; Optional without a view and NoWay go straight to the dialog.
        /// </summary>
        protected string GetFileName(IPdfViewContainer pdfView, Func<IPdfViewContainer, EUseViewedDocument> fctViewCanBeUsed, FileDialog fileDialog)
        {
            EUseViewedDocument viewCanBeUsed = fctViewCanBeUsed(pdfView);
            switch (viewCanBeUsed)
            {
                case EUseViewedDocument.Must:
                    if (pdfView == null || pdfView.GetImageReader() == null)
                    {
                        return string.Empty;
                    }
                    return pdfView.GetImageReader().FileName;
                case EUseViewedDocument.Optional:
                    if (pdfView != null && pdfView.GetImageReader() != null)
                    {
                        EUserDecision browseOrUseCurrent = PromptBrowseOrUseCurrent(pdfView);
                        switch (browseOrUseCurrent)
                        {
                            case EUserDecision.Browse:
                                break;
                            case EUserDecision.UseCurrent:
                                return pdfView.GetImageReader().FileName;
                            case EUserDecision.Cancel:
                                return string.Empty;
                        }
                    }
                    break;
                case EUseViewedDocument.NoWay:
                    break;
            }
            
            // The dialog is owned by the main window; any result other than OK gives an empty
            // string.
            DialogResult sourceFileChoice = fileDialog.ShowDialog(this.mainWindow);
            if (sourceFileChoice == DialogResult.OK)
            {
                return fileDialog.FileName;
            }
            return string.Empty;
        }
        /// <summary>
        /// Default: the viewed document may be used, subject to PromptBrowseOrUseCurrent.
        /// </summary>
        protected virtual EUseViewedDocument ViewCanBeSource(IPdfViewContainer pdfView)
        {
            return EUseViewedDocument.Optional;
        }

        protected virtual EUserDecision PromptBrowseOrUseCurrent(IPdfViewContainer pdfView)
        {
            // Default answer takes the viewed document without asking.
            return EUserDecision.UseCurrent;
        }

        protected string _selectDestinationTitle = "Select destination";
        protected string _selectDestinationFilter = string.Empty;
        protected string GetDestinationFile(IPdfViewContainer pdfView)
        {
            SaveFileDialog savefd = new SaveFileDialog();
            savefd.Filter = GetSelectDestinationFilter();
            savefd.Title = GetSelectDestinationTitle();
            // The lambda forces NoWay, so the destination always comes from the save dialog and
            // never from the viewed document.
            return GetFileName(pdfView, (X) => {return EUseViewedDocument.NoWay;}, savefd);
        }

        protected virtual string GetSelectSourceTitle()
        {
            // {0} in the title receives the application name.
            return string.Format(_selectSourceTitle, MainWindow.APPLICATION_NAME);
        }

        protected virtual string GetSelectSourceFilter()
        {
            return _selectSourceFilter;
        }

        protected virtual string GetSelectDestinationTitle()
        {
            return _selectDestinationTitle;
        }

        protected virtual string GetSelectDestinationFilter()
        {
            return _selectDestinationFilter;
        }

        /// <summary>
        /// Base conversion only shows the two paths and reports failure with an empty error
        /// message; it runs on the worker task.
        /// </summary>
        protected virtual bool Convert(string source, string destination, out string errorMessage)
        {
            errorMessage = string.Empty;
            string message = string.Format("Converting: {0}{2}To: {1}", source, destination, Environment.NewLine);
            MessageBox.Show(message);
            return false;
        }

        /// <summary>
        /// Chooses between the two success messages in Convert(TabPage).
        /// </summary>
        public virtual bool OpenOutput()
        {
            return false;
        }
    }
    
    /// <summary>
    /// Converts a PDF, by default the one viewed in the tab, into a Word document.
    /// </summary>
    public class ConversionPdf2WordOperationHandler : ConversionOperationHandler
    {

        public ConversionPdf2WordOperationHandler(MainWindow mainWindow, FileSaveOperationHandler fileSaveHandler)
            : base(mainWindow,fileSaveHandler)
        {
            // The destination filter lists .docx before .doc, so .docx is the save dialog's first
            // choice.
            _selectSourceFilter = "PDF files|*.pdf";
            _selectDestinationFilter = "Microsoft Word 2007/2010/2011|*.docx|Microsoft Word 97/2000/XP/2003|*.doc";
        }

        /// <summary>
        /// The success message does not mention opening the output.
        /// </summary>
        public override bool OpenOutput()
        {
            return false;
        }
        protected override EUseViewedDocument ViewCanBeSource(IPdfViewContainer pdfView)
        {
            return EUseViewedDocument.Optional;
        }

        protected override EUserDecision PromptBrowseOrUseCurrent(IPdfViewContainer pdfView)
        {
            return EUserDecision.UseCurrent;
        }

        /// <summary>
        /// Runs on the worker task; any exception from loading or saving is turned into
        /// errorMessage and a false result.
        /// </summary>
        protected override bool Convert(string source, string destination, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                _conversionProgressIndicator = "Opening file ...";
                Aspose.Pdf.Document pdfDocument = new Aspose.Pdf.Document(source);
                Aspose.Pdf.DocSaveOptions saveOptions = new Aspose.Pdf.DocSaveOptions();
                // Flow recognition mode, with horizontal proximity and bullet recognition also
                // set, tunes how Aspose.Pdf rebuilds PDF content as editable Word text.
                saveOptions.Mode = Aspose.Pdf.DocSaveOptions.RecognitionMode.Flow;
                saveOptions.RelativeHorizontalProximity = 2.5f;
                saveOptions.RecognizeBullets = true;
                string extension = Path.GetExtension(destination);
                // The callback is attached before Save so Aspose.Pdf can report page-level
                // progress while saving.
                saveOptions.CustomProgressHandler = ShowProgressInfo;
                // The extension is compared case-insensitively: "report.DOC" gives Doc, while any
                // other extension or none gives DocX.
                if (extension.ToLowerInvariant() == ".doc")
                {
                    saveOptions.Format = Aspose.Pdf.DocSaveOptions.DocFormat.Doc;
                }
                else if (extension.ToLowerInvariant() == ".docx")
                {
                    saveOptions.Format = Aspose.Pdf.DocSaveOptions.DocFormat.DocX;
                }
                else
                {
                    saveOptions.Format = Aspose.Pdf.DocSaveOptions.DocFormat.DocX;
                }
                pdfDocument.Save(destination, saveOptions);
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Called by Aspose.Pdf during Save on the worker thread; for example, SourcePageAnalysed
        /// with Value 3 and MaxValue 10 sets "Source page 3 of 10 analyzed."
        /// </summary>
        public void ShowProgressInfo(Aspose.Pdf.UnifiedSaveOptions.ProgressEventHandlerInfo eventInfo)
        {
            switch (eventInfo.EventType)
            {
                case Aspose.Pdf.UnifiedSaveOptions.ProgressEventType.TotalProgress:
                    _conversionProgressIndicator = string.Format("Conversion progress : {0}% .", eventInfo.Value.ToString());
                    break;
                case Aspose.Pdf.UnifiedSaveOptions.ProgressEventType.SourcePageAnalysed:
                    _conversionProgressIndicator = string.Format("Source page {0} of {1} analyzed.", eventInfo.Value.ToString(), eventInfo.MaxValue.ToString());
                    break;
                case Aspose.Pdf.UnifiedSaveOptions.ProgressEventType.ResultPageCreated:
                    _conversionProgressIndicator = string.Format("Result page's {0} of {1} layout created.", eventInfo.Value.ToString(), eventInfo.MaxValue.ToString());
                    break;
                case Aspose.Pdf.UnifiedSaveOptions.ProgressEventType.ResultPageSaved:
                    _conversionProgressIndicator = string.Format("Result page {0} of {1} exported.", eventInfo.Value.ToString(), eventInfo.MaxValue.ToString());
                    break;
                // Other event types leave the previous progress text in place.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Converts a Word file chosen by browsing into a PDF and reports that the output will be
    /// opened.
    /// </summary>
    public class ConversionWord2PdfOperationHandler : ConversionOperationHandler
    {
        public ConversionWord2PdfOperationHandler(MainWindow mainWindow, FileSaveOperationHandler fileSaveHandler)
            : base(mainWindow,fileSaveHandler)
        {
            _selectSourceFilter = "Microsoft Word files|*.docx; *.doc|Microsoft Word 2007/2010/2011|*.docx|Microsoft Word 97/2000/XP/2003|*.doc";
            _selectDestinationFilter = "PDF files|*.pdf";
            // The source is never the viewed PDF, so there are no unsaved edits to save first.
            _saveBeforeConversion = false;
        }

        /// <summary>
        /// Selects the success text that says the file is being opened.
        /// </summary>
        public override bool OpenOutput()
        {
            return true;
        }

        /// <summary>
        /// NoWay makes GetFileName skip PromptBrowseOrUseCurrent and always show the open dialog.
        /// </summary>
        protected override EUseViewedDocument ViewCanBeSource(IPdfViewContainer pdfView)
        {
            return EUseViewedDocument.NoWay;
        }

        protected override EUserDecision PromptBrowseOrUseCurrent(IPdfViewContainer pdfView)
        {
            return EUserDecision.Cancel;
        }

        /// <summary>
        /// No progress callback is attached, so the indicator stays at "Opening file ..." until the
        /// worker clears it.
        /// </summary>
        protected override bool Convert(string source, string destination, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                _conversionProgressIndicator = "Opening file ...";
                Aspose.Words.Document wordDocument = new Aspose.Words.Document(source);
                Aspose.Words.Saving.PdfSaveOptions saveOptions = new Aspose.Words.Saving.PdfSaveOptions();
                // Form fields, document structure, full font embedding, note hyperlinks, PDF 1.7
                // compliance and high-quality rendering are all set before the single Save call.
                saveOptions.PreserveFormFields = true;
                saveOptions.PrettyFormat = true;
                saveOptions.ExportDocumentStructure = true;
                saveOptions.EmbedFullFonts = true;
                saveOptions.CreateNoteHyperlinks = true;
                saveOptions.Compliance = Aspose.Words.Saving.PdfCompliance.Pdf17;
                saveOptions.UseHighQualityRendering = true;
                wordDocument.Save(destination, saveOptions);
                return true;
            }
            catch (Exception ex) {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}

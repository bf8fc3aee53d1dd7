/*
 * Serves one PDF file to the viewer through five readers, each opened on first use and kept for
 * one job: thumbnails, quick page images and sizes, printing at a given DPI, asynchronous
 * high-quality pages, and form fields with saving. Signatures, watermarks and text overlays are
 * collected in an ExtraFieldsManager. These edits, like field updates, set the dirty flag. A
 * successful save writes them out, clears them, and points every reader at the new file.
 * Per-reader counters dispose the thumbnail, print and high-quality readers after a run of pages.
 * The high-quality reader is reset only once no asynchronous request is outstanding.
 */
using System;
using System.Threading.Tasks;
using O2S.Components.PDF4NET;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.IO.PDFRead;
using GraphicItem = PDFEditor.PDFViewer.GraphicItem;

namespace PDFEditor.PDFViewer.IO
{
    public class DirectPDFReader : IFileReader, IDisposable
    {
        /// <summary>
        /// A reader is reset once its counter exceeds its limit. So the thumbnail reader is dropped
        /// on its 51st page, the high-quality reader on its 16th and the printer on its 6th since
        /// the last reset.
        /// </summary>
        private const int RESET_THUMBNAILER_EVERY___PAGES = 50;
        private const int RESET_HD_PAGE_VIEWER_EVERY___PAGES = 15;
        private const int RESET_PAGE_PRINTER_EVERY___PAGES = 5;

        #region Events

        public event EventHandler<PageReadCompletedEventArgs> PageReadCompleted;
        public event EventHandler ThumbnailLoaded;
        public event EventHandler<TaskStartedEventArgs> TaskStarted;
        public event EventHandler<TaskStopedEventArgs> TaskStoped;

        #endregion

        #region Thumbnail

        private PdfRoReaderThumbnail _pdfViewer4Thumbs;

        /// <summary>
        /// Opened from the current _fileName when first needed; after a reset, a save or Dispose
        /// the field is null again and the reader is reopened here.
        /// </summary>
        private PdfRoReaderThumbnail ThumbsRoViewerInstance
        {
            get
            {
                if (_pdfViewer4Thumbs == null)
                {
                    _pdfViewer4Thumbs = new PdfRoReaderThumbnail(_fileName);
                }
                return _pdfViewer4Thumbs;
            }
        }

        #endregion

        #region QuickSwitching

        private PdfRoReaderQuickPage _pdfViewer4QuickPage;

        private PdfRoReaderQuickPage QPageRoViewerInstance
        {
            get
            {
                if (_pdfViewer4QuickPage == null)
                {
                    _pdfViewer4QuickPage = new PdfRoReaderQuickPage(_fileName);
                }
                return _pdfViewer4QuickPage;
            }
        }

        #endregion

        #region Print
        private PdfRoReaderPrinterPage _pdfViewer4Print;

        /// <summary>
        /// Only one print reader is cached. A request at another dpi, say 300 after 150, builds a
        /// new reader for that dpi in place of the stored one.
        /// </summary>
        private PdfRoReaderPrinterPage GetPPageRoViewerInstance(double dpi)
        {
            if (_pdfViewer4Print == null || _pdfViewer4Print.Dpi != dpi)
            {
                _pdfViewer4Print = new PdfRoReaderPrinterPage(_fileName, dpi);
            }
            return _pdfViewer4Print;
        }

        #endregion

        #region BestView

        private PdfRoReaderBestPage _pdfViewer4HDPage;

        /// <summary>
        /// Handlers are attached only when an instance is created, so each new reader after a reset
        /// gets one subscription for completions and one for failures.
        /// </summary>
        private PdfRoReaderBestPage BestPageRoViewerInstance
        {
            get
            {
                if (_pdfViewer4HDPage == null)
                {
                    _pdfViewer4HDPage = new PdfRoReaderBestPage(_fileName);
                    _pdfViewer4HDPage.PageReadCompleted += _pdfBestPageRoViewer_PageReadCompleted;
                    _pdfViewer4HDPage.PageReadFailed += _pdfViewer4HDPage_PageReadFailed;
                }
                return _pdfViewer4HDPage;
            }
        }

        /// <summary>
        /// All readers are released and dropped so the next access reopens the saved file by its new
        /// name. The overlay edits were handed to the save, so they are cleared together with the
        /// dirty flag.
        /// </summary>
        private void UpdateReadersAfterSave(string fileName)
        {
            _isDirty = false;

            _fileName = fileName;

            // The disposing overload is called directly rather than Dispose(), which would also
            // suppress finalization. This object stays in use; only its readers are closed.
            Dispose(true);

            _pdfFWriter = null;
            _pdfViewer4Thumbs = null;
            _pdfViewer4QuickPage = null;
            _pdfViewer4Print = null;
            _pdfViewer4HDPage = null;

            _extraFieldsManager.Reset();

        }

        #endregion

        #region Forms

        private PDFWriter _pdfFWriter;

        private PDFWriter FormsViewerInstance
        {
            get
            {
                if (_pdfFWriter == null)
                {
                    _pdfFWriter = new PDFWriter(_fileName);
                }
                return _pdfFWriter;
            }
        }

        #endregion


        #region General Purpose

        private bool _isDirty;
        private string _fileName;
        private int _activeThreads;
        private bool _closingAllThreads;

        /// <summary>
        /// Pages served by each reader since its last reset. The On...Generated methods increment
        /// them and the Reset methods set them back to zero.
        /// </summary>
        private int thumbailsSinceReset;
        private int hDPagesSinceReset;
        private int printsSinceReset;

        /// <summary>
        /// Keeps overlay edits across reader resets; only a successful save clears it.
        /// </summary>
        private ExtraFieldsManager _extraFieldsManager = new ExtraFieldsManager();

        #endregion

        public DirectPDFReader(string filename)
        {
            _isDirty = false;
             _fileName = filename;
        }

        /// <summary>
        /// Forwards the page first, then decrements the outstanding count before counting the page.
        /// That way the ActiveThreads check in OnHDPageViewGenerated already excludes this finished
        /// request.
        /// </summary>
        private void _pdfBestPageRoViewer_PageReadCompleted(
            object sender,
            PageReadCompletedEventArgs e)
        {
            if (PageReadCompleted != null)
            {
                PageReadCompleted(sender, e);
            }
            DecrementActiveThreads();
            OnHDPageViewGenerated();
        }

        /// <summary>
        /// A failed request still balances the increment made in GetBetterPageImage, but it does
        /// not count toward the reset limit.
        /// </summary>
        void _pdfViewer4HDPage_PageReadFailed(
            object sender,
            EventArgs e)
        {
            DecrementActiveThreads();
        }

        #region IFileReader Members
        public string Author
        {
            get { return FormsViewerInstance.Author; }
        }

        public System.Drawing.Size PageSize
        {
            get { return ThumbsRoViewerInstance.PageSize; }
        }

        public int PageCount
        {
            get { return ThumbsRoViewerInstance.PageCount; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public void GetBetterPageImage(
            int pageNumber,
            bool fillForm)
        {
            // Counted before the asynchronous request starts, so the count stays above zero until
            // the completed or failed handler decrements it.
            IncrementActiveThreads();
            BestPageRoViewerInstance.GetPageAsync(pageNumber, fillForm);
        }

        public GraphicItem GetPageFields(
            int pageNumber)
        {
            return FormsViewerInstance.GetPageFields(pageNumber, _extraFieldsManager);
        }

        public GraphicItem[] GetPageSizes()
        {
            return QPageRoViewerInstance.GetPageSizes();
        }

        public GraphicItem GetPage(
            int pageNumber,
            bool fillForm)
        {
            // The quick-page item gets its form fields filled in place, then a clone is returned.
            // The using block disposes the original's image, while the clone keeps its own image
            // copy and the shared Fields list.
            using (var bmp = QPageRoViewerInstance.GetPage(pageNumber, fillForm))
            {
                GetPageFields(pageNumber, bmp);

                return (GraphicItem) bmp.Clone();
            }
        }

        public void GetPageFields(
            int pageNumber,
            GraphicItem page)
        {
            FormsViewerInstance.GetPageFields(pageNumber, page, _extraFieldsManager);
        }

        public GraphicItem GetThumbnail(
            int pageNumber)
        {
            // Negative page numbers return null without opening the thumbnail reader.
            if (pageNumber < 0)
            {
                return null;
            }

            using (var bmp = ThumbsRoViewerInstance.GetPage(pageNumber, false))
            {
                // A null page from the reader returns null and does not count toward the thumbnail
                // reset.
                if (bmp == null)
                {
                    return null;
                }
                OnThumbnailGenerated();
                return (GraphicItem) bmp.Clone();
            }
        }

        public bool IsThumbnailAvailable(
            int pageNumber)
        {
            return true;
        }

        public void LoadThumbnails(
            int startPageNumber,
            int count)
        {

        }

        public bool HasForm
        {
            get { return FormsViewerInstance.HasForm; }
        }

        public void UpdateFieldValue(
            int pageNumber,
            string name,
            int widgetIndex,
            object value)
        {
            FormsViewerInstance.UpdateFieldValue(
                pageNumber,
                name,
                widgetIndex,
                value);
            // Set only after the writer call returns, so an exception from UpdateFieldValue leaves
            // the dirty flag as it was.
            _isDirty = true;
        }

        /// <summary>
        /// PageCount is read from the file as loaded, before the readers switch over. They switch
        /// to fileName only once it is written.
        /// </summary>
        public bool SaveToFile(
            string fileName)
        {

            bool result = FormsViewerInstance.SaveToFile(fileName, PageCount, _extraFieldsManager);
            // On a false result the readers, file name, overlay edits and dirty flag are all left
            // unchanged.
            if (result)
                UpdateReadersAfterSave(fileName);

            return result;
        }

        /// <summary>
        /// GetPageSizes builds a fresh array on each call and is indexed directly by pageNumber. A
        /// number outside its range throws before the signature is stored.
        /// </summary>
        public void AddSignature(
            int pageNumber,
            ImageOverlay.ImageOverlayValue signature)
        {
            // A signature is fitted into its own page, a watermark into the document PageSize;
            // text overlays are not fitted.
            _extraFieldsManager.AddSignature(pageNumber, signature, GetPageSizes()[pageNumber].FullSize);
            _isDirty = true;
        }

        public void DeleteSignature(
            int pageNumber,
            ImageOverlay.ImageOverlayValue signature)
        {
            _extraFieldsManager.DeleteSignature(pageNumber, signature);
            _isDirty = true;
        }
        public void UpdateSignature(
            int pageNumber,
            ImageOverlay.ImageOverlayValue signature)
        {
            _extraFieldsManager.UpdateSignature(pageNumber, signature);
            _isDirty = true;
        }

        /// <summary>
        /// PageSize comes from the thumbnail reader, so adding a watermark opens that reader if it
        /// is not already open.
        /// </summary>
        public void AddWatermark(
            ImageOverlay.ImageOverlayValue watermark)
        {
            _extraFieldsManager.AddWatermark(watermark, PageSize);
            _isDirty = true;
        }

        public void DeleteWatermark(
            ImageOverlay.ImageOverlayValue watermark)
        {
            _extraFieldsManager.DeleteWatermark(watermark);
            _isDirty = true;
        }
        public void UpdateWatermark(
            ImageOverlay.ImageOverlayValue watermark)
        {
            _extraFieldsManager.UpdateWatermark(watermark);
            _isDirty = true;
        }

        public void AddTextOverlay(
                int pageNumber,
                TextOverlay.TextOverlayValue textOverlay)
        {
            _extraFieldsManager.AddTextOverlay(pageNumber, textOverlay);
            _isDirty = true;
        }

        public void DeleteTextOverlay(
                int pageNumber,
                TextOverlay.TextOverlayValue textOverlay)
        {
            _extraFieldsManager.DeleteTextOverlay(pageNumber, textOverlay);
            _isDirty = true;
        }

        public void UpdateTextOverlay(
                int pageNumber,
                TextOverlay.TextOverlayValue textOverlay)
        {
            _extraFieldsManager.UpdateTextOverlay(pageNumber, textOverlay);
            _isDirty = true;
        }

        #region PrintPage

        public GraphicItem GetPrintingPage(
            int pageNumber,
            int renderDPI)
        {

            // Print pages are always rendered with form values filled in. The returned clone
            // outlives the rendered item, which the using block disposes.
            using (var bmp = GetPPageRoViewerInstance(renderDPI).GetPage(pageNumber, true))
            {
                OnPagePrintGenerated();
                return (GraphicItem) bmp.Clone();
            }
        }

        #endregion

        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        #region IDisposable Members

        ~DirectPDFReader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each reader is disposed and set to null so the lazy properties can reopen it later. With
        /// disposing false, nothing is released here.
        /// </summary>
        protected virtual void Dispose(
            bool disposing)
        {
            if (disposing)
            {
                if (_pdfFWriter != null)
                {
                    _pdfFWriter.Dispose();
                    _pdfFWriter = null;
                }


                if (_pdfViewer4HDPage != null)
                {
                    _pdfViewer4HDPage.Dispose();
                    _pdfViewer4HDPage = null;
                }

                if (_pdfViewer4Print != null)
                {
                    _pdfViewer4Print.Dispose();
                    _pdfViewer4Print = null;
                }


                if (_pdfViewer4QuickPage != null)
                {
                    _pdfViewer4QuickPage.Dispose();
                    _pdfViewer4QuickPage = null;
                }


                if (_pdfViewer4Thumbs != null)
                {
                    _pdfViewer4Thumbs.Dispose();
                    _pdfViewer4Thumbs = null;
                }
            }
        }

        #endregion

        #endregion

        #region IRODirectPdfAccess Members

        public int ActiveThreads
        {
            get { return _activeThreads; }
        }

        public void IncrementActiveThreads()
        {
            // Interlocked keeps the count exact when requests start and complete on different
            // threads.
            System.Threading.Interlocked.Increment(ref _activeThreads);
        }

        public void DecrementActiveThreads()
        {
            System.Threading.Interlocked.Decrement(ref _activeThreads);
        }

        #endregion

        #region IRoThreadDataAccess Members


        public bool IsClosingAllThreads
        {
            get { return _closingAllThreads; }
        }

        public void CloseAllThreads()
        {
            // Only raises the flag; no reader is stopped or disposed here.
            _closingAllThreads = true;
        }

        #endregion

        public void TaskStart(
            string description)
        {
        }

        /// <summary>
        /// Each Fire method raises its event only when a handler is attached.
        /// </summary>
        private void FireTaskStart()
        {
            if (TaskStarted != null)
            {
                TaskStarted(
                    this,
                    new TaskStartedEventArgs());
            }
        }

        private void FireTaskStop()
        {
            if (TaskStoped != null)
            {
                TaskStoped(
                    this,
                    new TaskStopedEventArgs());
            }
        }

        private void FireThumbnailLoaded()
        {
            if (ThumbnailLoaded != null)
            {
                ThumbnailLoaded(
                    this,
                    EventArgs.Empty);
            }
        }

        public void TaskStop(
            Task task)
        {

        }


        #region Disposing in thread

        /// <summary>
        /// When no print reader exists this does nothing, and the counter is left as it is too.
        /// Otherwise the next GetPrintingPage opens a new reader at its requested dpi.
        /// </summary>
        public void ResetPrinter()
        {

            if (_pdfViewer4Print != null)
            {
                _pdfViewer4Print.Dispose();
                _pdfViewer4Print = null;
                GC.SuppressFinalize(this);
                printsSinceReset = 0;
            }
        }

        /// <summary>
        /// Unlike ResetPrinter, this zeroes the counter even when no reader was open.
        /// </summary>
        protected void ResetThumbnailer()
        {
            if (_pdfViewer4Thumbs != null)
            {
                _pdfViewer4Thumbs.Dispose();
                _pdfViewer4Thumbs = null;
                GC.SuppressFinalize(this);
            }
            thumbailsSinceReset = 0;
        }

        /// <summary>
        /// OnHDPageViewGenerated calls this only when ActiveThreads is zero, so no counted request
        /// is pending on the reader being disposed. The next GetBetterPageImage opens a fresh
        /// reader with new handlers.
        /// </summary>
        protected void ResetHDPageViewer()
        {
            bool found = false;

            if (_pdfViewer4HDPage != null)
            {
                _pdfViewer4HDPage.Dispose();
                _pdfViewer4HDPage = null;
                found = true;
            }
            if (found)
            {
                GC.SuppressFinalize(this);
            }
            hDPagesSinceReset = 0;
        }

        protected void OnThumbnailGenerated()
        {
            thumbailsSinceReset++;
            if (thumbailsSinceReset > RESET_THUMBNAILER_EVERY___PAGES)
            {
                ResetThumbnailer();
            }
        }

        protected void OnHDPageViewGenerated()
        {
            hDPagesSinceReset++;
            // While requests are still running past the limit, the reset waits and the counter
            // keeps growing. For example, a 17th page finished with 2 requests active is skipped,
            // and a later page finished with 0 active triggers the reset.
            if (hDPagesSinceReset > RESET_HD_PAGE_VIEWER_EVERY___PAGES && ActiveThreads == 0)
            {
                ResetHDPageViewer();
            }
        }

        protected void OnPagePrintGenerated()
        {
            printsSinceReset++;
            if (printsSinceReset > RESET_PAGE_PRINTER_EVERY___PAGES)
            {
                ResetPrinter();
            }
        }

        #endregion
    }
}

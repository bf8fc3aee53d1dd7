using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// Provides base implementation of IPdfRoReader. PDF document reader can
    /// use this as a base class
    /// </summary>
    public class PdfRoReaderBase : IPdfRoReader, IDisposable
    {
        #region events
        /// <summary>
        /// Raised when a PDF page has completed reading
        /// </summary>
        public event EventHandler<PageReadCompletedEventArgs> PageReadCompleted;

        /// <summary>
        /// Raised when a PDF page read failed
        /// </summary>
        public event EventHandler PageReadFailed;
        #endregion

        #region fields
        /// <summary>
        /// Object instance to ensure thread safety in page read
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Reference to the PDF document reader instance
        /// </summary>
        protected IPDFWrapperProxy _pdfDocViewer;

        /// <summary>
        /// Current document page count
        /// </summary>
        protected int _pageCount;

        /// <summary>
        /// Document author as specified in the document properties
        /// </summary>
        protected string _author;

        /// <summary>
        /// Document file name as specified in the document properties
        /// </summary>
        protected string _fileName;

        /// <summary>
        /// PDF document page size
        /// </summary>
        protected Size _pageSize;

        /// <summary>
        /// Force rendered output to be created at this resolution
        /// </summary>
        protected Double _forcedDpi;

        /// <summary>
        /// Is flag set for the reader to automatically calculate DPI
        /// </summary>
        protected bool _optimumDpi;

        /// <summary>
        /// Current rendered output DPI
        /// </summary>
        protected Double _currentDpi;
        #endregion
        
        #region constructor
        /// <summary>
        /// Creates new instance of PdfRoReaderBase class and sets
        /// filename and DPI settings
        /// </summary>
        /// <param name="filename">File to be read</param>
        /// <param name="optimumDpi">Flag should be set to 'true', if
        /// DPI to be used for page reading should be optimum</param>
        /// <param name="forcedDpi">Forced rendering DPI setting,
        /// ignored if optimumDpi is set to true</param>
        protected PdfRoReaderBase(string filename, bool optimumDpi,
            Double forcedDpi)
        {
            // The file is not opened here. Loading is deferred until EnsureInitialised is first
            // called.
            _fileName = filename;
            _forcedDpi = forcedDpi;
            _optimumDpi = optimumDpi;
        }
        #endregion

        #region methods
        /// <summary>
        /// Helper method to read basic document details into local
        /// properties
        /// </summary>
        protected void ReadFileDetails()
        {
            _pageCount = _pdfDocViewer.PageCount;
            _author = _pdfDocViewer.Author;
            // Page 1's size is the document's PageSize; GetPage and GetPageSizes measure each page.
            _pageSize = _pdfDocViewer.GetPageSize(1);
        }

        /// <summary>
        /// Helper menthod to initialise DPI for document reader
        /// </summary>
        protected void SetReaderDpi()
        {
            if (_optimumDpi)
            {
                // The viewer needs a valid 1-based page. In Bitmap mode that page is rendered once
                // so that PageHeight describes it before the division below.
                if (_pdfDocViewer.CurrentPage < 1)
                {
                    _pdfDocViewer.CurrentPage = 1;
                    if (_pdfDocViewer.RenderTarget == ERenderTarget.Bitmap)
                    {
                        _pdfDocViewer.RenderPage(IntPtr.Zero);
                    }
                }
                // The DPI is scaled by this page's height divided by the viewer's PageHeight. For
                // example, a height of 792 against a PageHeight of 1056 gives 0.75, so a RenderDPI
                // of 96 becomes 72.
                Double ry = (_pdfDocViewer.GetPageSize(
                    _pdfDocViewer.CurrentPage).Height);
                double zoomFactor = ry / _pdfDocViewer.PageHeight;
                _pdfDocViewer.RenderDPI = _pdfDocViewer.RenderDPI * zoomFactor;
            }
            else
            {
                _pdfDocViewer.RenderDPI = _forcedDpi;
            }
            // Dpi returns this cached value. Later changes to the viewer's RenderDPI are not
            // reflected in it.
            _currentDpi = _pdfDocViewer.RenderDPI;
        }

        /// <summary>
        /// Helper method to create instance of PDF document reader and
        /// load the input PDF file.
        /// </summary>
        protected void InitDocViewer()
        {
            // The order matters here: the file must be loaded before ReadFileDetails queries it,
            // and SetReaderDpi needs the page size that the load makes available.
            _pdfDocViewer = new PDFiumWrapperRefProxy();
            _pdfDocViewer.LoadPDF(_fileName);
            ReadFileDetails();
            SetReaderDpi();
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets reference to a PDF document viewer instance
        /// </summary>
        protected IPDFWrapperProxy DocViewerInstance
        {
            get
            {
                EnsureInitialised();
                return (_pdfDocViewer);
            }
        }
        #endregion

        #region IPDFRenderer Members
        /// <summary>
        /// Gets rendered version of the specified PDF document page
        /// </summary>
        /// <param name="pageNumber">The 0-based page number to read</param>
        /// <param name="fillForm">Specified whether form fields should
        /// be filled with values in the output page</param>
        /// <returns>Rendered image of the requested page</returns>
        public GraphicItem GetPage(int pageNumber, bool fillForm)
        {
            // Page reads are serialised because they all drive one viewer whose CurrentPage and
            // CurrentX/CurrentY state is shared.
            lock (_lock)
            {
                IPDFWrapperProxy docViewer = DocViewerInstance;
                Size docSize;
                // pageNumber is 0-based and the viewer is 1-based. A pageNumber equal to PageCount
                // is already out of range and returns null.
                if ((pageNumber + 1) > PageCount)
                {
                    return (null);
                }
                Size pageSize = docViewer.GetPageSize(pageNumber + 1);
                // item is disposed when this block exits, whether by return or by exception. Only
                // its Clone leaves the method.
                using (GraphicItem item = new GraphicItem())
                {
                    try
                    {
                        docViewer.CurrentPage = pageNumber + 1;
                        docViewer.CurrentX = 0;
                        docViewer.CurrentY = 0;

                        // The fill-form setting must reach the viewer before RenderPage below so
                        // that it affects the output.
                        _pdfDocViewer.FillForm = fillForm;
                        item.FillForm = fillForm;

                        switch(_pdfDocViewer.RenderTarget)
                        {
                            case ERenderTarget.Bitmap:
                                _pdfDocViewer.RenderPage(IntPtr.Zero);
                                break;
                            case ERenderTarget.DC:
                                _pdfDocViewer.RenderPage(IntPtr.Zero);
                                // In DC mode the stored page size is replaced by the rendered
                                // page's size. PageSize then reflects the last page rendered.
                                _pageSize = pageSize = new Size(_pdfDocViewer.PageWidth,
                                    _pdfDocViewer.PageHeight);
                                break;
                        }
                        
                        int rot = docViewer.GetPageRotation(
                            docViewer.CurrentPage);
                        // A rotation of 90 or 270 swaps width and height, so 612x792 becomes
                        // 792x612.
                        if (rot == 90 || rot == 270)
                        {
                            docSize = new Size(docViewer.PageHeight,
                                docViewer.PageWidth);
                            item.FullSize = new Size(pageSize.Height,
                                pageSize.Width);
                        }
                        else
                        {
                            docSize = new Size(docViewer.PageWidth,
                                docViewer.PageHeight);
                            item.FullSize = pageSize;
                        }
                        item.ItemIndex = pageNumber + 1;

                        switch(_pdfDocViewer.RenderTarget)
                        {
                            case ERenderTarget.Bitmap:
                                Bitmap imageOut;
                                if (_pdfDocViewer.DrawPage(out imageOut))
                                {
                                    // The item keeps its own copy of the bitmap, so the bitmap the
                                    // viewer handed out can be disposed straight away.
                                    item.Image = (Bitmap)imageOut.Clone();
                                    imageOut.Dispose();
                                    imageOut = null;
                                }
                                break;
                            default :
                                // The viewer draws into bounds that match the bitmap created
                                // below.
                                docViewer.ClientBounds = new Rectangle(0, 0,
                                    docSize.Width, docSize.Height);
                                using (Bitmap image = new Bitmap(
                                    docSize.Width, docSize.Height))
                                {
                                    using (Graphics gr = Graphics.FromImage(
                                        image))
                                    {
                                        // The HDC must be released before the Graphics is disposed
                                        // and before the bitmap is cloned. While the HDC is held,
                                        // the Graphics object cannot be used.
                                        IntPtr hdc = gr.GetHdc();
                                        docViewer.DrawPageHDC(hdc);
                                        gr.ReleaseHdc();
                                        hdc = IntPtr.Zero;
                                        GC.Collect();
                                    }
                                    item.Image = (Bitmap)image.Clone();
                                }
                                break;
                        }
                        return ((GraphicItem)item.Clone());
                    }
                    catch (Exception exp)
                    {
                        ErrorLogger.Instance.LogException(exp);
                    }
                }
            }
            // This is reached when rendering throws: the catch above logs the cause, and callers
            // see null.
            return (null);
        }

        /// <summary>
        /// Gets array of dimensions of all the pages in the PDF
        /// document
        /// </summary>
        /// <returns>GraphicItem array containing the size of
        /// each page in the document</returns>
        public GraphicItem[] GetPageSizes()
        {
            EnsureInitialised();
            int count = PageCount;
            List<GraphicItem> output = new List<GraphicItem>();
            IPDFWrapperProxy docViewer = DocViewerInstance;
            // Each page gets its own size, queried with a 1-based index, as does its rotation,
            // which swaps width and height.
            for (int i = 0; i < count; i++)
            {
                GraphicItem item = new GraphicItem();
                Size pageSize = docViewer.GetPageSize(i + 1);
                int rot = docViewer.GetPageRotation(i + 1);
                if (rot == 90 || rot == 270)
                {
                    item.FullSize = new Size(pageSize.Height,
                        pageSize.Width);
                }
                else
                {
                    item.FullSize = pageSize;
                }
                item.ItemIndex = i + 1;
                output.Add(item);
            }
            return (output.ToArray());
        }

        /// <summary>
        /// Gets rendered version of the specified PDF document page
        /// asynchronously
        /// </summary>
        /// <param name="pageNumber">The 0-based page number to read</param>
        /// <param name="fillForm">Specified whether form fields should
        /// be filled with values in the output page</param>
        public void GetPageAsync(int pageNumber, bool fillForm)
        {
            try
            {
                // This runs synchronously on the caller's thread. If GetPage returns null,
                // item.Clone() throws, and that ends up raising PageReadFailed.
                using (GraphicItem item = GetPage(pageNumber, fillForm))
                {
                    if (PageReadCompleted != null)
                    {
                        // The handler receives a clone, because item is disposed once the handler
                        // returns. With no PageReadCompleted subscriber, no event is raised at
                        // all.
                        PageReadCompleted(this, new PageReadCompletedEventArgs(
                            (GraphicItem)item.Clone()));
                        return;
                    }
                }
            }
            catch
            {
                if (PageReadFailed != null)
                {
                    PageReadFailed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets filename of document being read
        /// </summary>
        public string FileName
        {
            get { return (_fileName); }
        }

        /// <summary>
        /// Gets the number of pages in the document being read
        /// </summary>
        public int PageCount
        {
            get { return (_pageCount); }
        }

        /// <summary>
        /// Gets page size of the document being read
        /// </summary>
        public Size PageSize
        {
            get { return (_pageSize); }
        }

        /// <summary>
        /// Gets author as per the input PDF document's file property
        /// </summary>
        public string Author
        {
            get { return (_author); }
        }

        /// <summary>
        /// Gets current DPI used for output page rendering
        /// </summary>
        public double Dpi
        {
            get { return (_currentDpi); }
        }


        /// <summary>
        /// Ensures internal objects and controls can access proxy class with
        /// input PDF document loaded
        /// </summary>
        public void EnsureInitialised()
        {
            if (_pdfDocViewer == null)
            {
                InitDocViewer();
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Dispose method override
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Destructor overload
        /// </summary>
        ~PdfRoReaderBase()
        {
            // The finalizer passes false, so the viewer is never disposed from the finalizer
            // thread.
            Dispose(false);
        }

        /// <summary>
        /// Dispose method implementation
        /// </summary>
        /// <param name="disposing"><strong>True</strong> if the object is being disposed
        /// <strong>False</strong> if the object is being destroyed</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The viewer closes its document, so a page read on another thread ends first.
                lock (_lock)
                {
                    if (_pdfDocViewer != null)
                    {
                        _pdfDocViewer.Dispose();
                        // Clearing the field makes repeated Dispose calls do nothing. A later access
                        // through DocViewerInstance would create a viewer and load the file again.
                        _pdfDocViewer = null;
                    }
                }
            }
        }
        #endregion
    }
}

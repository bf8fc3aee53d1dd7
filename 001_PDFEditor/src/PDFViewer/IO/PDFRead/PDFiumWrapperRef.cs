/*
 * Wraps one PDFium document from the PdfViewNet engine behind IPDFWrapperProxy, as an object that
 * can be used across remoting boundaries. The constructor opens a bundled default.pdf and renders
 * it once, and LoadPDF then replaces that engine and file with the requested document. Pages are
 * zero-based inside and one-based at the interface. A caller sets CurrentPage and calls RenderPage
 * to navigate and apply the stored DPI and form setting, then reads PageWidth and PageHeight or
 * calls DrawPage for the bitmap.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;

using PdfViewNet;

namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// IPDFWrapperProxy interface implementation, based on PDFium lib
    /// </summary>
    public class PDFiumWrapperRef : MarshalByRefObject, IPDFWrapperProxy, IDisposable
    {
        #region Internal
        private string _filename;
        private EngineV1 _engine;
        private FileManager _file;
        /// <summary>
        /// Zero-based index of the last page: a 10-page file gives 9, so PageCount reads 10. Before
        /// LoadPDF it is 0, so PageCount reads 1.
        /// </summary>
        private int _maxPage;
        /// <summary>
        /// Zero-based index handed to NavigateToPage; LoadPDF sets it to -1, so CurrentPage reads 0
        /// until a page is chosen.
        /// </summary>
        private int _crtPage;
        /// <summary>
        /// Starts at 0; the warm-up's 100 goes only to the file, so LoadPage passes 0 unless
        /// RenderDPI was set.
        /// </summary>
        private int _dpi;
        /// <summary>
        /// Starts false, although the warm-up turns form filling on in the file; LoadPage applies
        /// this stored value.
        /// </summary>
        private bool _fillForm;
        private int _crtPageWidth;
        private int _crtPageHeight;
        #endregion

        public PDFiumWrapperRef()
        {
            WarmUpEngine();
        }

        /// <summary>
        /// Workaround for dull FillForm, force to filling form and render a blank page
        /// </summary>
        private void WarmUpEngine()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string filename = Path.Combine(path, "default.pdf");
            this._filename = filename;

            // Opening and navigating run outside the try, so only a failing render is caught and
            // logged.
            this._engine = new EngineV1();
            this._engine.InitEngine();
            this._file = this._engine.OpenFile(this._filename);

            this._file.NavigateToPage(0);
            this._file.SetDPI(100);
            this._file.SetFillForm(true);
            try
            {
                // The rendered bitmap is disposed unused.
                using (this._file.RenderPage())
                {
                }
            }
            catch (Exception exp)
            {
                ErrorLogger.Instance.LogException(exp);
            }
        }

        ~PDFiumWrapperRef()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The document and the engine go as LoadPDF lets the warm-up ones go; after a failed
            // LoadPDF there is an engine but no file.
            if (this._file != null)
                this._file.Dispose();
            if (this._engine != null)
                this._engine.Dispose();
            // Clearing the fields makes a later Dispose, or the finalizer after Dispose, skip both
            // releases.
            this._file = null;
            this._engine = null;
        }

        #region IPDFWrapperProxy Members

        public Rectangle ClientBounds
        {
            get
            {
                // Fixed empty rectangle, and the setter discards the value; CurrentX and CurrentY
                // likewise always read 0.
                return new Rectangle();
            }
            set
            {
            }
        }

        public int CurrentPage
        {
            get
            {
                // Maps the zero-based index to one-based: _crtPage 2 reads as page 3, and setting
                // 3 stores 2. Nothing is navigated until RenderPage.
                return this._crtPage + 1;
            }
            set
            {
                this._crtPage = value - 1;
            }
        }

        public int CurrentX
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int CurrentY
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int PageCount
        {
            get
            {
                return this._maxPage + 1;
            }
        }

        public int PageHeight
        {
            get
            {
                return this._crtPageHeight;
            }
        }

        public int PageWidth
        {
            get
            {
                return this._crtPageWidth;
            }
        }

        public string Author
        {
            get
            {
                return string.Empty;
            
            }
        }

        public double RenderDPI
        {
            get
            {
                return _dpi;
            }
            set
            {
                // Truncates, so 96.7 becomes 96. The value is applied to the open file at once and
                // again by each LoadPage.
                this._dpi = (int)value;
                if(this._file != null)
                    this._file.SetDPI(this._dpi);
            }
        }

        public bool RenderPage(IntPtr handler)
        {
            // The handle is unused, and true is returned even when LoadPage fails, in which case
            // PageWidth and PageHeight keep their previous values.
            this.LoadPage();
            return true;
        }

        public bool DrawPageHDC(IntPtr hdc)
        {
            throw new Exception("not implemented!");
        }

        /// <summary>
        /// otherwise destroyed by GDI+ => access violation
        /// </summary>
        public bool DrawPage(out Bitmap pageImage)
        {
            pageImage = null;
            try
            {
                using (Bitmap img = this._file.RenderPage())
                {
                    // The clone gives the caller a bitmap that outlives the one disposed by the
                    // using block; the caller owns it.
                    pageImage = (Bitmap)img.Clone();
                }
            }
            catch (Exception pdfRenderExp)
            {
                ErrorLogger.Instance.LogException(pdfRenderExp);
                return false;
            }
            return true;
        }

        public void LoadPDF(string fileName)
        {
            // Closes the file before the engine, then disposes both, so a new engine is never
            // opened beside an old one.
            if (this._engine != null)
            {
                this._file.CloseFile();
                this._engine.CloseEngine();
                this._file.Dispose();
                this._engine.Dispose();

                this._file = null;
                this._engine = null;
            }

            this._filename = fileName;

            this._engine = new EngineV1();
            this._engine.InitEngine();
            this._file = this._engine.OpenFile(this._filename);

            // A GetPagesCount of 0 gives -1, so PageCount reads 0.
            this._maxPage = this._file.GetPagesCount() - 1;
            this._crtPage = -1;
        }

        /// <summary>
        /// Call the navigate to page, and retrieve page dimension
        /// </summary>
        private bool LoadPage()
        {
            if (this._file == null)
                return false;

            if (!this._file.NavigateToPage(this._crtPage))
                return false;

            //set DPI in order to have the correct image dimension
            this._file.SetDPI(this._dpi);
            this._file.SetFillForm(this._fillForm);

            //get page dimension
            this._crtPageWidth = this._file.GetPageWidth();
            this._crtPageHeight = this._file.GetPageHeight();

            return true;
        }

        public int GetPageRotation(int pageNumber)
        {
            return 0;
        }

        public double GetPageHeight(int pageNumber)
        {
            double w = 0;
            double h = 0;

            // pageNumber goes to GetPageSizeByIndex as given, while GetPageSize subtracts one
            // first.
            this._file.GetPageSizeByIndex(pageNumber, ref w, ref h);

            return h;
        }

        public ERenderTarget RenderTarget
        {
            get
            {
                return ERenderTarget.Bitmap;
            }
        }

        public bool FillForm
        {
            get
            {
                return this._fillForm;
            }
            set
            {
                this._fillForm = value;
                // Without an open file the value is only stored, and the next LoadPage applies it.
                if (this._file != null)
                    this._file.SetFillForm(this._fillForm);
            }
        }



        #endregion

        #region IPDFWrapperProxy Members


        public Size GetPageSize(int pageNo)
        {
            double w = 0;
            double h = 0;

            // pageNo is one-based, so page 1 asks for index 0; both sizes are truncated.
            this._file.GetPageSizeByIndex(pageNo-1, ref w, ref h);
            return new Size((int)w, (int)h);
        }

        #endregion


        /// <summary>
        /// A null lease means the remoting lease manager never disconnects this object for timing
        /// out.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // live forever
            return null;
        }

    }
}

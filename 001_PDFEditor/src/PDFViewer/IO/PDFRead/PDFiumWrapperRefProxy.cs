/*
 * Forwards every IPDFWrapperProxy member to one PDFiumWrapperRef, which it creates and owns.
 * LoadPDF must come first, because until then the wrapper field is null and any forwarded call
 * fails with a NullReferenceException. A proxy serves a single document, since a second LoadPDF
 * throws, and disposing the proxy disposes the wrapper.
 */
using System;
using System.Drawing;

using System.Security.Authentication;

namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// The proxy class only pass the calling to the real PDFium wrapper
    /// </summary>
    public class PDFiumWrapperRefProxy : IPDFWrapperProxy, IDisposable
    {
        /// <summary>
        /// Null until LoadPDF succeeds and again after Dispose(true); every member except LoadPDF
        /// and Dispose reads it without a check.
        /// </summary>
        private PDFiumWrapperRef _pdfViewerWrapper;

        #region Disposable
        public PDFiumWrapperRefProxy()
        {
        }


        ~PDFiumWrapperRefProxy()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // From the finalizer the wrapper is left alone, since it may already have been
            // finalized, and it runs its own release from its finalizer.
            if (disposing && this._pdfViewerWrapper != null)
            {
                this._pdfViewerWrapper.Dispose();
                // With the field null again, LoadPDF passes its reuse check on this proxy once
                // more.
                this._pdfViewerWrapper = null;
            }
        }

        #endregion

        #region IPDFWrapperProxy Members

        public Rectangle ClientBounds
        {
            get
            {
                return this._pdfViewerWrapper.ClientBounds;
            }
            set
            {
                this._pdfViewerWrapper.ClientBounds = value;
            }
        }

        public int CurrentPage
        {
            get
            {
                return this._pdfViewerWrapper.CurrentPage;
            }
            set
            {
                // One-based page number; the wrapper only navigates on the next RenderPage.
                this._pdfViewerWrapper.CurrentPage = value;
            }
        }

        public int CurrentX
        {
            get
            {
                return this._pdfViewerWrapper.CurrentX;
            }
            set
            {
                this._pdfViewerWrapper.CurrentX = value;
            }
        }

        public int CurrentY
        {
            get
            {
                return this._pdfViewerWrapper.CurrentY;
            }
            set
            {
                this._pdfViewerWrapper.CurrentY = value;
            }
        }

        public int PageCount
        {
            get
            {
                return this._pdfViewerWrapper.PageCount;
            }
        }

        public int PageHeight
        {
            get
            {
                return this._pdfViewerWrapper.PageHeight;
            }
        }

        public int PageWidth
        {
            get
            {
                return this._pdfViewerWrapper.PageWidth;
            }
        }

        public string Author
        {
            get
            {
                return this._pdfViewerWrapper.Author;
            }
        }

        public double RenderDPI
        {
            get
            {
                return this._pdfViewerWrapper.RenderDPI;
            }
            set
            {
                // Can only be set after LoadPDF, and a fresh wrapper starts at DPI 0 with form
                // filling off, so both settings must be made again for each loaded document.
                this._pdfViewerWrapper.RenderDPI = value;
            }
        }



        public void LoadPDF(string fileName)
        {
            if (this._pdfViewerWrapper != null)
                throw new Exception("Reusing pdf wrappers not allowed!");

            // Each document gets a fresh wrapper, so its engine, current page and sizes start from
            // the constructor's state. It is kept only once its file is loaded, so a failed load
            // can be tried again.
            PDFiumWrapperRef wrapper = new PDFiumWrapperRef();
            wrapper.LoadPDF(fileName);
            this._pdfViewerWrapper = wrapper;
        }

        public bool RenderPage(IntPtr handler)
        {           
            // The wrapper reports true whether or not navigation succeeded.
            return this._pdfViewerWrapper.RenderPage(handler);
        }

        public bool DrawPageHDC(IntPtr hdc)
        {
            // The wrapper throws here, so this call never returns normally.
            return this._pdfViewerWrapper.DrawPageHDC(hdc);
        }

        public int GetPageRotation(int pageNumber)
        {
            return this._pdfViewerWrapper.GetPageRotation(pageNumber);
        }

        public double GetPageHeight(int pageNumber)
        {
            // The page number goes through unchanged, whereas GetPageSize expects one-based
            // numbers.
            return this._pdfViewerWrapper.GetPageHeight(pageNumber);
        }

        public ERenderTarget RenderTarget
        {
            get
            {
                return this._pdfViewerWrapper.RenderTarget;
            }
        }

        public bool DrawPage(out Bitmap pageImage)
        {
            // On a failed render pageImage comes back null with false; on success the caller owns
            // the cloned bitmap.
            return this._pdfViewerWrapper.DrawPage(out pageImage);
        }

        public bool FillForm
        {
            get
            {
                return this._pdfViewerWrapper.FillForm;
            }
            set
            {
                // Applied to the open file immediately and to each later RenderPage.
                this._pdfViewerWrapper.FillForm = value;
            }
        }

        #endregion

        #region IPDFWrapperProxy Members


        public Size GetPageSize(int pageNo)
        {
            return this._pdfViewerWrapper.GetPageSize(pageNo);
        }

        #endregion
    }

}

using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PdfViewNet
{
    /// <summary>
    /// Holds a native file handle; _initialized gates navigation, rendering and closing.
    /// </summary>
    public class FileManager : IDisposable
    {
        private unsafe PDFiumV1* _fileManager;
        private int _lastAccessedPage;
        private bool _initialized;

        public unsafe int GetPagesCount()
        {
            return _fileManager->PageCount;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool NavigateToPage(int pageNumber)
        {
            // When a page is already loaded, this runs the same call that ends RenderPage before
            // moving to another page.
            if (_fileManager->IsLoaded)
                Module1.ys(_fileManager);

            if (!_initialized)
                return false;

            if (Module1.yo(_fileManager, pageNumber))
            {
                // Only a successful move updates _lastAccessedPage, which RenderPage uses to
                // reload the page.
                _lastAccessedPage = pageNumber;
                return true;
            }

            return false;
        }

        public unsafe void SetDPI(int dpi)
        {
            _fileManager->RenderResolution = dpi;
        }

        public unsafe void SetFillForm([MarshalAs(UnmanagedType.U1)] bool on)
        {
            _fileManager->FillForm = on;
        }

        public unsafe Bitmap RenderPage()
        {
            if (!_initialized)
                return null;

            if (_fileManager->IsInitialized == false)
                return null;

            // A loaded page is reloaded by navigating to the last page again; a negative page
            // number or a failed move returns null.
            if (_fileManager->IsLoaded)
            {
                var res = _lastAccessedPage;
                if (res < 0) return null;
                if (!NavigateToPage(res)) return null;
            }

            // Keep this order: the bitmap is read after yp and before ys.
            Module1.yp(_fileManager);
            Bitmap result = Module1.yr(_fileManager);
            Module1.ys(_fileManager);

            return result;
        }

        public unsafe int GetPageWidth()
        {
            return _fileManager->CurrentPageWidth;
        }

        public unsafe int GetPageHeight()
        {
            return _fileManager->CurrentPageHeight;
        }

        public unsafe void CloseFile()
        {
            // Clearing the flag makes later navigation and rendering fail and a second close do
            // nothing.
            if (_initialized)
            {
                Module1.yn(_fileManager);
                _initialized = false;
            }
        }

        private unsafe void ReleaseFile()
        {
            if (_initialized)
                Module1.yn(_fileManager);

            _fileManager = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                ReleaseFile();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

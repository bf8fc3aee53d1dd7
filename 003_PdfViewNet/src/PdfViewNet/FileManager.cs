using System;
using System.Drawing;
using System.IO;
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

        /// <summary>
        /// Opens the file in a native state of its own; a file that can't be read or loaded throws.
        /// </summary>
        public unsafe FileManager(string filename)
        {
            _fileManager = Module1.ConstructPdfium((PDFiumV1*)Module1.@new(232u));
            IntPtr name = Marshal.StringToHGlobalAnsi(filename);
            StdString fileName;
            Module1.ConstructString(&fileName, (sbyte*)name);
            Marshal.FreeHGlobal(name);
            _initialized = Module1.LoadDocument(_fileManager, &fileName);
            Module1.DestroyString(&fileName);
            if (!_initialized)
            {
                Module1.CloseDocument(_fileManager);
                Module1.DeletePdfium(_fileManager, 1u);
                throw new IOException("Cannot open the PDF file " + filename);
            }
        }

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
                Module1.UnloadPage(_fileManager);

            if (!_initialized)
                return false;

            if (Module1.LoadPage(_fileManager, pageNumber))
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

            // The render below ends with UnloadPage, so a page no longer loaded is loaded again by
            // navigating to the last page; a negative page number or a failed move returns null.
            if (!_fileManager->IsLoaded)
            {
                if (_lastAccessedPage < 0) return null;
                if (!NavigateToPage(_lastAccessedPage)) return null;
            }

            // Keep this order: the bitmap is read after RenderPage and before UnloadPage.
            Module1.RenderPage(_fileManager);
            Bitmap result = Module1.GetPageBitmap(_fileManager);
            Module1.UnloadPage(_fileManager);

            return result;
        }

        /// <summary>
        /// The size in points of the page at the 0-based index; false, and the sizes untouched, for no
        /// such page.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetPageSizeByIndex(int index, ref double width, ref double height)
        {
            if (!_initialized)
                return false;

            fixed (double* w = &width, h = &height)
                return Module1.GetPageSize(_fileManager, index, w, h);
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
                Module1.CloseDocument(_fileManager);
                _initialized = false;
            }
        }

        private unsafe void ReleaseFile()
        {
            if (_initialized)
                Module1.CloseDocument(_fileManager);

            if (_fileManager != null)
                Module1.DeletePdfium(_fileManager, 1u);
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

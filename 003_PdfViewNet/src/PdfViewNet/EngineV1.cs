using System;
using System.Runtime.InteropServices;

namespace PdfViewNet
{
    public class EngineV1 : IDisposable
    {
        private unsafe PDFiumV1* _generalManager;
        private bool _engineInitialized;

        public unsafe EngineV1()
        {
            _engineInitialized = false;

            // Allocates 232 bytes for the native object; if ConstructPdfium throws, constructed stays
            // false and finally deletes the block.
            PDFiumV1* block = (PDFiumV1*)Module1.@new(232u);
            bool constructed = false;
            try
            {
                if (block != null)
                {
                    this._generalManager = Module1.ConstructPdfium(block);
                    constructed = true;
                    // The finally still runs after this return, but constructed is already true, so
                    // the block is kept.
                    return;
                }
                this._generalManager = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(block);
            }
        }

        private unsafe void ReleaseEngine()
        {
            // ShutdownLibrary runs only after InitEngine and before CloseEngine; the block is
            // deleted and the pointer cleared either way.
            if (_engineInitialized)
            {
                Module1.ShutdownLibrary(_generalManager);
            }
            if (this._generalManager != null)
                Module1.DeletePdfium(_generalManager, 1u);
            this._generalManager = null;
        }

        public unsafe void InitEngine()
        {
            Module1.InitLibrary(_generalManager);
            _engineInitialized = true;
        }

        public unsafe void CloseEngine()
        {
            // Clearing the flag keeps a later Dispose from calling ShutdownLibrary again.
            if (_engineInitialized)
            {
                Module1.ShutdownLibrary(_generalManager);
                _engineInitialized = false;
            }
        }

        public FileManager OpenFile(string filename)
        {
            return new FileManager(filename);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                ReleaseEngine();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

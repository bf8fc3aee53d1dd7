/*
 * Wraps a page renderer that works on one page at a time. Callers set CurrentPage, the X and Y
 * offsets, ClientBounds and RenderDPI, then draw to a window handle, to a device context, or to a
 * Bitmap returned through an out parameter. ERenderTarget reports whether output goes to a DC or a
 * Bitmap.
 */
using System;
using System.Drawing;


namespace PDFEditor.PDFViewer.IO.PDFRead
{
    public enum ERenderTarget
    {
        DC,
        Bitmap
    }

    public interface IPDFWrapperProxy : IDisposable
    {
        Rectangle ClientBounds { get; set;}
        int CurrentPage { get; set;}
        int CurrentX { get; set;}
        int CurrentY { get; set;}
        int PageCount { get;}
        int PageHeight { get;}
        int PageWidth { get;}
        string Author { get;}
        double RenderDPI { get; set;}
        bool RenderPage(IntPtr handler);
        bool DrawPageHDC(IntPtr hdc);
        void LoadPDF(string fileName);
        int GetPageRotation(int pageNumber);
        double GetPageHeight(int pageNumber);
        ERenderTarget RenderTarget { get;}
        bool FillForm { get; set;}
        bool DrawPage(out Bitmap pageImage);
        Size GetPageSize(int pageNo);
    }
}

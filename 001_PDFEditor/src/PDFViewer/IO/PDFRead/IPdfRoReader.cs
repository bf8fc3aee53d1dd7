/*
 * A reader that returns page images directly through GetPage, or starts GetPageAsync and reports
 * the result through PageReadCompleted. It also exposes document metadata and page sizes.
 */
using System;
using System.Drawing;

namespace PDFEditor.PDFViewer.IO.PDFRead
{
    public interface IPdfRoReader : IDisposable
    {
        event EventHandler<PageReadCompletedEventArgs> PageReadCompleted;

        GraphicItem GetPage(int pageNumber, bool fillForm);
        void GetPageAsync(int pageNumber, bool fillForm);
        string FileName { get;}
        int PageCount { get;}
        string Author { get;}
        Size PageSize { get;}
        double Dpi { get;}
        GraphicItem[] GetPageSizes();
        void EnsureInitialised();
    }
}

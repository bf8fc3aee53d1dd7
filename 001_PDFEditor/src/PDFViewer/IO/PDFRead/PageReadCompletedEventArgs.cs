using System;

namespace PDFEditor.PDFViewer.IO.PDFRead
{
    /// <summary>
    /// Carries the page that a read has just rendered.
    /// </summary>
    public class PageReadCompletedEventArgs : EventArgs
    {
        private GraphicItem _page;

        public PageReadCompletedEventArgs(GraphicItem page)
        {
            _page = page;
        }

        public GraphicItem Page
        {
            get { return _page; }
        }
    }
}

/*
 * Splits the document view into small contracts. These cover zoom and display mode, scrollbar
 * wiring and copying from another view, and form filling with one active widget control. They also
 * cover layout templates that size, draw and hit-test pages for a zoom level, page navigation and
 * highlighting, and the link to an IFileReader. IPdfView and IPdfViewContainer are built from
 * these pieces.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.IO.PDFRead;
using PDFEditor.PDFViewer.UndoRedo;
using PDFEditor.CtrlOverrides;
using PDFEditor.PDFViewer.FormFields;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Delegate type for IPagedDocument.ActivePageIndexChanged; it carries
    /// ActivePageIndexEventArgs.
    /// </summary>
    public delegate void ActivePageChangedEventHandler(object sender, ActivePageIndexEventArgs e);

    public enum EDisplayMode
    {
        /// <summary>
        /// The values are explicit and not contiguous: 1 to 4, then 100. Casting any other int,
        /// such as 0 or 5, gives a value with no defined name.
        /// </summary>
        SingleSet = 1, TwinSet = 2, SingleFlow = 3, TwinFlow = 4, NSet = 100
    }

    public interface IConfigurableDocumentView
    {
        double ZoomLevel { get; set;}
        EDisplayMode DisplayMode { get; set;}
        double GetZoomForBestWidthFit(int width);
    }

    /// <summary>
    /// Interface for control that interacts with other scroll-containing controls.
    /// </summary>
    public interface IContainedDocumentView
    {
        HScrollBar HorizontalScrollbar { get;set;}
        MyVerticalScrollbar VerticalScrollbar { get;set;}
        event EventHandler NewPreferredSize;
        Size GetDesiredSize();
        /// <summary>
        /// copyEventsCallback takes no arguments and returns nothing; source supplies the state and
        /// displayMode the layout.
        /// </summary>
        void CopyObject(PdfViewBase source, EDisplayMode displayMode, Action copyEventsCallback);
    }

    public interface IFillableDocument
    {
        void CloseWidget();
        event EventHandler ActiveControlCreated;
        event EventHandler ActiveControlDestroyed;
        void GetActiveControl(out Widget w, out Control fieldControl);
        bool FillMode { get; set;}
        /// <summary>
        /// Returns a location for a control of the given size, and reports through the out flag
        /// whether that spot's page is visible.
        /// </summary>
        Point GetNextAvailableLocation(Size controlSize, out bool isPageVisible);
        /// <summary>
        /// skipRedraw defaults to false; pass true to ask for no redraw.
        /// </summary>
        void DeleteExtraControl(bool skipRedraw = false);
    }

    public interface ILayoutTemplate : IDisposable
    {
        void DrawLayout(Graphics g, double zoomLevel, Rectangle clientRectangle, bool fillMode);
        Size GetSizeForZoom(double zoomLevel);
        /// <summary>
        /// SetData and SetDataFields both take the full page array and the host control.
        /// </summary>
        void SetData(GraphicItem[] pages, Control container);
        void SetDataFields(GraphicItem[] pages, Control container);
        void UpdatePageImage(GraphicItem page);
        double GetZoomForBestWidthFit(int width);
        Rectangle[] GetPagesStretched(double zoomLevel);
        int HoveredRectangleIndex { get;set;}
        /// <summary>
        /// Returns the field widget under the point through the out parameter; the zoom level and
        /// fill-mode flag go in with the point.
        /// </summary>
        bool IsClickFieldPlaceHolder(Point point, double zoomLevel, bool fillModeOn, out Widget widget);
        int GetHoveredPageNumber();
        int Cells { get;}
        int DisplayCells { get;}
        Zoomable GetZoombable(int index);
        GraphicItem GetPage(int index);
    }

    public interface IPagedDocument
    {
        event ActivePageChangedEventHandler ActivePageIndexChanged;
        int CurrentPage { get; set;}
        int GetHoveredPageNumber();
        void SetHighlighedPage(int pageNumber);
        int GetHighlighedPage();
        int HighlightedPageInSet { get; set;}
        void ViewTop();
        void ViewPagePoint(Point point);
        int PagesCount { get; set;}
    }

    public interface IPdfDocumentView
    {
        void SetImageReader(IFileReader imageReader);
        void ForceReReadPageAndFields();
        /// <summary>
        /// skipRedraw defaults to false, as in DeleteExtraControl.
        /// </summary>
        void ForceReReadFields(bool skipRedraw = false);
        void ForceUpdateUI();
        IFileReader GetImageReader();
        Control AsControl { get;}

        int PageSlots { get;}
        int VisiblePageSlots { get;}
    }
}

/*
 * Reads a PDF's pages, field layers, print images and thumbnails, and edits its form values,
 * signatures, watermarks and text overlays. Page and thumbnail results come back as GraphicItem,
 * either as return values or through the PageReadCompleted and ThumbnailLoaded events. The reader
 * also tracks background work through an active-thread counter, TaskStarted and TaskStoped
 * notifications, and a call that closes all threads.
 */
using System;
using System.Windows.Forms;

using PDFEditor.PDFViewer.IO.PDFRead;
using System.Drawing;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;
using PDFEditor.PDFViewer.FormFields;

namespace PDFEditor.PDFViewer.IO
{
    /// <summary>
    /// Provedes unified access to the images from PDF document.
    /// </summary>
    public interface IFileReader : IDisposable
    {
        event EventHandler ThumbnailLoaded;
        event EventHandler<PageReadCompletedEventArgs> PageReadCompleted;

        string FileName { get;}
        int PageCount { get;}
        GraphicItem GetPage(int pageNumber, bool fillForm);
        GraphicItem GetPageFields(int pageNumber);
        GraphicItem GetPrintingPage(int pageNumber, int renderDPI);
        void ResetPrinter();
        GraphicItem GetThumbnail(int pageNumber);
        /// <summary>
        /// Takes a range: count pages starting at startPageNumber.
        /// </summary>
        void LoadThumbnails(int startPageNumber, int count);
        bool IsThumbnailAvailable(int pageNumber);
        bool IsDirty { get; set;}
        bool HasForm { get;}
        void UpdateFieldValue(int pageNumber, string name, int widgetIndex, object value);
        bool SaveToFile(string fileName);
        void AddSignature(int pageNumber, ImageOverlayValue signature);
        void DeleteSignature(int pageNumber, ImageOverlayValue signature);
        void UpdateSignature(int pageNumber, ImageOverlayValue signature);

        /// <summary>
        /// Unlike signatures and text overlays, the watermark calls take no page number.
        /// </summary>
        void AddWatermark(ImageOverlayValue watermark);
        void DeleteWatermark(ImageOverlayValue watermark);
        void UpdateWatermark(ImageOverlayValue watermark);

        void AddTextOverlay(int pageNumber, TextOverlayValue textOverlay);
        void DeleteTextOverlay(int pageNumber, TextOverlayValue textOverlay);
        void UpdateTextOverlay(int pageNumber, TextOverlayValue textOverlay);


        Size PageSize { get;}
        string Author { get;}
        void GetBetterPageImage(int pageNumber, bool fillForm);
        GraphicItem[] GetPageSizes();
        /// <summary>
        /// This void overload of GetPageFields works on the GraphicItem passed in instead of
        /// returning one.
        /// </summary>
        void GetPageFields(int pageNumber, GraphicItem page);

        int ActiveThreads { get;}
        /// <summary>
        /// These two calls adjust the counter read through ActiveThreads, so each increment needs a
        /// matching decrement for the counter to return to zero.
        /// </summary>
        void IncrementActiveThreads();
        void DecrementActiveThreads();
        void TaskStart(string description);
        void TaskStop(System.Threading.Tasks.Task task);
        event EventHandler<TaskStartedEventArgs> TaskStarted;
        event EventHandler<TaskStopedEventArgs> TaskStoped;
        bool IsClosingAllThreads { get;}
        void CloseAllThreads();
    }
}

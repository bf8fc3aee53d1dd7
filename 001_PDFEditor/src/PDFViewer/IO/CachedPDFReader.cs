/*
 * Wraps a DirectPDFReader and keeps page images in memory so repeat requests skip the file.
 * Thumbnails go through one cache keyed by page number and are shrunk to a fixed square before
 * storage. Higher-quality page images are requested asynchronously from the inner reader; its
 * completion event lands in _concreteReader_PageReadCompleted, which stores the image and then
 * passes the event on. GetPage serves a cached high-quality image first and falls back to the
 * thumbnail. Page sizes are read once and kept, and saving clears every image cache.
 */
using System;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.PDFViewer.IO.PDFRead;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PDFEditor.PDFViewer.IO
{
    public class CachedPDFReader : FileProxyBase
    {
        /// <summary>
        /// Side length in pixels of the square every cached thumbnail is redrawn to.
        /// </summary>
        const int THUMBNAIL_IMAGE_SIZE = 114;
        #region Members
        /// <summary>
        /// Thumbnail images keyed by page number, filled by GetThumbnail and LoadThumbnails.
        /// </summary>
        private GraphicItemsCache _cacheThumbnails = new GraphicItemsCache(250);
        private GraphicItemsCache _cacheBetterPagesNoFill = new GraphicItemsCache(250);
        private GraphicItemsCache _cacheBetterPagesFill = new GraphicItemsCache(100);
        /// <summary>
        /// Read lazily by GetPageSizes; null until the first call.
        /// </summary>
        GraphicItem[] _pageSizes;

        /// <summary>
        /// Serialises LoadThumbnails calls.
        /// </summary>
        private object lockThis = new object();
        private object _lock = new object();
        #endregion
        #region constructors
        public CachedPDFReader(string filename)
        {
            InternalReader = new DirectPDFReader(filename);
        }
        #endregion
        #region private members
        /// <summary>
        /// Chooses between the two high-quality caches by the fillForm flag.
        /// </summary>
        private GraphicItemsCache GetBetterPagesCache(bool fillForm)
        {
            if (fillForm)
                return _cacheBetterPagesFill;
            else
                return _cacheBetterPagesNoFill;
        }

        /// <summary>
        /// Hands back a clone because the item from the inner reader is disposed when the using
        /// block ends; null when the inner reader has no thumbnail.
        /// </summary>
        private GraphicItem ReadThumbnailFromFile(int pageNumber)
        {
            using (GraphicItem item = _internalReader.GetThumbnail(pageNumber))
            {
                if (item == null)
                    return null;
                return (GraphicItem)item.Clone();
            }
        }
        /// <summary>
        /// Stretches the image to fill a maxSize by maxSize square without keeping the aspect
        /// ratio, so a 600x800 page becomes 114x114. It keeps the source DPI and returns a clone
        /// because the working bitmap is disposed on exit.
        /// </summary>
        private Bitmap ResizeImage(Image image, int maxSize)
        {
            using (Bitmap bitmap = new Bitmap(maxSize, maxSize))
            {
                bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
                }
                return (Bitmap)bitmap.Clone();
            }
        }


        #endregion

        #region IFileReader Members
        public override void GetBetterPageImage(int pageNumber, bool fillForm)
        {
            fillForm = false;
            GraphicItem betterImageItem;
            // On a cache hit the completion event is raised at once with a copy, so callers see
            // the same event whether or not the file was read.
            if (GetBetterPagesCache(fillForm).TryGetItem(pageNumber, out betterImageItem))
            {
                PageReadCompletedEventArgs e = new PageReadCompletedEventArgs(betterImageItem.Clone() as GraphicItem);
                FirePageReadCompleted(_internalReader, e);
                return;
            }
            // On a miss nothing is returned here; the result arrives later through
            // _concreteReader_PageReadCompleted.
            _internalReader.GetBetterPageImage(pageNumber, fillForm);
        }

        protected override void _concreteReader_PageReadCompleted(object sender, PageReadCompletedEventArgs e)
        {
            // Cache keys are page numbers, and ItemIndex is shifted down by one to match them, so
            // an item with ItemIndex 5 is stored under key 4.
            GetBetterPagesCache(e.Page.FillForm).TryAddItem(e.Page.ItemIndex - 1, e.Page);
            FirePageReadCompleted(sender, e);
        }

        public GraphicItem GetPage_OLD_VERSION(int pageNumber)
        {
            using (GraphicItem thumb = GetThumbnail(pageNumber))
            {
                if (thumb != null)
                {
                    GetPageFields(pageNumber, thumb);
                    return (GraphicItem)thumb.Clone();
                }
                return null;
            }
        }

        /// <summary>
        /// Returns a copy of the cached high-quality image if there is one, otherwise a copy of the
        /// thumbnail, or null when neither exists.
        /// </summary>
        public override GraphicItem GetPage(int pageNumber, bool fillForm)
        {
            fillForm = false;
            GraphicItem item;
            if (GetBetterPagesCache(fillForm).TryGetItem(pageNumber, out item))
            {
                // GetPageFields runs on the item before Clone, not on the returned copy.
                GetPageFields(pageNumber, item);
                return (GraphicItem)item.Clone();
            }
            item = GetThumbnail(pageNumber);
            if (item != null)
            {
                GetPageFields(pageNumber, item);
                return (GraphicItem)item.Clone();
            }
            return null;
        }
        /// <summary>
        /// Every caller gets the same array instance; a null result from the inner reader is asked
        /// for again on the next call.
        /// </summary>
        public override GraphicItem[] GetPageSizes()
        {
            if (_pageSizes == null)
                _pageSizes = _internalReader.GetPageSizes();
            return _pageSizes;
        }
        /// <summary>
        /// On a miss the thumbnail is read, shrunk and added to the cache (null included) before a
        /// clone is returned.
        /// </summary>
        public override GraphicItem GetThumbnail(int pageNumber)
        {
            GraphicItem graphicItem;
            if (!_cacheThumbnails.TryGetItem(pageNumber, out graphicItem))
            {
                graphicItem = ReadThumbnailFromFile(pageNumber);
                if (graphicItem != null)
                {
                    graphicItem.Image = ResizeImage(graphicItem.Image, THUMBNAIL_IMAGE_SIZE);
                }
                _cacheThumbnails.TryAddItem(pageNumber, graphicItem);

            }
            using (graphicItem)
            {
                if (graphicItem == null)
                    return null;
                return (GraphicItem)graphicItem.Clone();
            }
        }

        /// <summary>
        /// Walks pages startPageNumber onward, stopping early at PageCount: start 8, count 5 and
        /// PageCount 10 load only pages 8 and 9. ThumbnailLoaded fires for each page newly read and
        /// once more at the end.
        /// </summary>
        public override void LoadThumbnails(int startPageNumber, int count)
        {
            lock (lockThis)
            {
                // Brackets the loop with the active-thread count, inside the lock.
                IncrementActiveThreads();
                for (int i = 0; i < count; i++)
                {
                    int pageNumber = startPageNumber + i;
                    if (pageNumber >= PageCount)
                        break;
                    GraphicItem graphicItem;
                    if (!_cacheThumbnails.TryGetItem(pageNumber, out graphicItem))
                    {
                        using (GraphicItem thumb = ReadThumbnailFromFile(pageNumber))
                        {
                            if (thumb != null)
                            {
                                thumb.Image = ResizeImage(thumb.Image, THUMBNAIL_IMAGE_SIZE);
                            }
                            _cacheThumbnails.TryAddItem(pageNumber, thumb);
                        }
                        FireThumbnailLoaded(this);
                    }
                }
                FireThumbnailLoaded(this);
                DecrementActiveThreads();

            }
        }

        /// <summary>
        /// Answers only from the thumbnail cache and never reads the file.
        /// </summary>
        public override bool IsThumbnailAvailable(int pageNumber)
        {
            GraphicItem graphicItem;
            return _cacheThumbnails.TryGetItem(pageNumber, out graphicItem);
        }
        public override bool SaveToFile(string fileName)
        {
            // All three caches are cleared whatever the save result, so later requests go back to
            // the inner reader.
            bool result = _internalReader.SaveToFile(fileName);
            _cacheThumbnails.Reset();
            _cacheBetterPagesFill.Reset();
            _cacheBetterPagesNoFill.Reset();
            return result;
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each cache field is set to null after disposal so a repeated Dispose call skips
                // it.
                if (_cacheThumbnails != null)
                {
                    _cacheThumbnails.Dispose();
                    _cacheThumbnails = null;
                }
                if (_cacheBetterPagesFill != null)
                {
                    _cacheBetterPagesFill.Dispose();
                    _cacheBetterPagesFill = null;
                }
                if (_cacheBetterPagesNoFill != null)
                {
                    _cacheBetterPagesNoFill.Dispose();
                    _cacheBetterPagesNoFill = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }

}

/*
 * Shows a document's pages in a vertically scrolling flow whose geometry comes from an NFlowLayout
 * built from the reader's page sizes, and loads page images lazily. Scrolling shifts the layout by
 * DeltaY through RedrawPages. Visible pages are read, and those lacking an HD image queued, only
 * when a scroll ends or the view jumps to a page or point. One background task chain drains that
 * queue: GetHDImages claims the free slot, each task's continuation takes the next page, and the
 * slot is returned once the queue is found empty. Static helpers also choose where a new overlay
 * control goes on the hovered page, stepping away from field corners already in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.PDFViewer.IO;
using System.Threading;
using System.Threading.Tasks;
using PDFEditor.PDFViewer;

namespace PDFEditor.PDFViewer.MainView
{
    public class PdfViewFlow : PdfViewBase
    {
        /// <summary>
        /// Zero-based page indices waiting for an HD image, shared between the UI thread and the
        /// background task chain; entries are added and taken under a lock on this list itself.
        /// </summary>
        private List<int> _pagesQueuedForHDImage = new List<int>();
        private List<int> _pagesInActiveCalls4HDImage = new List<int>();
        /// <summary>
        /// Free slots for HD-loading chains, kept between 0 and _maximumNumberOfThreads.
        /// GetHDImages takes a slot, and a chain gives it back only when it finds the queue empty
        /// or the reader closing its threads, capped at the maximum.
        /// </summary>
        private int _numberOfAvailableThreads;
        /// <summary>
        /// With a value of 1, GetHDImages starts at most one loading chain while one is already
        /// running.
        /// </summary>
        private int _maximumNumberOfThreads = 1;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private System.ComponentModel.IContainer components;

        public PdfViewFlow() 
        {
            _numberOfAvailableThreads = _maximumNumberOfThreads;
        }
        #region Layout

        protected override ILayoutTemplate GetNewDefaultLayout()
        {
            // Used until SetLayout replaces it with a flow layout built from the page sizes.
            return new NSetLayout(1, 1, 15);
        }

        protected override void SetLayout()
        {
            // Page sizes let the flow layout size each page on its own. The display mode changes
            // only the first two constructor arguments, and a mode not listed keeps the current
            // template.
            GraphicItem[] pageSizes = _imageReader.GetPageSizes();
            switch (_displayMode)
            {
                case EDisplayMode.SingleFlow:
                    _layoutTemplate = new NFlowLayout(1, 1, pageSizes, 15);
                    break;
                case EDisplayMode.TwinFlow:
                    _layoutTemplate = new NFlowLayout(2, 1, pageSizes, 15);
                    break;
                case EDisplayMode.NSet:
                    _layoutTemplate = new NFlowLayout(1, 2, pageSizes, 15);
                    break;
            }
        }

        public void SetScrolls()
        {
            Size size = _layoutTemplate.GetSizeForZoom(_zoomLevel);

            // A WinForms scrollbar's highest user value is Maximum - LargeChange + 1, so this
            // makes the reachable range about content height minus view height; e.g. content 5000,
            // view 800, LargeChange 100 gives Maximum 4300.
            VerticalScrollbar.Maximum = size.Height - Height + VerticalScrollbar.LargeChange;
            VerticalScrollbar.Minimum = 0;

            // Scroll redraws while dragging, and EndScroll then reloads images at the final
            // position.
            VerticalScrollbar.Scroll += VerticalScrollbar_Scroll;
            VerticalScrollbar.EndScroll += VerticalScrollbar_EndScroll;
        }

        void VerticalScrollbar_EndScroll(object sender, EventArgs e)
        {
            // Setting _queryImages before RedrawPages makes this redraw also read missing pages
            // and queue HD loads for the pages now in view.
            _queryImages = true;
            RedrawPages(VerticalScrollbar.Value);
            Invalidate();
        }

        public override int CurrentPage
        {
            get
            {
                // The flow has no single current page: the getter is always 0, so
                // GetHighlighedPage reduces to HighlightedPageInSet, and the setter only closes an
                // open widget.
                return 0;
            }
            set
            {
                CloseWidget();
            }
        }

        public override int HighlightedPageInSet 
        {
            get
            {
                return _layoutTemplate.HoveredRectangleIndex; 
            }
            set
            {
                // The hovered rectangle index serves as the highlighted page, and setting it also
                // scrolls that page into view.
                _layoutTemplate.HoveredRectangleIndex = value;
                EnsureHighlightVisible();
            }
        }

        public override void SetHighlighedPage(int pageNumber)
        {
            // Negative numbers are clamped to 0. The layout data is then read from that page
            // onward before the highlight moves to it.
            if (pageNumber < 0)
            {
                pageNumber = 0;
            }
            ReadLayoutData(pageNumber);
            CloseWidget();
            HighlightedPageInSet = pageNumber;
        }

        public override int GetHighlighedPage()
        {
            return CurrentPage + HighlightedPageInSet;
        }

        protected void EnsureHighlightVisible()
        {
            Zoomable zoombable = _layoutTemplate.GetZoombable(_layoutTemplate.HoveredRectangleIndex);
            Rectangle highlightedRectangle = zoombable.GetDrawingRectangle(_zoomLevel);
            // The target is the page's drawn top minus 30 plus LargeChange, clamped to
            // 0..Maximum-LargeChange; e.g. Top 2000 at this zoom with LargeChange 100 gives 2070.
            int verticalScroll = highlightedRectangle.Top - 30 + VerticalScrollbar.LargeChange;
            VerticalScrollbar.Value = Math.Max(0, Math.Min(verticalScroll, VerticalScrollbar.Maximum - VerticalScrollbar.LargeChange));
            // Image querying is turned on so the pages at the new position are loaded, not just
            // shifted.
            _queryImages = true;
            RedrawPages(VerticalScrollbar.Value);
            Invalidate();
            int horizontalScroll = highlightedRectangle.Left - HorizontalScrollbar.LargeChange;
            // The horizontal position is applied only when that bar is shown.
            if (HorizontalScrollbar.Visible)
            {
                HorizontalScrollbar.Value = Math.Max(0, Math.Min(horizontalScroll, HorizontalScrollbar.Maximum - VerticalScrollbar.LargeChange));
            }
        }

        /// <summary>
        /// Returns the top-left corner that centres a control of controlSize in the on-screen part
        /// of the page, in unzoomed units relative to the page, and outputs that part as
        /// availableRoom. Example: a page drawn at Top 1000, Left 0, 600x800 at zoom 2, with view
        /// top 1200, height 500 and width 800, has 200 hidden above and 100 below. The visible part
        /// (0,200,600,500) becomes (0,100,300,250), and a 100x50 control goes to (100,200).
        /// </summary>
        private static Point GetDefaulControlCreationLocation(Zoomable zoombable, double zoomLevel, Rectangle visibleArea, Size controlSize, out Rectangle availableRoom, out bool isPageVisible)
        {
            Rectangle visiblePart = new Rectangle();
            Rectangle highlightedRectangle = zoombable.GetDrawingRectangle(zoomLevel);
            isPageVisible = true;
            int verticalScroll = visibleArea.Top;
            int horizontalScroll = visibleArea.Left;

            // Each hidden amount is how far the page reaches past one edge of the visible area,
            // floored at 0 when that side is fully in view.
            int hiddenAbove = verticalScroll - highlightedRectangle.Top;
            if (hiddenAbove < 0)
            {
                hiddenAbove = 0;
            }

            int visibleBottom = verticalScroll + visibleArea.Height;
            int hiddenBelow = highlightedRectangle.Bottom - visibleBottom;
            if (hiddenBelow < 0)
            {
                hiddenBelow = 0;
            }

            int hiddenLeft = horizontalScroll - highlightedRectangle.Left;
            if (hiddenLeft < 0)
            {
                hiddenLeft = 0;
            }

            int actualRightDrawingBoundary = (horizontalScroll + visibleArea.Width);
            int hiddenRight = highlightedRectangle.Right - actualRightDrawingBoundary;
            if (hiddenRight < 0)
            {
                hiddenRight = 0;
            }

            visiblePart = new Rectangle(hiddenLeft,
                                         hiddenAbove,
                                         highlightedRectangle.Width - hiddenRight - hiddenLeft,
                                         highlightedRectangle.Height - hiddenBelow - hiddenAbove);
            // Dividing by zoomLevel turns screen pixels back into page units, and integer
            // truncation can shrink the room by one unit.
            visiblePart = new Rectangle((int)(1.0 * visiblePart.Left / zoomLevel),
                                        (int)(1.0 * visiblePart.Top / zoomLevel),
                                        (int)(1.0 * visiblePart.Width / zoomLevel),
                                        (int)(1.0 * visiblePart.Height / zoomLevel));
            availableRoom = visiblePart;
            Point newLeftUpperCorner = new Point(visiblePart.Left + visiblePart.Width / 2 - controlSize.Width / 2,
                                                 visiblePart.Top + visiblePart.Height / 2 - controlSize.Height / 2);
            // A control larger than the room would get a negative corner, so it is pinned to the
            // page's top or left edge instead.
            if (newLeftUpperCorner.X < 0)
            {
                newLeftUpperCorner.X = 0;
            }
            if (newLeftUpperCorner.Y < 0)
            {
                newLeftUpperCorner.Y = 0;
            }
            // When no part of the page is on screen, the control is centred on the whole page at
            // its original size and isPageVisible reports false.
            if ((availableRoom.Width <= 0)
                || (availableRoom.Height <= 0))
            {
                double width = zoombable.OriginalWidth;
                double height = zoombable.OriginalHeight;
                isPageVisible = false;
                availableRoom = new Rectangle(0, 0, (int)(width), (int)(height));
                return new Point((int)((width - controlSize.Width) / 2), (int)((height - controlSize.Height) / 2));
            }
            return newLeftUpperCorner;
        }

        /// <summary>
        /// A location counts as taken only when it exactly equals the top-left of some widget's
        /// original rectangle on that page, so overlapping but offset positions are accepted. A
        /// null page or null field list means nothing blocks it.
        /// </summary>
        private static bool IsLocationAvailable(IFileReader reader, int pageNumber, Point location)
        {
            GraphicItem page = reader.GetPageFields(pageNumber);
            if ((page != null)
                && (page.Fields != null))
            {
                for (int i = 0; i < page.Fields.Count; i++)
                {
                    for (int j = 0; j < page.Fields[i].Widgets.Count; j++)
                    {
                        Rectangle fieldRectangle = page.Fields[i].Widgets[j].OriginalInPageRectangle;
                        if (fieldRectangle.Left == location.X
                            && fieldRectangle.Top == location.Y)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// First tries a cascade step 21 left and 21 down from the previous location, if that still
        /// fits in availableRoom. Otherwise it moves to a band: bandNumber grows away from zero (1,
        /// 2, 3 or -2, -3), and the control is centred with a horizontal offset of 21 per band.
        /// When a positive band no longer fits, it restarts at band -1. When that or a negative
        /// band fails, bandNumber becomes int.MinValue to tell the caller to stop.
        /// </summary>
        private static Point TryGetAnotherLocation(Point initialLocation, Size controlSize, Rectangle availableRoom, ref int bandNumber)
        {
            if ((initialLocation.X - 21 >= availableRoom.Left) &&
                (initialLocation.Y + controlSize.Height + 21 <= availableRoom.Bottom) &&
                (initialLocation.X + controlSize.Width - 21 <= availableRoom.Right) &&
                (initialLocation.Y + 21 >= availableRoom.Top))
            {
                // Returning here leaves bandNumber unchanged, so the next call continues from the
                // same band.
                return new Point(initialLocation.X - 21, initialLocation.Y + 21);
            }
            else
            {
                bandNumber += bandNumber < 0 ? -1 : 1;
                Point centre = new Point(availableRoom.Left + availableRoom.Width / 2,
                                         availableRoom.Top + availableRoom.Height / 2);
                Point upperLeftCorner = new Point(centre.X - controlSize.Width / 2 + 21 * bandNumber,
                                                 centre.Y - controlSize.Height / 2);

                if ((upperLeftCorner.Y < availableRoom.Top) ||
                    (upperLeftCorner.Y + controlSize.Height > availableRoom.Bottom) ||
                    (upperLeftCorner.X < availableRoom.Left) ||
                    (upperLeftCorner.X + controlSize.Width > availableRoom.Right)
                    )
                {
                    if (bandNumber >= 0)
                    {
                        bandNumber = -1;
                        // For band -1 the corner is placed 21 left of the centre point itself.
                        upperLeftCorner = new Point(centre.X + 21 * bandNumber,
                                                    centre.Y);
                        if ((upperLeftCorner.Y < availableRoom.Top) ||
                            (upperLeftCorner.Y + controlSize.Height > availableRoom.Bottom) ||
                            (upperLeftCorner.X < availableRoom.Left) ||
                            (upperLeftCorner.X + controlSize.Width > availableRoom.Right)
                            )
                        {
                            bandNumber = int.MinValue;
                        }
                    }
                    else
                    {
                        bandNumber = int.MinValue;
                    }
                }
                return upperLeftCorner;
            }
        }

        public override Point GetNextAvailableLocation(Size controlSize, out bool isPageVisible)
        {
            // The visible area is in view coordinates. The scroll values give its origin, and its
            // size comes from the parent's client width and this control's client height, so
            // Parent must be set.
            Rectangle visibleArea = new Rectangle(HorizontalScrollbar.Value, VerticalScrollbar.Value, Parent.ClientRectangle.Width, ClientRectangle.Height);
            return GetNextAvailableLocation(_layoutTemplate, _imageReader, _layoutTemplate.HoveredRectangleIndex, _zoomLevel, visibleArea, controlSize, out isPageVisible);
        }

        /// <summary>
        /// Also places new overlays in the set views. visibleArea is the part of the view on screen,
        /// in the view's coordinates; new overlays avoid the corners of the fields of pageNumber.
        /// </summary>
        internal static Point GetNextAvailableLocation(ILayoutTemplate layout, IFileReader reader, int pageNumber, double zoomLevel, Rectangle visibleArea, Size controlSize, out bool isPageVisible)
        {
            Rectangle availableRoom;
            // Geometry comes from the layout's hovered rectangle, while collisions are checked
            // against the fields of pageNumber.
            Point initialLocation = GetDefaulControlCreationLocation(layout.GetZoombable(layout.HoveredRectangleIndex), zoomLevel, visibleArea, controlSize, out availableRoom, out isPageVisible);
            Point rVal = new Point(initialLocation.X, initialLocation.Y);
            if (IsLocationAvailable(reader, pageNumber, initialLocation))
            {
                return initialLocation;
            }
            else
            {
                bool locationIsAvailable = false;
                int bandNumber = 0;
                // The search ends when a free location is found or when TryGetAnotherLocation sets
                // the int.MinValue sentinel; in that case the first, occupied location is returned
                // anyway.
                while (!locationIsAvailable)
                {
                    rVal = TryGetAnotherLocation(rVal, controlSize, availableRoom, ref bandNumber);
                    if (bandNumber == int.MinValue)
                    {
                        return initialLocation;
                    }
                    locationIsAvailable = IsLocationAvailable(reader, pageNumber, rVal);
                }
                return rVal;
            }
        }

        public override double ZoomLevel
        {
            get
            {
                return _zoomLevel;
            }
            set
            {
                if (_zoomLevel == value)
                {
                    return;
                }
                // The scroll position is kept as a fraction of the scrollable range. For example,
                // Value 500 of 1000 gives 0.5, so after zooming to a range of 3000 the view lands
                // at 1500.
                float originalScroll = VerticalScrollbar.Value;
                float originalMax = VerticalScrollbar.Maximum - VerticalScrollbar.LargeChange;
                float ratio = originalScroll / originalMax;

                // Page rectangles are rebuilt for the new zoom before _zoomLevel itself changes.
                _dataRectagles = _layoutTemplate.GetPagesStretched(value);
                _zoomLevel = value;
                _updateUI = false;

                Size size = _layoutTemplate.GetSizeForZoom(_zoomLevel);

                VerticalScrollbar.Maximum = size.Height - Height + VerticalScrollbar.LargeChange;
                // When the content fits in the view, the bar collapses to 0 and the position is
                // reset.
                if (VerticalScrollbar.Maximum < 0)
                {
                    VerticalScrollbar.Maximum = 0;
                    VerticalScrollbar.Value = 0;
                    VerticalScrollbar.Minimum = 0;
                }
                else
                {
                    VerticalScrollbar.Value = Math.Max(0, Math.Min((int)(ratio * (VerticalScrollbar.Maximum - VerticalScrollbar.LargeChange)), VerticalScrollbar.Maximum - VerticalScrollbar.LargeChange));
                    VerticalScrollbar.Minimum = 0;
                }
                // The redraw runs with whatever _queryImages was last set to, so a zoom alone may
                // not read new pages.
                OnNewPreferredSize(EventArgs.Empty);
                RedrawPages(VerticalScrollbar.Value);
                Invalidate();
            }
        }

        public override void ViewTop()
        {
            EnsureHighlightVisible();
        }

        public override void ViewPagePoint(Point point)
        {
            Zoomable zoombable = _layoutTemplate.GetZoombable(_layoutTemplate.HoveredRectangleIndex);
            Rectangle highlightedRectangle = zoombable.GetDrawingRectangle(_zoomLevel);
            // Works like EnsureHighlightVisible, but adds the page point scaled by zoom and
            // subtracts half the client height so the point lands near mid-view; e.g. point.Y 100
            // at zoom 1.5 adds 150.
            int verticalScroll = (int)(highlightedRectangle.Top - 30 + VerticalScrollbar.LargeChange + point.Y * _zoomLevel - ClientRectangle.Height / 2);
            VerticalScrollbar.Value = Math.Max(0, Math.Min(verticalScroll, VerticalScrollbar.Maximum - VerticalScrollbar.LargeChange));
            _queryImages = true;
            RedrawPages(VerticalScrollbar.Value);
            Invalidate();
            int horizontalScroll = (int)(highlightedRectangle.Left - HorizontalScrollbar.LargeChange + point.X * _zoomLevel);
            if (HorizontalScrollbar.Visible)
            {
                HorizontalScrollbar.Value = Math.Max(0, Math.Min(horizontalScroll, HorizontalScrollbar.Maximum - VerticalScrollbar.LargeChange));
            }
        }

        #endregion

        #region HandleEvents

        void VerticalScrollbar_Scroll(object sender, ScrollEventArgs e)
        {
            // An unchanged position does nothing, so such an event neither closes the widget nor
            // redraws.
            if (e.OldValue == e.NewValue)
            {
                return;
            }
            CloseWidget();
            int scrollValue = e.NewValue;
            // While dragging, only the drawing offset moves. Pages are read and HD loads queued
            // only on EndScroll.
            _queryImages = e.Type == ScrollEventType.EndScroll;
            RedrawPages(scrollValue);
            Invalidate();
        }

        /// <summary>
        /// Set before each RedrawPages call to choose whether that redraw also reads pages and
        /// queues HD images.
        /// </summary>
        private bool _queryImages;

        #endregion

        /// <summary>
        /// Always shifts the flow layout by the scroll offset. With _queryImages set, it also
        /// assembles the visible pages, reading any that are absent from the layout, and queues the
        /// zero-based indices of those without an HD image. _layoutTemplate must be an NFlowLayout
        /// here, or the cast throws.
        /// </summary>
        private void RedrawPages(int scroolValue)
        {
            List<int> pagesRequiringHdImages = new List<int>();
            bool anyPageIsMissing = false;
            List<GraphicItem> requiredPages = new List<GraphicItem>();
            NFlowLayout layout = (NFlowLayout)_layoutTemplate;
            layout.DeltaY = -1 * scroolValue;
            if (_queryImages)
            {
                // Visible numbers are matched to present pages by ItemIndex, while reader calls
                // use number - 1. SingleOrDefault throws if two present pages share an ItemIndex.
                var presentPages = layout.GetAlreadyAvailablePages();
                int[] allNeededPages = layout.GetVisiblePageNumbers(_zoomLevel, ClientRectangle);
                List<int> pagesNoLongerNeededForHDAlready;
                lock (_pagesQueuedForHDImage)
                {
                    // Queued entries equal to any visible page number are removed under the lock
                    // before this pass appends its own entries.
                    pagesNoLongerNeededForHDAlready = _pagesQueuedForHDImage.Intersect(allNeededPages).ToList();
                }
                foreach (var noLongerNeeded in pagesNoLongerNeededForHDAlready)
                {
                    lock(_pagesQueuedForHDImage)
                    {
                        _pagesQueuedForHDImage.Remove(noLongerNeeded);
                    }
                }
                for (int i = 0; i < allNeededPages.Length; i++)
                {
                    GraphicItem page = presentPages.SingleOrDefault(x => x.ItemIndex == allNeededPages[i]);
                    if (page != null)
                    {
                        if (!page.IsHd)
                        {
                            pagesRequiringHdImages.Add(page.ItemIndex - 1);
                        }
                    }
                    else
                    {
                        anyPageIsMissing = true;
                        page = _imageReader.GetPage(allNeededPages[i] - 1, !FillMode);
                        if (!page.IsHd)
                        {
                            pagesRequiringHdImages.Add(allNeededPages[i] - 1);
                        }
                    }
                    requiredPages.Add(page);
                }
                // The layout's data is replaced only when a page had to be read. The new set holds
                // every visible page, present or newly read, in visible order.
                if (anyPageIsMissing)
                {
                    _layoutTemplate.SetData(requiredPages.ToArray(), this);
                }
                if (pagesRequiringHdImages.Count > 0)
                {
                    lock (_pagesQueuedForHDImage)
                    {
                        _pagesQueuedForHDImage.AddRange(pagesRequiringHdImages);
                    }
                    // The loader starts after the lock is released, so the background chain can
                    // take entries without waiting on this thread.
                    GetHDImages();
                }
            } 
        }

        protected void GetHDImages()
        {
            // Count is read here without the lock. Each pass claims a slot and starts one task
            // chain.
            while (_numberOfAvailableThreads > 0 && _pagesQueuedForHDImage.Count > 0)
            {
                Thread.Sleep(100);//if I ask for too many pages in quick succession, I am getting a crash as two threads attempt to preprocessPixelLine at the same time
                _numberOfAvailableThreads--;
                GetNextHDImage_Asynch();
            }
        }

        /// <summary>
        /// Takes the oldest queued page under the lock and loads its better image on a task. The
        /// continuation waits 500 ms and calls this method again, so one slot drains the queue page
        /// by page. The slot is returned, capped at the maximum, when the queue is found empty.
        /// Exceptions from the reader are swallowed, so a failed page does not stop the chain.
        /// </summary>
        private void GetNextHDImage_Asynch()
        {
            int pageNumber;
            lock (_pagesQueuedForHDImage)
            {
                if ((_pagesQueuedForHDImage == null) 
                    || (_pagesQueuedForHDImage.Count == 0))
                {
                    _numberOfAvailableThreads++;
                    if (_numberOfAvailableThreads >= _maximumNumberOfThreads)
                    {
                        _numberOfAvailableThreads = _maximumNumberOfThreads;
                    }
                    return;
                }
                pageNumber = _pagesQueuedForHDImage[0];
                _pagesQueuedForHDImage.Remove(pageNumber);
            }
           Task task = new Task(new Action<object>((x) =>
            {
                try
                {
                    if(_imageReader.IsClosingAllThreads)//do not ask for more page data while threads are closing down
                    {
                        _numberOfAvailableThreads++;
                        if (_numberOfAvailableThreads >= _maximumNumberOfThreads)
                        {
                            _numberOfAvailableThreads = _maximumNumberOfThreads;
                        }
                        return;
                    }
                    _imageReader.GetBetterPageImage(pageNumber, !FillMode);
                }
                catch
                {
                }
            }), pageNumber);
            // The continuation runs after every outcome of the task, including the early return
            // while threads close.
            task.ContinueWith((antecendent) => {
                OnTaskCompleted(antecendent);
            });
            task.Start();
        }

        /// <summary>
        /// Uses the same dequeue and slot rules as GetNextHDImage_Asynch, but loads the image on
        /// the calling thread and does not go on to another page.
        /// </summary>
        private void GetNextHDImage()
        {
            int pageNumber;
            lock (_pagesQueuedForHDImage)
            {
                if ((_pagesQueuedForHDImage == null)
                    || (_pagesQueuedForHDImage.Count == 0))
                {
                    _numberOfAvailableThreads++;
                    if (_numberOfAvailableThreads >= _maximumNumberOfThreads)
                    {
                        _numberOfAvailableThreads = _maximumNumberOfThreads;
                    }
                    return;
                }
                pageNumber = _pagesQueuedForHDImage[0];
                _pagesQueuedForHDImage.Remove(pageNumber);
            }
            _imageReader.GetBetterPageImage(pageNumber, !FillMode);
        }

        private void OnTaskCompleted(Task task)
        {
            // The 500 ms pause spaces out successive reader calls in the chain.
            Thread.Sleep(500);
            GetNextHDImage_Asynch();
        }

        /// <summary>
        /// Reads up to DisplayCells pages starting at pageNumber and hands them to the layout. It
        /// then asks the reader for the better image of each on the calling thread. Example: 2
        /// cells, pageNumber 9 and PagesCount 10 read only page 9.
        /// </summary>
        protected override void ReadLayoutData(int pageNumber)
        {
            List<int> pagesRequiredForHDPages = new List<int>();
            int displayCells = _layoutTemplate.DisplayCells;
            List<GraphicItem> datasets = new List<GraphicItem>();
            GraphicItem itemDs;
            // Near the end of the document fewer pages than cells are left.
            for (int i = 0; i < displayCells && pageNumber + i < PagesCount; i++)
            {
                itemDs = _imageReader.GetPage(pageNumber + i, !FillMode);
                pagesRequiredForHDPages.Add(pageNumber + i);
                datasets.Add(itemDs);
            }
            _layoutTemplate.SetData(datasets.ToArray(), this);
            for (int i = 0; i < pagesRequiredForHDPages.Count; i++)
            {
                _imageReader.GetBetterPageImage(pagesRequiredForHDPages[i], !FillMode);
            }
        }

        protected override void ReadLayoutDataFields(int pageNumber)
        {
            List<GraphicItem> datasets = new List<GraphicItem>();
            GraphicItem itemDs;
            // Field data is refreshed for exactly the pages the flow layout already holds, and
            // ItemIndex - 1 gives the reader's index for each.
            GraphicItem[] presentPages = ((NFlowLayout)_layoutTemplate).GetAlreadyAvailablePages(); 
            datasets = new List<GraphicItem>();
            foreach (var page in presentPages)
            {
                itemDs = _imageReader.GetPageFields(page.ItemIndex - 1);
                datasets.Add(itemDs);
            }
            _layoutTemplate.SetDataFields(datasets.ToArray(), this);
        }

        public override void SetImageReader(IFileReader imageReader)
        {
            base.SetImageReader(imageReader);
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // As in PdfViewSet: an editor the click opened keeps the focus.
            if (_fieldControl == null)
                Focus();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            this.CloseWidget();
            base.OnMouseWheel(e);
            int newValue = VerticalScrollbar.Value;
            // Delta is subtracted, so wheeling up (positive, e.g. 120) lowers the value by 120.
            // The result is clamped to the bar's Minimum and Maximum.
            newValue -= e.Delta;
            if (newValue < VerticalScrollbar.Minimum)
            {
                newValue = VerticalScrollbar.Minimum;
            }
            if (newValue > VerticalScrollbar.Maximum)
            {
                newValue = VerticalScrollbar.Maximum;
            }
            // Passing EndScroll makes the handler read pages right away, since a wheel step has no
            // separate end event.
            ScrollEventArgs args = new ScrollEventArgs(ScrollEventType.EndScroll, newValue);
            VerticalScrollbar.Value = newValue;
            VerticalScrollbar_Scroll(this, args);
        }

        /// <summary>
        /// Visible page numbers are turned into the reader's index with - 1. With no page in view,
        /// FirstOrDefault yields 0, so ReadData receives -1.
        /// </summary>
        public override void ForceReReadPageAndFields()
        {
            // The pages in sight are read again, from the first of them.
            ReadData(((NFlowLayout)_layoutTemplate).GetVisiblePageNumbers(_zoomLevel, ClientRectangle).FirstOrDefault() - 1);
            // _updateUI is set after reading so ForceRedraw repaints with the new data.
            _updateUI = true;
            ForceRedraw();
        }

        public override void DeleteExtraControl(bool skipRedraw = false)
        {
            // Left is saved and written back around the base call, so whatever the base does to
            // the horizontal position is undone. The base is always told to skip its redraw.
            int currentLeft = AsControl.Left;
            base.DeleteExtraControl(true);
            AsControl.Left = currentLeft;
        }

        public override void ForceReReadFields(bool skipRedraw = false)
        {
            int currentLeft = AsControl.Left;
            // Fields are reread for the highlighted index. Left is then restored as in
            // DeleteExtraControl, and Refresh paints synchronously even when the redraw was
            // skipped.
            ReadDataFields(HighlightedPageInSet);
            _updateUI = true;
            if (!skipRedraw)
            {
                ForceRedraw();
            }
            AsControl.Left = currentLeft;
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on explicit disposal, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        private delegate void CloseCallback();
    }
}

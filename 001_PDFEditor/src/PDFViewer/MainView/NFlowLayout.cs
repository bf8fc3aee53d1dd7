/*
 * Lays out PDF page images in a grid of a fixed number of columns and paints them, with their form
 * fields, onto a Windows Forms surface at a given zoom. The constructor groups the items into rows
 * of Zoomable geometry once. Drawing, hit tests and size queries then scale that geometry per zoom
 * and shift it down by DeltaY. Page images and fields live in a separate thread-safe store that
 * SetData, SetDataFields and UpdatePageImage refresh, and drawing reads the store by each item's
 * ItemIndex. The hovered page is the only mutable selection and decides which page's fields
 * receive clicks.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using PDFEditor.PDFViewer.FormFields;
using System.Linq;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.MainView
{
    public class NFlowLayout : ILayoutTemplate, IDisposable
    {
        /// <summary>
        /// Gap between pages and around the grid; it is passed to each Zoomable as an offset
        /// separate from the summed page sizes.
        /// </summary>
        const int DEFAULT_PADDING = 15;
        int _columns = 3;
        int _padding;
        /// <summary>
        /// Returned by DisplayCells until the first DrawLayout call records a zoom.
        /// </summary>
        int _displayCells = 1;
        /// <summary>
        /// The page whose outline DrawLayout highlights and whose fields IsClickFieldPlaceHolder
        /// tests; it stays null until HoveredRectangleIndex is assigned.
        /// </summary>
        Zoomable _hovered;
        List<Zoomable> _zoomablePages;
        List<Zoomable> _zoomablePageBorders;
        /// <summary>
        /// Store of loaded images and fields, looked up by ItemIndex; it is distinct from the items
        /// held as Zoomable.Reference.
        /// </summary>
        ThreadSafeGraphicItemArray _pages = new ThreadSafeGraphicItemArray();
        /// <summary>
        /// Zoom and client rectangle of the most recent DrawLayout call; DisplayCells relies on
        /// them.
        /// </summary>
        double _displayZoom;
        Rectangle _displayRectangle;
        /// <summary>
        /// Page geometry in row-major order; every row holds _columns pages except possibly the
        /// last.
        /// </summary>
        List<List<Zoomable>> _rows;

        /// <summary>
        /// Before any draw it returns the constructor's defaultCells; afterwards it counts the
        /// pages that intersected the last drawn client rectangle.
        /// </summary>
        public int DisplayCells
        {
            get
            {
                if (_displayZoom == 0d)
                {
                    return _displayCells;
                }
                else
                {
                    return GetVisiblePageNumbers(_displayZoom, _displayRectangle).Count();
                }
            }
        }
        public int Columns { get { return _columns; } }
        /// <summary>
        /// Counts a full grid, so 4 pages in 3 columns give 6, not 4.
        /// </summary>
        public int Cells { get { return _columns * _rows.Count(); } }

        /// <summary>
        /// Vertical offset added to every page rectangle before drawing and hit testing.
        /// </summary>
        int _deltaY = 0;
        public int DeltaY { get { return _deltaY; } set { _deltaY = value; } }
        /// <summary>
        /// One Zoomable covering the whole grid, built at the end of SetSizesAndGroupOnRows and
        /// used by GetSizeForZoom.
        /// </summary>
        Zoomable _fullControlSize;
        Size _tempSize;

        public GraphicItem[] GetAlreadyAvailablePages()
        {
            return _pages.GetData();
        }

        /// <summary>
        /// Returns the ItemIndex of each page whose shifted rectangle touches the given rectangle,
        /// in row-major order.
        /// </summary>
        public int[] GetVisiblePageNumbers(double zoomLevel, Rectangle rectangle)
        {
            var result = new List<int>();
            Rectangle rect = new Rectangle();
            foreach (var row in _rows)
            {
                foreach (var page in row)
                {
                    rect = page.GetDrawingRectangle(zoomLevel);
                    rect.Offset(0, _deltaY);

                    if (rectangle.IntersectsWith(rect))
                    {
                        result.Add(((GraphicItem)page.Reference).ItemIndex);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The grid is fixed here from the items' FullSize; later SetData calls change images and
        /// fields but not the layout.
        /// </summary>
        public NFlowLayout(int columns
            , int defaultCells
            , GraphicItem[] items
            , int padding = DEFAULT_PADDING
            )
        {
            _displayCells = defaultCells;
            _columns = columns;
            _padding = padding;
            this.SetSizesAndGroupOnRows(items);
        }
        public Size GetSizeForZoom(double zoomLevel)
        {
            // The size is taken as the right and bottom edges of the grid rectangle, so it
            // includes its left and top offset.
            var r = _fullControlSize.GetDrawingRectangle(zoomLevel);
            _tempSize = new Size(r.Left + r.Width, r.Top + r.Height);
            return _tempSize;
        }
        public void DrawLayout(Graphics g, double zoomLevel, Rectangle clientRectangle, bool fillMode)
        {
            // Stored so DisplayCells can recount visible pages without new arguments.
            _displayZoom = zoomLevel;
            _displayRectangle = clientRectangle;
            Pen p = new Pen(Color.FromArgb(255, 107, 107, 107));
            Rectangle rect = new Rectangle();
            GraphicItem currentGItem;
            foreach (var row in _rows)
            {
                foreach (var page in row)
                {
                    rect = page.GetDrawingRectangle(zoomLevel);
                    currentGItem = (GraphicItem)page.Reference;
                    // The item is fetched again from the store so the latest image and fields are
                    // drawn, not the one captured at construction.
                    currentGItem = GetGraphicItem(currentGItem.ItemIndex);
                    rect.Offset(0, _deltaY);
                    if (clientRectangle.IntersectsWith(rect))
                    {
                        bool imageLoaded = false;
                        if (currentGItem != null)
                        {
                            if (currentGItem.Image != null)
                            {
                                g.DrawImage(currentGItem.Image, rect);
                                imageLoaded = true;
                                if (currentGItem.Fields != null)
                                {
                                    // Fields are painted from highest to lowest ZIndex, so the
                                    // lowest ZIndex ends up on top; the click test checks them in
                                    // the same top-first order.
                                    var ordered = currentGItem.Fields.OrderByDescending(f => f.ZIndex).ToList();
                                    for (int i = 0; i < ordered.Count; i++)
                                    {
                                        // A fresh Zoomable with the page's geometry and DeltaY
                                        // folded into its Y value is given to each field.
                                        var fPage = new Zoomable(page.OriginalX, page.OriginalY + _deltaY, page.OriginalWidth, page.OriginalHeight, page.OriginalLeft, page.OriginalTop);
                                        ordered[i].DrawOnForm(g, zoomLevel, rect, fPage, fillMode);
                                    }
                                }
                            }
                        }
                        // Pages that are off the store or have no image yet get a white
                        // placeholder, so the border still frames something.
                        if (!imageLoaded)
                        {
                            g.FillRectangle(Brushes.White, rect);
                        }
                        g.DrawRectangle(p, rect);
                    }
                }
            }
            p.Dispose();

            // The hover outline is drawn after all pages so neighbouring pages cannot paint over
            // it.
            if (_hovered != null)
            {
                Pen selectP = new Pen(Color.Aqua, 2);
                rect = _hovered.GetDrawingRectangle(zoomLevel);
                rect.Offset(0, _deltaY);
                g.DrawRectangle(selectP, rect);
                selectP.Dispose();
            }
        }

        public void SetData(GraphicItem[] pages, Control container)
        {
            _pages.SetData(pages);
        }

        /// <summary>
        /// Each incoming page updates only the fields of its match in the store; pages with no
        /// match are left to the store to handle.
        /// </summary>
        public void SetDataFields(GraphicItem[] pages, Control container)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                _pages.TryUpdatePageFields(pages[i]);
            }
        }

        public void UpdatePageImage(GraphicItem page)
        {
            _pages.TryUpdatePageImage(page);
        }

        /// <summary>
        /// Finds the zoom at which the widest row fits the given width beside a vertical scroll
        /// bar.
        /// </summary>
        public double GetZoomForBestWidthFit(int width)
        {
            Rectangle rect;
            int widthSofar = 0;
            int maxWidth = 0;
            foreach (var row in _rows)
            {
                widthSofar = 0;
                foreach (var page in row)
                {
                    rect = page.GetDrawingRectangle(1);
                    // The right edge of the last page already includes every page before it in the
                    // row, so the value is overwritten rather than summed.
                    widthSofar = rect.Left + rect.Width;
                }
                if (maxWidth < widthSofar)
                {
                    maxWidth = widthSofar;
                }
            }
            width -= SystemInformation.VerticalScrollBarWidth;
            maxWidth += _padding;
            var zoom = (1.0d * width) / maxWidth;
            // Floors to hundredths and then takes one more hundredth off, so a ratio of 0.5284
            // becomes 0.51.
            zoom = Math.Floor(zoom * 100);
            zoom--;
            zoom = zoom / 100.0;
            return zoom;
        }

        /// <summary>
        /// Returns the shifted page rectangles in row-major order, the same order
        /// HoveredRectangleIndex counts in.
        /// </summary>
        public Rectangle[] GetPagesStretched(double zoomLevel)
        {
            var result = new List<Rectangle>();
            if (_rows == null)
            {
                return new Rectangle[0];
            }
            Rectangle rect = new Rectangle();
            foreach (var row in _rows)
            {
                foreach (var page in row)
                {
                    rect = page.GetDrawingRectangle(zoomLevel);
                    rect.Offset(0, _deltaY);
                    result.Add(rect);
                }
            }
            return result.ToArray();
        }

        public int HoveredRectangleIndex
        {
            // Finds the hovered page's row-major position by reference; -1 if nothing is hovered.
            get
            {
                if (_hovered == null)
                {
                    return -1;
                }
                else
                {
                    int index = 0;
                    foreach (var row in _rows)
                    {
                        foreach (var page in row)
                        {
                            if (_hovered == page)
                            {
                                return index;
                            }
                            index++;
                        }
                    }
                    return -1;
                }
            }
            // A value outside 0 to page count minus 1, including -1, matches no page and leaves
            // the current hover unchanged.
            set
            {
                int index = 0;
                foreach (var row in _rows)
                {
                    foreach (var page in row)
                    {
                        if (index == value)
                        {
                            _hovered = page;
                            return;
                        }
                        index++;
                    }
                }
            }
        }
        public bool IsClickFieldPlaceHolder(Point point, double zoomLevel, bool fillModeOn, out Widget widget)
        {
            // With no hover, page 0 is chosen and made the hovered page as a side effect.
            var hoverIndex = HoveredRectangleIndex;
            if (HoveredRectangleIndex == -1)
            {
                hoverIndex = 0;
                HoveredRectangleIndex = 0;
            }
            widget = null;
            // Looks up the item whose ItemIndex is one above the hover position, treating
            // ItemIndex as one-based, as GetHoveredPageNumber also does.
            GraphicItem currentGItem = GetGraphicItem(hoverIndex + 1);
            if (currentGItem != null)
            {
                if (currentGItem.Fields != null)
                {
                    // Ascending ZIndex is the reverse of paint order, so the first field hit is
                    // the one drawn on top.
                    var ordered = currentGItem.Fields.OrderBy(f => f.ZIndex).ToList();

                    for (int i = 0; i < currentGItem.Fields.Count; i++)
                    {
                        var field = ordered[i];
                        if (field.IsAnyWidgetImageClicked(point, zoomLevel, _hovered, out widget))
                        {
                            // Outside fill mode only extra-control widgets count; a plain widget
                            // hit is discarded and lower fields are still tested.
                            if (!widget.IsExtraControl && !fillModeOn)
                            {
                                widget = null;
                                continue;
                            }
                            // After a hit the field's ZIndex is updated and the list is stored
                            // re-sorted descending, the order DrawLayout paints in.
                            ZIndexSorter.UpdateZIndex(currentGItem.Fields, field, null);
                            currentGItem.Fields = currentGItem.Fields.OrderByDescending(f => f.ZIndex).ToList();
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public int GetHoveredPageNumber()
        {
            // Like IsClickFieldPlaceHolder, it falls back to the first page and makes it hovered.
            if (HoveredRectangleIndex == -1)
            {
                HoveredRectangleIndex = 0;
            }
            var zoombale = GetZoombable(HoveredRectangleIndex);
            // Converts the one-based ItemIndex to a zero-based page number.
            return ((GraphicItem)zoombale.Reference).ItemIndex - 1;

        }
        /// <summary>
        /// Returns the stored item at a row-major position; whole rows that cannot contain the
        /// position are skipped by their count, and an out-of-range or negative position yields
        /// null.
        /// </summary>
        public GraphicItem GetPage(int index)
        {
            int q = 0;
            foreach (var row in _rows)
            {
                if (q <= index && q + row.Count() > index)
                {
                    foreach (var page in row)
                    {
                        if (q == index)
                        {
                            return GetGraphicItem(((GraphicItem)page.Reference).ItemIndex);
                        }
                        q++;
                    }
                }
                else
                {
                    q += row.Count();
                }
            }
            return null;
        }
        /// <summary>
        /// Same walk as GetPage but returns the layout geometry rather than the stored item.
        /// </summary>
        public Zoomable GetZoombable(int index)
        {
            int q = 0;
            foreach (var row in _rows)
            {
                if (q <= index && q + row.Count() > index)
                {
                    foreach (var page in row)
                    {
                        if (q == index)
                        {
                            return page;
                            
                        }
                        q++;
                    }
                }
                else
                {
                    q += row.Count();
                }
            }
            return null;
        }

        /// <summary>
        /// Example with 3 columns, padding 15 and four 600x800 pages: the first row gets padding
        /// offsets X 15, 30, 45 at Y 15 with summed lefts 0, 600, 1200; the fourth page starts row
        /// two at X 15, Y 30, left 0, top 800.
        /// </summary>
        private void SetSizesAndGroupOnRows(GraphicItem[] gItems)
        {
            List<Zoomable> zRow = new List<Zoomable>();
            _rows = new List<List<Zoomable>>();
            _zoomablePages = new List<Zoomable>();
            _zoomablePageBorders = new List<Zoomable>();
            double currentX = 0;
            double currentY = 0;
            int currentColumn;
            int rowCount;
            int currentHeight = 0;
            double lastMaxLength = 0;

            for (int i = 0; i < gItems.Length; i++)
            {
                // The column index restarts every _columns items; rowCount is the number of rows
                // already closed, which is this page's row index.
                currentColumn = (i) % _columns;

                rowCount = _rows.Count();
                if (currentColumn == 0)
                {
                    zRow = new List<Zoomable>();
                }
                // Padding offsets grow with column and row index, while left and top carry the
                // unpadded sums of earlier widths and row heights.
                var zoombale = new Zoomable(_padding * (1 + currentColumn), _padding * (1 + rowCount), gItems[i].FullSize.Width, gItems[i].FullSize.Height, currentX, currentY);
                zoombale.Reference = gItems[i];
                _zoomablePages.Add(zoombale);
                _zoomablePageBorders.Add(zoombale);
                zRow.Add(zoombale);
                currentX += gItems[i].FullSize.Width;
                if (currentHeight < gItems[i].FullSize.Height)
                {
                    currentHeight = gItems[i].FullSize.Height;
                }
                // Closing a row records its width as a candidate for the grid width and resets X
                // for the next row.
                if ((i + 1) % _columns == 0)
                {
                    if (lastMaxLength < currentX)
                    {
                        lastMaxLength = currentX;
                    }
                    _rows.Add(zRow);
                    zRow = new List<Zoomable>();
                    // Each row moves Y down by the tallest page in that row.
                    currentY += currentHeight;
                    currentHeight = 0;
                    currentX = 0;
                }
            }
            // A partial last row is closed here, so with four pages and three columns the second
            // row holds one page and the total height becomes 1600.
            if (zRow.Count > 0)
            {
                _rows.Add(zRow);
                if (lastMaxLength < currentX)
                {
                    lastMaxLength = currentX;
                }
                currentY += currentHeight;
            }
            // For the example the grid is 1800 by 1600 with padding offsets 60 and 45: one padding
            // per column and row plus one more.
            _fullControlSize = new Zoomable(_padding * (1 + _columns), _padding * (1 + _rows.Count()), lastMaxLength, currentY, 0, 0);

        }
        /// <summary>
        /// Adds up zoomed page sizes per row plus one padding per gap, with each row's height set
        /// by its tallest page.
        /// </summary>
        Size CalculateSizeForZoom(double zoomLevel)
        {
            int width = 0;
            int height = 0;
            int rowWidth = 0;
            int rowHeight = 0;
            if (_rows == null)
            {
                return new Size(0, 0);
            }
            foreach (var row in _rows)
            {
                rowWidth = 0;
                rowHeight = 0;
                foreach (var page in row)
                {
                    var size = page.GetSizeForZoom(zoomLevel);
                    if (rowHeight < size.Height)
                    {
                        rowHeight = size.Height;
                    }
                    rowWidth += size.Width;
                }
                // A row of three pages 300 wide with padding 15 gives 900 plus 60, which is 960.
                rowWidth += _padding * (row.Count() + 1);
                if (width < rowWidth)
                {
                    width = rowWidth;
                }
                height += rowHeight;
            }
            height += _padding * (_rows.Count() + 1);
            return new Size(width, height);
        }
        GraphicItem GetGraphicItem(int itemIndex)
        {
            return _pages.TryGetGraphicItem(itemIndex);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~NFlowLayout()
        {
            Dispose(false);
        }

        /// <summary>
        /// The finalizer passes false, so nothing is released from the finalizer thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeRows();
                DisposePages();
            }
        }

        /// <summary>
        /// Disposes every item held as a Zoomable reference and clears the reference so it is not
        /// reached again.
        /// </summary>
        protected virtual void DisposeRows()
        {
            if (_rows != null)
            {
                for (int i = 0; i < _rows.Count(); i++)
                {
                    if (_rows[i] != null)
                    {
                        for (int j = 0; j < _rows[i].Count; j++)
                        {
                            if (_rows[i][j] != null)
                            {
                                Zoomable z = _rows[i][j];
                                if (z.Reference != null)
                                {
                                    GraphicItem g = (GraphicItem)z.Reference;
                                    g.Dispose();
                                    g = null;
                                    z.Reference = null;
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Images and fields held by the store are released by the store itself.
        /// </summary>
        protected virtual void DisposePages()
        {
            _pages.TryDisposePages();
        }

        #endregion
    }
}

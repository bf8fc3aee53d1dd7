/*
 * Lays page images out in a grid with a fixed number of columns and draws them at a zoom level.
 * SetData stores the page array and rebuilds rows of Zoomable objects, each holding its page's
 * unscaled offset and padding. Drawing, hit tests and page lookups then walk those rows in order,
 * so SetData has to run before them. The hovered slot is a flat index over the laid-out pages in
 * row order. A null page slot takes up a grid cell but gets no Zoomable. DisposeRows and
 * DisposePages are empty hooks that run before rows or pages are replaced and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.IO;

#pragma warning disable 1591
namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    ///     Layout with predefined number of columns.
    /// </summary>
    public class NSetLayout : ILayoutTemplate, IDisposable
    {
        #region CONSTS
        /// <summary>
        /// Gap in pixels around the pages: before each page in a row and after the last one, and
        /// above each row and below the last, as counted in GetSizeForZoom.
        /// </summary>
        private const int DEFAULT_PADDING = 15;
        #endregion

        #region FIELLDS
        public int DisplayCells
        {
            get { return _displayCells; }
            set {  _displayCells = value; }
        }

        public int Columns
        {
            get { return _columns; }
        }

        public int Cells
        {
            // This is grid capacity, not page count. With 7 pages in 3 columns the rows hold 3, 3
            // and 1 pages, so Cells is 3 × 3 = 9. A stored row whose slots were all null still
            // counts.
            get { return _columns * _rows.Count(); }
        }

        /// <summary>
        /// These defaults are overwritten by the constructor.
        /// </summary>
        private int _columns = 3;
        private int _displayCells = 1;

        private int _padding;
        /// <summary>
        /// The array last given to SetData. Null slots stay in it, and UpdatePageImage and
        /// SetDataFields index it directly.
        /// </summary>
        private GraphicItem[] _pages;
        /// <summary>
        /// Either null or one of the Zoomables in _rows. DrawLayout outlines it, and the click hit
        /// test runs only against it.
        /// </summary>
        private Zoomable _hovered;

        /// <summary>
        /// Both lists receive the same Zoomable objects in page order and are rebuilt on each
        /// SetData.
        /// </summary>
        private List<Zoomable> _zoomablePages;
        private List<Zoomable> _zoomablePageBorders;
        /// <summary>
        /// Zoomables grouped by grid row, in row order. Every index-based lookup counts through
        /// these lists.
        /// </summary>
        private List<List<Zoomable>> _rows; 
        #endregion
        
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="columns">Number of columns</param>
        /// <param name="padding">Padding</param>
        public NSetLayout(int columns,int defaultCells, int padding = DEFAULT_PADDING)
        {
            // Columns must be positive, since the row grouping takes the slot index modulo it.
            _displayCells = defaultCells;
            _columns = columns;
            _padding = padding;
        }

		#region PRIVATE HELPERS
        /// <summary>
        ///     Set size and positions for each item
        /// </summary>
        /// <param name="gItems"></param>
        private void SetSizesAndGroupOnRows(GraphicItem[] gItems)
        {
            List<Zoomable> zoomableRow = new List<Zoomable>();

            // Subclass cleanup of the previous rows runs before the lists are replaced.
            DisposeRows();
            this._rows = new List<List<Zoomable>>();

            _zoomablePages = new List<Zoomable>();
            _zoomablePageBorders = new List<Zoomable>();
            // tLeft and tTop add up unscaled page sizes. tLeft is the sum of the widths of earlier
            // pages in the row, and tTop is the sum of the tallest heights of earlier rows.
            double tLeft = 0, tTop = 0;
            int column, rowCount;
            int rowHeight = 0;
            for (int i = 0; i < gItems.Length; i++)
            {
                // The position within the current row, and the number of rows stored so far.
                column = i % _columns;
                rowCount = _rows.Count();
                if (column == 0)
                {
                    zoomableRow = new List<Zoomable>();
                }

                // A null slot still uses up its column, so the next page stays in its own grid
                // column, but it adds no Zoomable and no width.
                if (gItems[i] != null)
                {
                    // The padding offsets count grid cells, not pages. With padding 15, the page
                    // at 0-based column 2 and row 3 gets offsets 45 and 60.
                    Zoomable zoomableObject = new Zoomable(_padding * (1 + column), 
                        _padding * (1 + rowCount),
                        gItems[i].FullSize.Width, 
                        gItems[i].FullSize.Height, 
                        tLeft, 
                        tTop);
                    zoomableObject.Reference = gItems[i];

                    _zoomablePages.Add(zoomableObject);
                    _zoomablePageBorders.Add(zoomableObject);
                    zoomableRow.Add(zoomableObject);

                    tLeft += gItems[i].FullSize.Width;
                    if (rowHeight < gItems[i].FullSize.Height)
                    {
                        rowHeight = gItems[i].FullSize.Height;
                    }
                }

                // Closes a row after every _columns slots, even if all of them were null. That can
                // store an empty row list, which adds padding but no height.
                if ((i + 1) % this._columns == 0)
                {
                    tLeft = 0;
                    this._rows.Add(zoomableRow);
                    zoomableRow = new List<Zoomable>();
                    tTop += rowHeight;
                    rowHeight = 0;
                }
            }

            // A trailing partial row is stored only if it holds a page. With 3 columns and 8
            // slots, slots 6 and 7 both null leave just two rows.
            if (zoomableRow.Count > 0)
            {
                this._rows.Add(zoomableRow);
            }
        }

        /// <summary>
        /// Get scrollable window size for zoom level.
        /// </summary>
        /// <param name="zoomLevel"></param>
        /// <returns></returns>
        public Size GetSizeForZoom(double zoomLevel)
        {
            // Width is the widest row: its zoomed page widths plus padding. Height is the sum of
            // each row's tallest zoomed page, plus padding above each row and once below the last.
            int w = 0;
            int h = 0;

            int rowHeight = 0;
            int rowWidth = 0;

            // Before the first SetData there are no rows, so the scroll area is empty.
            if (this._rows == null)
            {
                return new Size(0, 0);
            }

            foreach (List<Zoomable> r in this._rows)
            {
                rowHeight = 0; rowWidth = 0;
                foreach (Zoomable z in r)
                {
                    Size it = z.GetSizeForZoom(zoomLevel);
                    if (rowHeight < it.Height)
                    {
                        rowHeight = it.Height;
                    }

                    rowWidth += it.Width;
                }

                // For example, a row of two 200-pixel-wide pages with padding 15 is 200 + 200 + 15
                // × 3 = 445 wide.
                rowWidth += _padding * (r.Count() + 1);
                if (w < rowWidth)
                {
                    w = rowWidth;
                }
                h += rowHeight;
            }

            h += _padding * (this._rows.Count() + 1);
            return new Size(w, h);
        }
        #endregion

        #region ILayoutTemplate IMPLEMENTATION

        /// <summary>
        /// Relies on the rows built by SetData. Each laid-out page gets its image scaled into its
        /// zoomed rectangle, then its fields, then a grey outline. The hovered page's 2-pixel aqua
        /// outline is drawn last, so other pages do not cover it.
        /// </summary>
        public void DrawLayout(Graphics g, double zoomLevel, Rectangle clientRectangle,  bool fillMode)
        {
            Rectangle drawRectangle; 
            GraphicItem gItem;
            
            foreach (List<Zoomable> r in this._rows)
            {
                foreach (Zoomable z in r)
                {
                    drawRectangle = z.GetDrawingRectangle(zoomLevel);
                    gItem = (GraphicItem) z.Reference;
                    // A page without an image still gets its outline.
                    if (gItem != null && gItem.Image != null)
                    {
                        g.DrawImage(gItem.Image, drawRectangle);

                        if (gItem.Fields != null)
                        {
                            // Fields are drawn from the highest ZIndex to the lowest, so the
                            // lowest ZIndex is painted last and shows on top.
                            var fList = gItem.Fields.OrderByDescending(f => f.ZIndex).ToList();
                            for (int i = 0; i < fList.Count; i++)
                            {
                                fList[i].DrawOnForm(g, zoomLevel, drawRectangle, z, fillMode);
                            }
                        }
                    }
                    gItem = null;

                    using (Pen pB = new Pen(Color.FromArgb(255, 107, 107, 107)))  
                    {
                        g.DrawRectangle(pB, drawRectangle);
                    }
                }
            }
            

            //draw hovered border
            if (this._hovered != null)
            {
                using (Pen p = new Pen(Color.Aqua, 2))
                {
                    g.DrawRectangle(p, _hovered.GetDrawingRectangle(zoomLevel));
                }
            }
        }

        public void SetData(GraphicItem[] pages, Control container)
        {
            // Subclass cleanup of the old pages runs before they are replaced; the rows are then
            // rebuilt from the new array, and the hovered slot is kept.
            int hovered = HoveredRectangleIndex;
            DisposePages();
            this._pages = pages;
            SetSizesAndGroupOnRows(pages);
            HoveredRectangleIndex = hovered;
        }

        public void SetDataFields(GraphicItem[] pages, Control container)
        {
            // Only field lists are copied; images and layout stay. pages must be at least as long
            // as the array given to SetData. A slot past the last page holds no page to take them.
            for (int i = 0; i < _pages.Length; i++)
            {
                if (pages[i]!= null && _pages[i] != null)
                {
                    _pages[i].Fields = pages[i].Fields;
                }
            }
        }

        public void UpdatePageImage(GraphicItem page)
        {
            // If no pages have been set yet, there is nothing to update.
            if (this._pages == null || this._pages.Count() < 1)
            {
                return;
            }

            for (int i = 0; i < this._pages.Length; i++)
            {
                // The page is matched by ItemIndex, not by position, and only the first match
                // changes. A page with no match is ignored.
                if (_pages[i]!= null && this._pages[i].ItemIndex == page.ItemIndex)
                {
                    // The layout keeps its own copy of the image rather than the caller's
                    // instance.
                    this._pages[i].Image = (Image)(page.Image.Clone());
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the zoom at which the widest row fits the width with room for a vertical scroll
        /// bar. The result is rounded down to hundredths, then lowered by one more hundredth.
        /// </summary>
        public double GetZoomForBestWidthFit(int width)
        {
            Rectangle rect;
            int rWidth = 0;
            int wBestFit = 0;
            foreach (List<Zoomable> r in _rows)
            {
                rWidth = 0;
                foreach (Zoomable z in r)
                {
                    // A row's extent is the right edge of its last Zoomable at zoom 1.0. One
                    // padding is added to the widest extent after the loop.
                    rect = z.GetDrawingRectangle(1.0);
                    rWidth = rect.Left + rect.Width;
                }
                if (wBestFit < rWidth)
                {
                    wBestFit = rWidth;
                }
            }

            width -= SystemInformation.VerticalScrollBarWidth;
            wBestFit += _padding;

            // For example, a width of 1000 with a 17-pixel scroll bar leaves 983, and a widest row
            // of 800 plus padding 15 is 815. 983 / 815 ≈ 1.206, which floors to 120; minus one
            // gives 119, so the zoom is 1.19.
            double zoom = (1.0 * width) / (1.0 * wBestFit);
            zoom = Math.Floor(zoom*100);
            zoom--;
            zoom /= 100.0;
            return zoom;
        }

        /// <summary>
        /// Returns each laid-out page's zoomed drawing rectangle in row order, so array positions
        /// match HoveredRectangleIndex and GetPage indexes. Null page slots have no entry.
        /// </summary>
        public Rectangle[] GetPagesStretched(double zoomLevel)
        {
            List<Rectangle> rList = new List<Rectangle>();

            if (this._rows == null)
            {
                return new Rectangle[0];
            }

            foreach (List<Zoomable> r in this._rows)
            {
                foreach (Zoomable z in r)
                {
                    rList.Add(z.GetDrawingRectangle(zoomLevel));
                }
            }

            return rList.ToArray();
        }

        /// <summary>
        /// Counts Zoomables across the rows in order, matching GetPage and GetZoombable. It is -1
        /// when nothing is hovered or when the hovered object is no longer in the rows, as happens
        /// after a rebuild that could not restore it.
        /// </summary>
        public int HoveredRectangleIndex
        {
            get
            {
                if (_hovered == null)
                {
                    return -1;
                }

                int index = 0;
                foreach (List<Zoomable> r in this._rows)
                {
                    foreach (Zoomable z in r)
                    {
                        if (_hovered == z)
                        {
                            return index;
                        }
                        
                        index++;
                    }
                }
                return -1;
            }
            // A value with no matching Zoomable, including -1 or anything past the last page,
            // leaves the previous hover as it was. SetData relies on this setter to move the hover
            // onto the rebuilt Zoomable at the same index.
            set
            {
                int index = 0;
                foreach (List<Zoomable> r in this._rows)
                {
                    foreach (Zoomable z in r)
                    {
                        if (index == value)
                        {
                            _hovered = z;
                            return;
                        }

                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests a click against the fields of the hovered page only, and selects the first
        /// page if nothing is hovered. Fields are tried from the lowest ZIndex up, and the first
        /// field whose widget image contains the point wins. The exception is when fill mode is off
        /// and the widget is not an extra control; then the search goes on. On a hit, the field's
        /// ZIndex is updated through ZIndexSorter and the page's list is re-sorted highest first,
        /// matching the draw order.
        /// </summary>
        public bool IsClickFieldPlaceHolder(Point point, double zoomLevel, bool fillModeOn, out Widget widget)
        {
            int pageIndex = HoveredRectangleIndex;
            if (HoveredRectangleIndex == -1)
            {
                pageIndex = 0;
                HoveredRectangleIndex = 0;
            }

            widget = null;
            // pageIndex counts laid-out pages, which skip null slots of _pages.
            GraphicItem page = GetPage(pageIndex);
            if (page != null && page.Fields != null)
            {
                var fList = page.Fields.OrderBy(f => f.ZIndex).ToList();

                for (int i = 0; i < page.Fields.Count; i++)
                {
                    IField field = fList[i];
                    //only form if clicked
                    if (field.IsAnyWidgetImageClicked(point, zoomLevel, _hovered, out widget))
                    {
                        if (!widget.IsExtraControl && !fillModeOn)
                        {
                            widget = null;
                            continue;
                        }

                        ZIndexSorter.UpdateZIndex(page.Fields, field, null);
                        page.Fields = page.Fields.OrderByDescending(f => f.ZIndex).ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        public int GetHoveredPageNumber()
        {
            if(_pages == null)
            {
                return 0;
            }

            if (HoveredRectangleIndex == -1)
            {
                HoveredRectangleIndex = 0;
            }
            // ItemIndex is 1-based, so the result is a 0-based page number. If nothing is hovered,
            // the first page becomes hovered; with no page laid out it is 0.
            GraphicItem page = GetPage(HoveredRectangleIndex);
            return page == null ? 0 : page.ItemIndex - 1;
        }

        /// <summary>
        /// Finds the page at a flat index by skipping whole rows whose range does not contain it.
        /// With rows of 3, 3 and 1, index 4 skips the first row (currInd becomes 3) and returns the
        /// second page of the second row. A negative or too large index returns null.
        /// </summary>
        public GraphicItem GetPage(int index)
        {
            int currInd = 0;
            foreach (List<Zoomable> r in this._rows)
            {
                if (currInd <= index && currInd + r.Count() >  index)
                {
                    foreach (Zoomable z in r)
                    {
                        if (currInd == index)
                        {
                            return (GraphicItem) z.Reference;
                        }

                        currInd++;
                    }
                }
                else
                {
                    currInd += r.Count();
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same walk as GetPage but returns the Zoomable itself instead of its page.
        /// </summary>
        public Zoomable GetZoombable(int index)
        {
            int currInd = 0;
            foreach (List<Zoomable> r in this._rows)
            {
                if (currInd <= index && currInd + r.Count() >  index)
                {
                    foreach (Zoomable z in r)
                    {
                        if (currInd == index)
                        {
                            return z;
                        }

                        currInd++;
                    }
                }
                else
                {
                    currInd += r.Count();
                }
            }
            return null;
        }
        #endregion

        #region IDISPOSABLE IMPLEMENTATION
        /// <summary>
        /// Follows the standard dispose pattern: the public Dispose runs the hooks and suppresses
        /// the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // use C# destructor syntax for finalization code.
        ~NSetLayout()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer passes false, so DisposeRows and DisposePages run only from Dispose().
            if (disposing)
            {
                DisposeRows();
                DisposePages();
                // Release managed resources.
            }
        }

        /// <summary>
        /// Empty in this class. An override runs before each row rebuild and on Dispose.
        /// </summary>
        protected virtual void DisposeRows()
        {
        }

        /// <summary>
        /// Empty in this class. An override runs in SetData before the page array is replaced, and
        /// on Dispose.
        /// </summary>
        protected virtual void DisposePages()
        {
        } 
        #endregion
    }
}
#pragma warning restore 1591

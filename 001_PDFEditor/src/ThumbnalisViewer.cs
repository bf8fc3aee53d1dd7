using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor
{
    /// <summary>
    /// The strip of page thumbnails in the left panel: one TileThumbnail per page, laid out from
    /// top to bottom under a vertical scroll bar. Thumbnails of the visible pages are loaded by the
    /// reader off the UI thread; each ThumbnailLoaded repaints the strip.
    /// </summary>
    public class ThumbnalisViewer : Control
    {
        /// <summary>
        /// Raised when the user clicks a page, not when SelectItem is set in code.
        /// </summary>
        public event EventHandler SelectItemChanged;

        private readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right };
        private readonly List<TileThumbnail> _tiles = new List<TileThumbnail>();
        private IFileReader _reader;
        private int _selectItem = -1;

        public ThumbnalisViewer()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            _scrollBar.ValueChanged += (s, e) => { LoadVisibleThumbnails(); Invalidate(); };
            Controls.Add(_scrollBar);
        }

        /// <summary>
        /// The selected page, zero-based; -1 for none.
        /// </summary>
        public int SelectItem
        {
            get { return _selectItem; }
            set
            {
                _selectItem = value;
                foreach (TileThumbnail tile in _tiles)
                    tile.SelectedItemIndex = value;
                Invalidate();
            }
        }

        public void SetGraphicReader(IFileReader reader)
        {
            if (_reader != null)
                _reader.ThumbnailLoaded -= reader_ThumbnailLoaded;
            _reader = reader;
            if (_reader != null)
                _reader.ThumbnailLoaded += reader_ThumbnailLoaded;
            ClearTiles();
            _scrollBar.Value = 0;
        }

        /// <summary>
        /// Builds one tile per page of the reader and loads the visible thumbnails.
        /// </summary>
        public void UpdateContent()
        {
            ClearTiles();
            int pageCount = _reader == null ? 0 : _reader.PageCount;
            for (int i = 0; i < pageCount; i++)
                _tiles.Add(new TileThumbnail { ContentItemIndex = i, SelectedItemIndex = _selectItem });
            LayoutTiles();
            LoadVisibleThumbnails();
            Invalidate();
        }

        /// <summary>
        /// Scrolls the least needed to show the page; an index past either end shows the nearest
        /// page.
        /// </summary>
        public void EnsureVisible(int index)
        {
            if (_tiles.Count == 0)
                return;
            Rectangle tile = _tiles[Math.Max(0, Math.Min(index, _tiles.Count - 1))].Rectangle;
            if (tile.Top < _scrollBar.Value)
                SetScroll(tile.Top);
            else if (tile.Bottom > _scrollBar.Value + ClientSize.Height)
                SetScroll(tile.Bottom - ClientSize.Height);
        }

        public ThumbnailViewerState GetState()
        {
            return new ThumbnailViewerState { Reader = _reader, SelectItem = _selectItem, ScrollOffset = _scrollBar.Value };
        }

        public void RestaureState(ThumbnailViewerState state)
        {
            SetGraphicReader(state.Reader);
            _selectItem = state.SelectItem;
            UpdateContent();
            SetScroll(state.ScrollOffset);
        }

        public void Clear()
        {
            SetGraphicReader(null);
            UpdateContent();
            SelectItem = -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.TranslateTransform(0, -_scrollBar.Value);
            foreach (TileThumbnail tile in _tiles)
            {
                Rectangle onScreen = tile.Rectangle;
                onScreen.Offset(0, -_scrollBar.Value);
                // Pages not loaded yet are drawn blank; ThumbnailLoaded repaints them.
                if (onScreen.IntersectsWith(e.ClipRectangle))
                    tile.Draw(e.Graphics, _reader, true);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point point = new Point(e.X, e.Y + _scrollBar.Value);
            TileThumbnail tile = _tiles.Find(t => t.Rectangle.Contains(point));
            if (tile == null)
                return;
            SelectItem = tile.ContentItemIndex;
            if (SelectItemChanged != null)
                SelectItemChanged(this, EventArgs.Empty);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            SetScroll(_scrollBar.Value - e.Delta / 120 * _scrollBar.SmallChange);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutTiles();
            LoadVisibleThumbnails();
        }

        private void LayoutTiles()
        {
            int top = 0;
            foreach (TileThumbnail tile in _tiles)
            {
                tile.TryFitContainer(ClientSize, new Size(_scrollBar.Width, 0));
                tile.SetTop(top);
                top += tile.Rectangle.Height;
            }
            _scrollBar.Maximum = Math.Max(0, top - 1);
            _scrollBar.LargeChange = Math.Max(1, ClientSize.Height);
            _scrollBar.SmallChange = _tiles.Count == 0 ? 1 : _tiles[0].Rectangle.Height / 2;
            SetScroll(_scrollBar.Value);
        }

        /// <summary>
        /// Keeps the offset between 0 and the last position that still fills the strip.
        /// </summary>
        private void SetScroll(int value)
        {
            _scrollBar.Value = Math.Max(0, Math.Min(value, _scrollBar.Maximum - _scrollBar.LargeChange + 1));
        }

        /// <summary>
        /// The reader loads synchronously and counts as busy while it does, so the load runs on a
        /// worker and is not started once the reader is closing.
        /// </summary>
        private void LoadVisibleThumbnails()
        {
            IFileReader reader = _reader;
            if (reader == null || reader.IsClosingAllThreads)
                return;
            List<TileThumbnail> visible = _tiles.FindAll(t => t.Rectangle.Bottom > _scrollBar.Value && t.Rectangle.Top < _scrollBar.Value + ClientSize.Height);
            if (visible.Count == 0 || visible.TrueForAll(t => reader.IsThumbnailAvailable(t.ContentItemIndex)))
                return;
            Task.Run(() => reader.LoadThumbnails(visible[0].ContentItemIndex, visible.Count));
        }

        private void reader_ThumbnailLoaded(object sender, EventArgs e)
        {
            if (IsHandleCreated)
                BeginInvoke((Action)Invalidate);
        }

        private void ClearTiles()
        {
            foreach (TileThumbnail tile in _tiles)
                tile.Dispose();
            _tiles.Clear();
        }
    }
}

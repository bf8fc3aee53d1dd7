/*
 * Holds the current page items behind one lock so several threads can read and change them.
 * GetData returns a copy of the array, but the items themselves are shared. SetData replaces the
 * array, and null becomes an empty array. The update methods change every entry whose ItemIndex
 * matches. TryDisposePages disposes all items and leaves the array empty.
 */
namespace PDFEditor.PDFViewer.MainView
{
    public class ThreadSafeGraphicItemArray
    {
        private GraphicItem[] _data;
        private object _lock = new object();


        public ThreadSafeGraphicItemArray()
        {
            _data = new GraphicItem[0];
        }

        public GraphicItem[] GetData()
        {
            lock (_lock)
            {
                // Only the array is copied; changes made through the returned items still reach
                // the stored ones.
                return (GraphicItem[])_data.Clone();
            }
        }
        public void SetData(GraphicItem[] data)
        {
            lock (_lock)
            {
                _data = data;
                if (_data == null)
                    _data = new GraphicItem[0];
            }
        }

        /// <summary>
        /// Swaps in the new image and marks it high-definition on every entry with the same
        /// ItemIndex; a null item does nothing.
        /// </summary>
        public void TryUpdatePageImage(GraphicItem item)
        {
            lock (_lock)
            {
                if (item == null)
                    return;
                for (int i = 0; i < _data.Length; i++)
                {
                    if (_data[i] != null && _data[i].ItemIndex == item.ItemIndex)
                    {
                        _data[i].Image = item.Image;
                        _data[i].IsHd = true;
                    }
                }
            }
        }

        public void TryUpdatePageFields(GraphicItem item)
        {
            lock (_lock)
            {
                if (item == null)
                    return;
                for (int i = 0; i < _data.Length; i++)
                {
                    if (_data[i] != null && _data[i].ItemIndex == item.ItemIndex)
                    {
                        _data[i].Fields = item.Fields;

                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored item itself, not a copy, so anything done with it happens outside the
        /// lock.
        /// </summary>
        public GraphicItem TryGetGraphicItem(int itemIndex)
        {
            lock (_lock)
            {
                for (int i = 0; i < _data.Length; i++)
                {
                    if (_data[i] != null && _data[i].ItemIndex == itemIndex)
                        return _data[i];
                }
                return null;
            }
        }
        public void TryDisposePages()
        {
            lock (_lock)
            {
                for (int i = 0; i < _data.Length; i++)
                {
                    if (_data[i] != null)
                        _data[i].Dispose();
                }
                _data = new GraphicItem[0];
            }
        }

    }
}

/*
 * Keeps a bounded number of GraphicItem copies keyed by int, evicting the least recently used ones
 * when the limit is exceeded. TryAddItem stores a clone stamped with the current time, TryGetItem
 * refreshes that stamp and returns another clone, and Shrink trims the oldest entries on overflow.
 * Adding, getting and Reset share one lock, and items removed by Shrink, Reset or Dispose are
 * disposed by the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace PDFEditor.PDFViewer.IO
{
    public class GraphicItemsCache: IDisposable
    {
        /// <summary>
        /// Shrink and Reset replace this dictionary wholesale and Dispose sets it to null, so every
        /// access reads the field afresh.
        /// </summary>
        private ConcurrentDictionary<int, CachedItem> _cache;
        private int _maxSize;
        private class CachedItem
        {
            public GraphicItem Item { get; set; }
            /// <summary>
            /// Holds DateTime.Now ticks from the add or the last hit; a larger value means more
            /// recently used, and such entries survive Shrink.
            /// </summary>
            public long TicksLastNeeded { get; set; }

        }
        public GraphicItemsCache(int maxSize)
        {
            _cache = new ConcurrentDictionary<int, CachedItem>();
            _maxSize = maxSize;
        }
        private object _lock = new object();
        public bool TryGetItem(int key, out GraphicItem item)
        {
            lock (_lock)
            {
                item = null;
                // A missing key and a null entry both report a miss, with item left null.
                if (!_cache.ContainsKey(key))
                    return false;
                if (_cache[key] == null)
                    return false;
                // Refreshing the stamp on every hit is what makes eviction least-recently-used
                // rather than oldest-added.
                _cache[key].TicksLastNeeded = DateTime.Now.Ticks;
                var loaded = _cache[key].Item.ItemIndex;
                // The caller gets a clone rather than the stored object, so disposing the returned
                // item leaves the cache intact.
                item = (GraphicItem)_cache[key].Item.Clone();
                
                return true;
            }
        }

        public bool TryAddItem(int key, GraphicItem item)
        {
            lock (_lock)
            {
                // Dispose sets _cache to null, so adds after disposal return false instead of
                // throwing.
                if (_cache == null)
                    return false;
                // An existing key is never overwritten: the call returns false and the caller
                // keeps ownership of its item.
                if (_cache.ContainsKey(key))
                    return false;
                if (item == null)
                    return false;
                var loaded = item.ItemIndex;
                var cachedItem = new CachedItem();
                // The cache stores its own clone, so the caller may dispose or change item after
                // adding it.
                cachedItem.Item = (GraphicItem)item.Clone();
                cachedItem.TicksLastNeeded = DateTime.Now.Ticks;
                _cache.AddOrUpdate(key, cachedItem, (k, v) => v);
                // With maxSize 10, the eleventh add triggers Shrink back to 10 entries; the new
                // item has the latest stamp and so is kept.
                if (_cache.Count > _maxSize)
                    Shrink();
                return true;
            }
        }

        private void Shrink()
        {
            var allCachedItems = _cache.Values.ToList();
            var newCache = allCachedItems.OrderByDescending(f => f.TicksLastNeeded).ToList();
            // The list is sorted newest first, so everything from index maxSize on is least
            // recently used: maxSize 3 with 4 items removes 1. The removed clones are the cache's
            // own, so they are disposed.
            foreach (var c in newCache.Skip(_maxSize))
                c.Item.Dispose();
            newCache.RemoveRange(_maxSize, newCache.Count - _maxSize); //remove the les used items
            var newLocalCache = new ConcurrentDictionary<int, CachedItem>();
            foreach (var c in newCache)
            {
                // Survivors are re-keyed by ItemIndex - 1 rather than by their original keys; for
                // example, an item with ItemIndex 5 ends up under key 4.
                newLocalCache.AddOrUpdate(c.Item.ItemIndex - 1, c, (k, v) => v);
            }
            this._cache = newLocalCache;
        }
        public void Reset()
        {
            lock (_lock)
            {
                CachedItem removedItem;
                // Each entry's item is disposed as it is removed, and the dictionary is then
                // replaced by an empty one.
                foreach (var k in this._cache.Keys)
                {
                    this._cache.TryRemove(k, out removedItem);
                    if (removedItem != null)
                    {
                        if (removedItem.Item != null)
                            removedItem.Item.Dispose();
                    }
                    removedItem = null;
                }
                this._cache = new ConcurrentDictionary<int, CachedItem>();
            }
        }
        #region Disposing
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalize
        /// </summary>
        ~GraphicItemsCache()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CachedItem removedItem;
                if (this._cache != null)
                {
                    // Same draining as Reset, but the field is left null afterwards, so later adds
                    // fail.
                    foreach (var k in this._cache.Keys)
                    {
                        this._cache.TryRemove(k, out removedItem);
                        if (removedItem != null)
                        {
                            if (removedItem.Item != null)
                                removedItem.Item.Dispose();
                        }
                        removedItem = null;
                    }
                    this._cache = null;
                }
            }
        }


        #endregion


    }
}

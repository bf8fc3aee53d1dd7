/*
 * Forwards every reader operation (page and thumbnail rendering, form field updates, signature,
 * watermark and text overlay edits, saving, printing and task and thread bookkeeping) to a
 * replaceable IFileReader held in _internalReader, and re-raises that reader's events as its own.
 * The members are virtual so subclasses can intercept individual calls before or instead of
 * forwarding them. The reader is attached through InternalReader, which moves the event
 * subscriptions from the old reader to the new one and disposes the old one. Nearly every member
 * dereferences the reader, so it must be assigned before use, and disposing the proxy disposes the
 * current reader.
 */
using System;
using System.Drawing;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;
using PDFEditor.PDFViewer.IO.PDFRead;
using System.Threading.Tasks;

namespace PDFEditor.PDFViewer.IO
{
    /// <summary>
    /// Proxy-Design-Pattern: Base-Class for the concrete proxy
    /// </summary>
    public class  FileProxyBase:IFileProxy
    {
        #region Concrete Proxy

        #region ThumbnailLoaded
        /// <summary>
        /// PageReadCompleted
        /// </summary>
        protected virtual void _concreteReader_PageReadCompleted(object sender ,PageReadCompletedEventArgs e)
        {
            // Passes the reader's original sender through unchanged, unlike the thumbnail and task
            // relays, which substitute the proxy as sender.
            this.FirePageReadCompleted(sender, e);
        }

        /// <summary>
        /// Fire PageReadCompleted
        /// </summary>
        protected void FirePageReadCompleted(object sender, PageReadCompletedEventArgs e)
        {
            // Protected so a subclass that overrides _concreteReader_PageReadCompleted can still
            // raise the event itself.
            if (this.PageReadCompleted != null)
                this.PageReadCompleted(sender, e);
        }


        /// <summary>
        /// ThumbnailLoaded
        /// </summary>
        protected void _concreteReader_ThumbnailLoaded(object sender, EventArgs e)
        {
            // The reader's sender and args are dropped, so listeners always see the proxy as
            // sender and EventArgs.Empty.
            this.FireThumbnailLoaded(this);
        }

        /// <summary>
        /// Fire ThumbnailLoaded
        /// </summary>
        protected void FireThumbnailLoaded(object sender)
        {
            if (this.ThumbnailLoaded != null)
                this.ThumbnailLoaded(sender, EventArgs.Empty);
        }
        #endregion
        #region IFileReader Member

        /// <summary>
        /// PageSize
        /// </summary>
        public virtual Size PageSize
        {
            // Like the other forwarding members below, this reads straight from the current
            // reader, so InternalReader must be set first.
            get { return this._internalReader.PageSize; }
        }

        /// <summary>
        /// Author
        /// </summary>
        public virtual string Author
        {
            get {  return this._internalReader.Author; }
        }

        /// <summary>
        /// Return the file-Name
        /// </summary>
        public virtual string FileName
        {
            get
            {
                return this._internalReader.FileName;
            }
        }

        /// <summary>
        /// Return the Page-Count
        /// </summary>
        public virtual int PageCount
        {
            get
            {
                return this._internalReader.PageCount;
            }
        }

        /// <summary>
        /// Return the thumbnail of the page
        /// </summary>
        public virtual GraphicItem GetThumbnail(int pageNumber)
        {
            return this._internalReader.GetThumbnail(pageNumber);
        }

        /// <summary>
        /// GetPageSizes
        /// </summary>
        public virtual GraphicItem[] GetPageSizes()
        {
            return this._internalReader.GetPageSizes();
        }

        /// <summary>
        /// Get a page
        /// </summary>
        public virtual GraphicItem GetPage(int pageNumber, bool fillForm)
        {
            return this._internalReader.GetPage(pageNumber, fillForm);
        }

        /// <summary>
        /// Check is thumbnails of the page are available
        /// </summary>
        public virtual bool IsThumbnailAvailable(int pageNumber)
        {
            return this._internalReader.IsThumbnailAvailable(pageNumber);
        }

        /// <summary>
        /// Load thumbnails
        /// </summary>
        public virtual void LoadThumbnails(int startPageNumber, int count)
        {
            this._internalReader.LoadThumbnails(startPageNumber, count);
        }

        /// <summary>
        /// Has form field
        /// </summary>
        public virtual bool HasForm
        {
            get { return this._internalReader.HasForm; }
        }

        /// <summary>
        /// Update field and widget value
        /// </summary>
        public virtual void UpdateFieldValue(int pageNumber, string name, int widgetIndex, object value)
        {
            this._internalReader.UpdateFieldValue(pageNumber, name, widgetIndex, value);
        }

        /// <summary>
        /// Save the file
        /// </summary>
        public virtual bool SaveToFile(string fileName)
        {
            // The boolean result comes from the reader; the proxy adds no saving logic of its own
            // and does not touch IsDirty.
            return this._internalReader.SaveToFile(fileName);
        }

        /// <summary>
        /// Add
        /// </summary>
        public virtual void AddSignature(int pageNumber, ImageOverlayValue signature)
        {
            this._internalReader.AddSignature(pageNumber, signature);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual void DeleteSignature(int pageNumber, ImageOverlayValue signature)
        {
            this._internalReader.DeleteSignature(pageNumber, signature);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual void UpdateSignature(int pageNumber, ImageOverlayValue signature)
        {
            this._internalReader.UpdateSignature(pageNumber, signature);
        }

        /// <summary>
        /// Return Printing Page
        /// </summary>
        public virtual GraphicItem GetPrintingPage(int pageNumber, int renderDPI)
        {
            return this._internalReader.GetPrintingPage(pageNumber, renderDPI);
        }

        /// <summary>
        /// Dirty
        /// </summary>
        public virtual bool IsDirty
        {
            get { return this._internalReader.IsDirty; }
            // The setter writes through, letting callers set or clear the reader's dirty flag, for
            // example after saving.
            set { this._internalReader.IsDirty = value; }
        }

        /// <summary>
        /// Add
        /// </summary>
        public virtual void AddWatermark(ImageOverlayValue watermark)
        {
            this._internalReader.AddWatermark(watermark);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual void DeleteWatermark(ImageOverlayValue watermark)
        {
            this._internalReader.DeleteWatermark(watermark);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual void UpdateWatermark(ImageOverlayValue watermark)
        {
            this._internalReader.UpdateWatermark(watermark);
        }

        /// <summary>
        /// TextOverlay
        /// </summary>
        public virtual void AddTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            this._internalReader.AddTextOverlay(pageNumber, textOverlay);
        }

        /// <summary>
        /// TextOverlay
        /// </summary>
        public virtual void DeleteTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            this._internalReader.DeleteTextOverlay(pageNumber, textOverlay);
        }

        /// <summary>
        /// TextOverlay
        /// </summary>
        public virtual void UpdateTextOverlay(int pageNumber, TextOverlayValue textOverlay)
        {
            this._internalReader.UpdateTextOverlay(pageNumber, textOverlay);
        }

        /// <summary>
        /// GetBetterPageImage
        /// </summary>
        public virtual void GetBetterPageImage(int pageNumber, bool fillForm)
        {
            this._internalReader.GetBetterPageImage(pageNumber, fillForm);
        }

        /// <summary>
        /// PageFields
        /// </summary>
        public virtual GraphicItem GetPageFields(int pageNumber)
        {
            return this._internalReader.GetPageFields(pageNumber);
        }
        /// <summary>
        /// This overload hands the caller's existing GraphicItem to the reader instead of getting a
        /// new one back.
        /// </summary>
        public virtual void GetPageFields(int pageNumber, GraphicItem page)
        {
            this._internalReader.GetPageFields(pageNumber, page);
        }
        /// <summary>
        /// ActiveThreads
        /// </summary>
        public int ActiveThreads
        {
            get
            {
                // This is the only member that tolerates a missing reader: it reports 0 active
                // threads instead of dereferencing null.
                if (this._internalReader != null)
                    return this._internalReader.ActiveThreads;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Increment
        /// </summary>
        public void IncrementActiveThreads()
        {
            // The count lives in the reader, so after InternalReader is replaced it reflects
            // whatever the new reader reports.
            this._internalReader.IncrementActiveThreads();
        }

        /// <summary>
        /// Decrement
        /// </summary>
        public void DecrementActiveThreads()
        {
            this._internalReader.DecrementActiveThreads();
        }

        #endregion

        #endregion

        #region ConcreteProxy

        /// <summary>
        /// ConcreteReader
        /// </summary>
        protected IFileReader _internalReader;
        /// <summary>
        /// The internal reader to read the concrete pdf
        /// </summary>
        public IFileReader InternalReader
        {
            get 
            {
                return this._internalReader;
            }
            set 
            {
                // On replacement, the old reader's four handlers are removed before it is
                // disposed, so nothing it raises while shutting down reaches this proxy's
                // listeners.
                if (this._internalReader != null)
                {
                    IFileReader _oldConcreteReader = _internalReader as IFileReader;
                    _oldConcreteReader.ThumbnailLoaded -= _concreteReader_ThumbnailLoaded;
                    _oldConcreteReader.PageReadCompleted -= _concreteReader_PageReadCompleted;

                    this._internalReader.TaskStarted -= _internalReader_TaskStarted;
                    this._internalReader.TaskStoped -= _internalReader_TaskStoped;

                    // The proxy owns the reader: replacing it disposes the previous one, so
                    // callers must not keep using an old reader after assigning a new one.
                    this._internalReader.Dispose();
                    this._internalReader = null;
                }
                this._internalReader = value;
                // The as-cast to the same interface yields the same reference; wiring the handlers
                // here makes the new reader's events bubble up through this proxy.
                IFileReader _concreteReader = _internalReader as IFileReader;
                _concreteReader.ThumbnailLoaded += _concreteReader_ThumbnailLoaded;
                _concreteReader.PageReadCompleted += _concreteReader_PageReadCompleted;

                this._internalReader.TaskStarted += _internalReader_TaskStarted;
                this._internalReader.TaskStoped += _internalReader_TaskStoped;
            }
        }

        void _internalReader_TaskStoped(object sender, TaskStopedEventArgs e)
        {
            // Re-raised with the proxy as sender and a fresh TaskStopedEventArgs, so any data in
            // the reader's e is not passed on.
            if (this.TaskStoped != null)
                this.TaskStoped(this, new TaskStopedEventArgs());
        }

        void _internalReader_TaskStarted(object sender, TaskStartedEventArgs e)
        {
            // Same relay as for TaskStoped: the proxy becomes the sender and the reader's
            // TaskStartedEventArgs are replaced by new empty ones.
            if (this.TaskStarted != null)
                this.TaskStarted(this, new TaskStartedEventArgs());
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The reader is released here, so the finalizer is suppressed because nothing is left
            // for it to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalize
        /// </summary>
        ~FileProxyBase()
        {
            // The finalizer passes false, which leaves _internalReader untouched because that
            // managed object may already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Nulling the field after disposal makes a second Dispose call a no-op and makes
            // ActiveThreads report 0.
            if(disposing)
                if (this._internalReader != null)
                {
                    this._internalReader.Dispose();
                    this._internalReader = null;
                }
        }


        /// <summary>
        /// Start a concurrent async task
        /// </summary>
        public void TaskStart(string description)
        {
            this._internalReader.TaskStart(description);
        }

        /// <summary>
        /// Stop a concurrent async task
        /// </summary>
        public void TaskStop(Task task)
        {
            this._internalReader.TaskStop(task);
        }

        /// <summary>
        /// Set to stop any active thread ...
        /// </summary>
        public bool IsClosingAllThreads
        {
            get
            {
                // The value is read from the reader on each call and not cached here, so it
                // follows the reader's state after CloseAllThreads.
                return this._internalReader.IsClosingAllThreads;
            }
        }

        /// <summary>
        /// Close all threads
        /// </summary>
        public void CloseAllThreads()
        {
            this._internalReader.CloseAllThreads();
        }

        /// <summary>
        /// Reset Printer
        /// </summary>
        public void ResetPrinter()
        {
            this._internalReader.ResetPrinter();
        }

        #region events
        /// <summary>
        /// ThumbnailLoaded
        /// </summary>
        public event EventHandler ThumbnailLoaded;

        /// <summary>
        /// Fire when the taskExecute has module result
        /// </summary>
        public event EventHandler<PageReadCompletedEventArgs> PageReadCompleted;

        /// <summary>
        /// Fire when the taskExecute have answer
        /// </summary>
        public event EventHandler<TaskStartedEventArgs> TaskStarted;

        /// <summary>
        /// Fire when the taskExecute have answer
        /// </summary>
        public event EventHandler<TaskStopedEventArgs> TaskStoped;
        #endregion

        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PDFEditor.CtrlOverrides;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.IO.PDFRead;
using PDFEditor.PDFViewer.UndoRedo;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Base view for a paged PDF document. Subclasses must override GetNewDefaultLayout, because
    /// the constructor calls it and the base version throws.
    /// </summary>
    public class PdfViewBase : Control, IPdfView, IUndoRedoDocument, IFillableDocument, IPagedDocument, IConfigurableDocumentView, IContainedDocumentView, IPdfDocumentView
    {
        private object _lock = new object();
        protected ILayoutTemplate _layoutTemplate;
        protected IFileReader _imageReader;
        protected Rectangle[] _dataRectagles;
        private StateManager _stateManager = new StateManager();
        protected Control _fieldControl;
        protected Widget _w;
        protected double _zoomLevel;
        protected bool _updateUI;
        private IContainer components;


        #region Undo - Redo implementation

        private object _stateOfCurrentlyActiveObject = null;

        public event EventHandler<StateChangedEvenArgs> StateChanged;

        /// <summary>
        /// Undo first settles the field being edited. If that field changed since it was activated
        /// or since its last recorded step, only that change is rolled back and the undo stack is
        /// not touched.
        /// </summary>
        public void Undo()
        {
            if (_w != null)
            {
                // user selected a control, but pressed "undo"
                // we need to rollback any changes to the active field

                if (_w.RootField.IsChanged(_stateOfCurrentlyActiveObject))
                {
                    // Restores the state captured in PDFView_MouseDown when the widget was
                    // activated, or at its last recorded step.
                    _w.RootField.SetCurrentState(_stateOfCurrentlyActiveObject);
                    // The widget is closed after the restore, so CloseWidget compares the restored
                    // state with the captured one when it records the change.
                    CloseWidget();

                    // we rolled back the state of the active control, so we re-read and stop here
                    ForceReReadFields();
                    return;
                }
                else
                    CloseWidget();
            }

            // The popped record decides the reverse action. Changes get their old state back,
            // creations are removed and deletions are restored.
            var sti = _stateManager.Undo();
            switch (sti.UserOperationType)
            {
                case EUserOperationType.ControlChanged:
                    HelperUndoRedoDocument.UpdateFieldWithStsate(this, sti, sti.OldState);
                    OnActivePageIndexChanged();
                    break;
                case EUserOperationType.ControlCreated:
                    HelperUndoRedoDocument.UndoControlCreated(this, sti);
                    break;
                case EUserOperationType.ControlDeleted:
                    HelperUndoRedoDocument.UndoControlDeleted(this, sti);
                    break;
                default:
                    return;

            }
        }

        /// <summary>
        /// Tells the page's followers (the page box, the thumbnails) that the highlighted page
        /// changed: by a click, or by an undo or redo that moved the view to the page of the field
        /// it put back.
        /// </summary>
        private void OnActivePageIndexChanged()
        {
            if (ActivePageIndexChanged != null)
                ActivePageIndexChanged(this, new ActivePageIndexEventArgs(HighlightedPageInSet));
        }

        public void Redo()
        {
            // Any edit in progress is dropped before redoing, so the redone state is not
            // overwritten by the open widget.
            if (_w != null)
            {
                // user selected a control, but pressed "redo"
                // we need to rollback any changes to the active field

                _w.RootField.SetCurrentState(_stateOfCurrentlyActiveObject);
                CloseWidget();
            }

            var sti = _stateManager.Redo();
            switch (sti.UserOperationType)
            {
                case EUserOperationType.ControlChanged:
                    // Redo applies NewState, where Undo applies OldState.
                    HelperUndoRedoDocument.UpdateFieldWithStsate(this, sti, sti.NewState);
                    OnActivePageIndexChanged();
                    break;
                case EUserOperationType.ControlCreated:
                    HelperUndoRedoDocument.RedoControlCreated(this, sti);
                    break;
                case EUserOperationType.ControlDeleted:
                    HelperUndoRedoDocument.RedoControlDeleted(this, sti);
                    break;
                default:
                    return;
            }
        }

        public void ClearUndoRedoState()
        {
            _stateManager.Reset();
        }

        public bool RedoAvailable { get { return _stateManager.RedoAvailable; } }
        public bool UndoAvailable { get { return _stateManager.UndoAvailable; } }


        public StateManager StateManager
        {
            get { return _stateManager; }
            set
            {
                _stateManager = value;
                // The new manager's events are forwarded through StateChanged, the same as the one
                // wired in the constructor.
                _stateManager.StateChanged += _stateManager_StateChanged;
            }
        }
        private void FireStateChanged(StateChangedEvenArgs e)
        {
            if (StateChanged != null)
                StateChanged(this, e);
        }
        private void _stateManager_StateChanged(object sender, StateChangedEvenArgs e)
        {
            FireStateChanged(e);
        }

        /// <summary>
        /// The new control is recorded against the page under the cursor, not CurrentPage.
        /// </summary>
        public void ExtraControlCreated(string ID)
        {
            HelperUndoRedoDocument.NotifyExtraControlCreated(this, ID, GetHoveredPageNumber());
        }

        #endregion


        public event EventHandler ActiveControlCreated;
        public event EventHandler ActiveControlDestroyed;

        /// <summary>
        /// Закрывает активный виджет
        /// </summary>
        public void CloseWidget()
        {
            if (_w == null)
                return;
            HelperFillableDocument.CloseWidget(this, _w, _fieldControl, PDFView_CheckedChanged);

            // This must run while _w is still set, because the record is built from the widget and
            // from the state captured when it was activated or at its last recorded step. The
            // recorded state is kept, so a delete that follows records the overlay as it is.
            HelperUndoRedoDocument.NotifyControlChanged(this, _w, ref _stateOfCurrentlyActiveObject, EUserOperationType.ControlChanged);

            _fieldControl = null;
            _w = null;

            if (ActiveControlDestroyed != null)
                ActiveControlDestroyed(this, EventArgs.Empty);

            // The page shows the fields read again when the editor opened, not the one it edited,
            // so they are read again to show the value just taken; a click that opens the field
            // again starts from it. They are drawn at once, as a field takes its place on the page
            // when drawn, so the click that closed the editor finds the field under it.
            ForceReReadFields();
            Update();
        }

        public void GetActiveControl(out Widget w, out Control fieldControl)
        {
            w = _w;
            fieldControl = _fieldControl;
        }

        /// <summary>
        /// Следующее положение новой формы заполнения.
        /// Реализация для формы размещения формы в линию.
        /// </summary>
        /// <param name="controlSize">Size of the control.</param>
        /// <returns></returns>
        public virtual Point GetNextAvailableLocation(Size controlSize, out bool isPageVisible)
        {
            // Places a new form in a line layout at the current zoom. isPageVisible reports
            // whether the target page is on screen.
            return HelperFillableDocument.GetNextAvailableLocation(this, _layoutTemplate, _zoomLevel, controlSize, out isPageVisible);
        }

        /// <summary>
        /// Флаг, сигнализирующий, что включен режим заполнения.
        /// </summary>
        public bool FillMode
        {
            get
            {
                return _fillMode;
            }
            set
            {
                // The old value is kept so the change handler runs only on a real switch, while
                // turning the mode off always closes the widget.
                var mode = _fillMode;
                _fillMode = value;
                if (!_fillMode)
                    CloseWidget();

                if (_fillMode != mode)
                    OnFillModeChanged();
            }
        }
        protected bool _fillMode = false;

        /// <summary>
        /// Клиенты могут переопределить действия по переключению режима заполнения
        /// </summary>
        protected virtual void OnFillModeChanged()
        {
            ForceReReadPageAndFields();
        }



        /// <summary>
        /// A click closes any open editor, moves the highlight to the clicked page, then tries to
        /// open an editor at the point.
        /// </summary>
        protected void PDFView_MouseDown(object sender, MouseEventArgs e)
        {
            var point = new Point(e.X, e.Y);

            //to make sure there are no old widgets under the cursor, we close the last one, if any.
            CloseWidget();


            HihglightActivePage(e);
            Invalidate();


            Widget outW;
            if (HelperFillableDocument.TryActivateControl(this, _layoutTemplate, ref _fieldControl, point, PDFView_CheckedChanged,
                                                      watermark_Modified, watermark_StateModified, watermark_Modified, t_Leave, out outW))
            {
                Controls.Add(_fieldControl);
                Invalidate();

                // update the property grid
                _w = outW;
                _fieldControl.Select();

                // записываем состояние контрола на момент активации
                _stateOfCurrentlyActiveObject = _w.RootField.GetCurrentState();

                if (ActiveControlCreated != null)
                    ActiveControlCreated(this, EventArgs.Empty);

                ForceReReadFields();
            }
            else
            {
                // Nothing could be activated at the point, so stale references are cleared before
                // re-reading fields.
                _fieldControl = null;
                _w = null;

                ForceReReadFields();
            }
        }

        /// <summary>
        /// Deletes the active overlay (watermark, signature or text). It does nothing unless both
        /// the editor control and the widget are set.
        /// </summary>
        public virtual void DeleteExtraControl(bool skipRedraw = false)
        {
            if (_fieldControl == null)
                return;

            if (_w == null)
                return;

            if (_w.RootField.FieldType == EFieldType.Watermark)
            {
                var imageReader = GetImageReader();
                // The value is read before CloseWidget, because CloseWidget sets _w to null.
                var value = (PDFEditor.PDFViewer.ImageOverlay.ImageOverlayValue)_w.RootField.Value;

                CloseWidget();

                // The deletion is recorded before the reader removes the overlay, using the
                // snapshot taken at activation or at the last recorded step, so undo can restore it.
                HelperUndoRedoDocument.NotifyExtraControlDeleted(this, _stateOfCurrentlyActiveObject, value.Id, GetHoveredPageNumber());

                imageReader.DeleteWatermark(value);

                ForceReReadFields(skipRedraw);
                // Set after the re-read so the next paint actually draws.
                _updateUI = true;
                if (!skipRedraw)
                    ForceRedraw();

                if (ActiveControlDestroyed != null)
                    ActiveControlDestroyed(this, EventArgs.Empty);


            }
            else if (_w.RootField.FieldType == EFieldType.Signature)
            {
                var imageReader = GetImageReader();
                var value = (PDFEditor.PDFViewer.ImageOverlay.ImageOverlayValue)_w.RootField.Value;

                CloseWidget();

                HelperUndoRedoDocument.NotifyExtraControlDeleted(this, _stateOfCurrentlyActiveObject, value.Id, GetHoveredPageNumber());

                // Signatures and text overlays are deleted by page number. Watermarks are deleted
                // by value only.
                imageReader.DeleteSignature(GetHoveredPageNumber(), value);

                ForceReReadFields(skipRedraw);
                _updateUI = true;
                if (!skipRedraw)
                    ForceRedraw();

                if (ActiveControlDestroyed != null)
                    ActiveControlDestroyed(this, EventArgs.Empty);

            }
            else if (_w.RootField.FieldType == EFieldType.TextOverlay)
            {
                var imageReader = GetImageReader();
                var value = (PDFEditor.PDFViewer.TextOverlay.TextOverlayValue)_w.RootField.Value;

                CloseWidget();

                HelperUndoRedoDocument.NotifyExtraControlDeleted(this, _stateOfCurrentlyActiveObject, value.Id, GetHoveredPageNumber());

                imageReader.DeleteTextOverlay(GetHoveredPageNumber(), value);

                ForceReReadFields(skipRedraw);
                _updateUI = true;
                if (!skipRedraw)
                    ForceRedraw();

                if (ActiveControlDestroyed != null)
                    ActiveControlDestroyed(this, EventArgs.Empty);

            }
        }

        /// <summary>
        /// Событие срабатывает на изменение значения - нужно для Undo/Redo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void watermark_StateModified(object sender, EventArgs e)
        {
            // Records each value change as a separate undo step, from the state the last step left.
            HelperUndoRedoDocument.NotifyControlChanged(this, _w, ref _stateOfCurrentlyActiveObject, EUserOperationType.ControlChanged);
        }




        protected void watermark_Modified(object sender, EventArgs e)
        {
        }

        //запускается при окончательной установке галки - для модели значений checkbox. 12.09
        protected void PDFView_CheckedChanged(object sender, EventArgs e)
        {
            ForceUpdateUI();

        }

        protected void t_Leave(object sender, EventArgs e)
        {
        }

        public event ActivePageChangedEventHandler ActivePageIndexChanged;


        /// <summary>
        /// Текущая страница. Смотрите также свойство HighlightedPageInSet, позволяющее
        /// получить страницу в текущей группе, которая выделена.
        /// </summary>
        /// <value>The index of the page.</value>
        public virtual int CurrentPage
        {
            // A null page number reads as -1.
            get { return _pageNumber ?? -1; }
            set
            {
                // Assigning the current value does nothing, so no reload happens.
                if (CurrentPage != value)
                {
                    // A negative value clears the page without closing the widget or reading data.
                    if (value < 0)
                        _pageNumber = null;
                    else
                    {
                        // The editor is closed before the page changes, so it never stays over a
                        // page that is no longer shown.
                        CloseWidget();
                        _pageNumber = value;
                        ReadData(value);
                    }
                }
            }
        }

        public int GetHoveredPageNumber()
        {
            return _layoutTemplate.GetHoveredPageNumber();
        }


        /// <summary>
        /// Устанавливает текущую страницу.
        /// </summary>
        /// <param name="pageNumber">Текущая страница.
        /// Для страниц, расположенных не начале группы страниц считываются страницы из этой группы,
        /// делая текущей ту, что задана параметром.</param>
        public virtual void SetHighlighedPage(int pageNumber)
        {
            //because it may be the same page number and will not recalculate the layout
            //ReadData should not use ReadLayout here
            CurrentPage = -1;
            ReadLayoutData(pageNumber);
            // Rounds down to the first page of the set. For example, with 4 visible slots, page 6
            // gives set start 4 and highlighted index 2.
            int currentPage = pageNumber - (pageNumber % VisiblePageSlots);
            //this will recalculate the layout back to NOT SINGLE-PAGE version
            CurrentPage = currentPage;

            //this will finally set the highlighted page
            HighlightedPageInSet = pageNumber - CurrentPage;

        }

        /// <summary>
        /// Gets the highlighed page.
        /// </summary>
        /// <returns></returns>
        public virtual int GetHighlighedPage()
        {
            return CurrentPage + HighlightedPageInSet;
        }

        public virtual int HighlightedPageInSet
        {
            get
            {
                // The index is relative to the first page of the current set.
                return _layoutTemplate.HoveredRectangleIndex;
            }
            set
            {
                _layoutTemplate.HoveredRectangleIndex = value;
            }
        }

        /// <summary>
        /// ViewTop
        /// </summary>
        public virtual void ViewTop()
        {
        }

        /// <summary>
        /// ViewPagePoint
        /// </summary>
        public virtual void ViewPagePoint(Point point)
        {
            //now for the hard part - moving scrollbars around

            var zg = _layoutTemplate.GetZoombable(_layoutTemplate.HoveredRectangleIndex);
            var rt = zg.GetDrawingRectangle(_zoomLevel);

            var x = 0 + rt.Left + point.X * _zoomLevel - Parent.ClientRectangle.Width / 2;
            var y = rt.Top + point.Y * _zoomLevel - Parent.ClientRectangle.Height / 2;

            ((Panel)Parent).AutoScrollPosition = new Point((int)x, (int)y);
        }

        public int PagesCount { get { return _PagesCount; } set { _PagesCount = value; } }
        protected int _PagesCount;

        /// <summary>
        /// Читает страницы в соответствии с шаблоном отображения. Используется для переключения страниц и масштабирования
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        protected virtual void ReadLayoutData(int pageNumber)
        {
        }

        /// <summary>
        /// Читает формы в страниц в зависимости от этого
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        protected virtual void ReadLayoutDataFields(int pageNumber)
        {
        }

        protected void ReadData(int pageNumber)
        {
            //read the layout itself
            ReadLayoutData(pageNumber);

            // Cleared so the next UpdateUI call triggers a repaint.
            _updateUI = false;
            OnNewPreferredSize(EventArgs.Empty);
        }

        /// <summary>
        /// Читает формы в страниц в зависимости от этого
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        protected void ReadDataFields(int pageNumber)
        {
            //read the layout itself
            ReadLayoutDataFields(pageNumber);

            _updateUI = false;
            OnNewPreferredSize(EventArgs.Empty);
        }

        /// <summary>
        /// To handle mouse click events to make the current page be highlihted
        /// 
        /// </summary>
        protected void HihglightActivePage(MouseEventArgs e)
        {
            // The hovered index is recomputed from the click. When rectangles overlap, the last
            // one that contains the point wins.
            var oldIndex = _layoutTemplate.HoveredRectangleIndex;
            var newIndex = oldIndex;

            _layoutTemplate.HoveredRectangleIndex = newIndex;
            _dataRectagles = _layoutTemplate.GetPagesStretched(_zoomLevel);

            for (var i = 0; i < _dataRectagles.Count(); i++)
            {
                if (_dataRectagles[i].Contains(new Point(e.X, e.Y)))
                {
                    newIndex = i;
                    _layoutTemplate.HoveredRectangleIndex = newIndex;
                }
            }

            // The event is raised only when the highlighted page actually changes.
            if (newIndex != oldIndex)
            {
                //no need to reread data, as the layout is the same
                //refreshing the windows is enough
                _updateUI = false;
                UpdateUI();

                OnActivePageIndexChanged();
            }
        }

        public virtual double ZoomLevel
        {
            get
            {
                return _zoomLevel;
            }
            set
            {
                // An equal value returns early, so no layout work or resize event happens.
                if (_zoomLevel == value)
                    return;

                // Rectangles are computed from the new zoom before the field is stored.
                _dataRectagles = _layoutTemplate.GetPagesStretched(value);
                _zoomLevel = value;

                //this is needed to redraw with no new loading
                _updateUI = false;

                OnNewPreferredSize(EventArgs.Empty);
            }
        }

        public virtual EDisplayMode DisplayMode
        {
            get
            {
                return _displayMode;
            }
            set
            {
                if (_displayMode != value)
                {
                    _displayMode = value;
                    // The layout is rebuilt for the new mode before the pages are read again. No
                    // reading happens when no page is set.
                    SetLayout();
                    if (_pageNumber.HasValue)
                        ReadData(_pageNumber.Value);
                }
            }
        }

        public double GetZoomForBestWidthFit(int width)
        {
            return _layoutTemplate.GetZoomForBestWidthFit(width);
        }

        /// <summary>
        /// Горизонтальная полоса прокрутки.
        /// </summary>
        public HScrollBar HorizontalScrollbar
        {
            get { return _horizontalScrollbar; }
            set { _horizontalScrollbar = value; }
        }
        HScrollBar _horizontalScrollbar;

        /// <summary>
        /// Вертикальная полоса прокрутки.
        /// </summary>
        public MyVerticalScrollbar VerticalScrollbar
        {
            get { return _verticalScrollbar; }
            set { _verticalScrollbar = value; }
        }
        MyVerticalScrollbar _verticalScrollbar;

        public event EventHandler NewPreferredSize;

        /// <returns>размер блока рельно как он выглядит при выбранном увеличении. 06.09</returns>
        public Size GetDesiredSize()
        {
            // Size of the whole layout at the current zoom. Listeners use it to size the scroll
            // area.
            return _layoutTemplate.GetSizeForZoom(_zoomLevel);
        }

        public void CopyObject(PdfViewBase source, EDisplayMode displayMode, Action copyEventsCallback)
        {
            // The source's open editor is closed first, so no pending edit is left attached to the
            // old view.
            source.CloseWidget();
            // The reader is shared, not copied. The source keeps its own subscription.
            SetImageReader(source._imageReader);
            _pageNumber = source._pageNumber;
            _PagesCount = source._PagesCount;
            Name = source.Name;
            Visible = source.Visible;
            _displayMode = displayMode;
            _zoomLevel = source._zoomLevel;
            _fillMode = source._fillMode;
            _verticalScrollbar = source._verticalScrollbar;
            _horizontalScrollbar = source._horizontalScrollbar;

            SetLayout();
            // Rectangles must be recomputed after SetLayout, because the new display mode can
            // change them.
            _dataRectagles = _layoutTemplate.GetPagesStretched(_zoomLevel);

            //this is needed to redraw with no new loading
            _updateUI = false;



            ////// copy events
            copyEventsCallback();
        }

        protected void PDFView_SizeChanged(object sender, EventArgs e)
        {
            // Page rectangles depend on the client size, so they are rebuilt on every resize.
            _dataRectagles = _layoutTemplate.GetPagesStretched(_zoomLevel);
        }

        /// <summary>
        /// Raises the NewPreferredSize event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnNewPreferredSize(EventArgs e)
        {
            if (NewPreferredSize != null)
            {
                NewPreferredSize(this, e);
            }
        }


        public virtual void SetImageReader(IFileReader imageReader)
        {
            // The old reader is unsubscribed first, so a reader swapped back in never raises the
            // handler twice.
            if (_imageReader != null)
                _imageReader.PageReadCompleted -= _imageReader_PageReadCompleted;
            _imageReader = imageReader;
            if (_imageReader != null)
                _imageReader.PageReadCompleted += _imageReader_PageReadCompleted;
        }

        /// <summary>
        /// Evidently, we need a delegate for "Invoke" to work with args
        /// updates: http://web.archive.org/web/20150505055908/http://msdn.microsoft.com/en-us/library/ms171728.aspx
        /// </summary>
        /// <param name="item"></param>
        private delegate void UpdatePageImageCallback(GraphicItem item);

        /// <summary>
        /// The reader can complete on a worker thread. Updates are marshalled to the UI thread, and
        /// a null page is ignored.
        /// </summary>
        protected void _imageReader_PageReadCompleted(object sender, PageReadCompletedEventArgs e)
        {
            if (e.Page == null)
                return;

            if (InvokeRequired)
            {
                var mi = new UpdatePageImageCallback(UpdatePageImage);

                // Any exception from Invoke is swallowed, and Invalidate still runs.
                try
                {
                    Invoke(mi, new object[] { e.Page });
                }
                catch
                {
                }
            }
            else
            {
                UpdatePageImage(e.Page);
            }

            Invalidate();
        }

        /// <summary>
        /// Forces the page and form re read.
        /// Used ONLY to refresh the view after some fields were sent from the server.
        /// </summary>
        public virtual void ForceReReadPageAndFields()
        {
            //this should do the trick - we re-read the page, which clears out all the forms, and the load them and finally update the UI
            ReadData(CurrentPage);
            // _updateUI is set after ReadData, which cleared it, so the redraw is not skipped.
            _updateUI = true;
            ForceRedraw();
        }

        public virtual void ForceReReadFields(bool skipRedraw = false)
        {
            //this should do the trick - we re-read the page, which clears out all the forms, and the load them and finally update the UI
            var scrollLocation = ((Panel)Parent).AutoScrollPosition;

            // Only fields are re-read here. The page layout is left as is.
            ReadDataFields(CurrentPage);
            _updateUI = true;
            if (!skipRedraw)
                ForceRedraw();

            ((Panel)Parent).AutoScrollPosition = scrollLocation;
            ((Panel)Parent).HorizontalScroll.Value = -scrollLocation.X;
            ((Panel)Parent).HorizontalScroll.Value = -scrollLocation.X;
            ((Panel)Parent).VerticalScroll.Value = -scrollLocation.Y;
            ((Panel)Parent).VerticalScroll.Value = -scrollLocation.Y;
        }

        public void ForceUpdateUI()
        {
            _updateUI = true;
            ForceRedraw();
        }

        public IFileReader GetImageReader()
        {
            return _imageReader;
        }

        public Control AsControl { get { return this; } }


        public int PageSlots
        {
            get
            {
                return _layoutTemplate.Cells;
            }
        }

        public int VisiblePageSlots
        {
            get
            {
                return _layoutTemplate.DisplayCells;
            }
        }

        /// <summary>
        /// Layout images are changed under _lock.
        /// </summary>
        private void UpdatePageImage(GraphicItem item)
        {
            lock (_lock)
            {
                _layoutTemplate.UpdatePageImage(item);
            }
        }

        /// <summary>
        /// Acts only when _updateUI is false, so it does not repeat a refresh. ForceUpdateUI always
        /// sets the flag.
        /// </summary>
        public void UpdateUI()
        {
            if (_updateUI)
                return;

            ForceUpdateUI();
        }



        public PdfViewBase()
        {
            InitializeComponent();

            _stateManager.StateChanged += _stateManager_StateChanged;

            DoubleBuffered = true;
            // ResizeRedraw together with double buffering repaints the whole control on resize
            // without flicker.
            SetStyle(ControlStyles.ResizeRedraw, true);

            _layoutTemplate = GetNewDefaultLayout();
            BackColor = Color.FromArgb(0xAD, 0xB4, 0xBC);
            MouseDown += PDFView_MouseDown;
            SizeChanged += PDFView_SizeChanged;
        }

        protected virtual ILayoutTemplate GetNewDefaultLayout()
        {
            throw new NotImplementedException();
        }

        protected virtual void SetLayout()
        {
        }

        protected int? _pageNumber = null;
        protected EDisplayMode _displayMode = EDisplayMode.SingleSet;

        protected void ForceRedraw()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Paints nothing until a read or refresh has set _updateUI.
            if (!_updateUI)
                return;
            _layoutTemplate.DrawLayout(pe.Graphics, _zoomLevel, ClientRectangle, FillMode);
        }

        /// <summary>
        /// Очищает все ресурсы, используемые <see cref="T:System.Windows.Forms.Control"/>.
        /// </summary>
        /// <param name="disposing">Значение true, чтобы освободить управляемые и неуправляемые ресурсы; значение false, чтобы освободить только неуправляемые ресурсы.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}

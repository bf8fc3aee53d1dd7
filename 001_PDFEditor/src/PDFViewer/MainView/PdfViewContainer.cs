/*
 * Hosts one PDF view control inside a scrolling panel, passes most calls straight through to it,
 * and re-raises its page, active-control and undo state events to outside listeners. The hosted
 * view is a PdfViewSet for set display modes and a PdfViewFlow otherwise. Setting DisplayMode
 * builds a fresh view of the right kind, copies the old one into it, and carries over its
 * StateManager and highlighted page. Layout is recomputed on every resize and whenever the view
 * asks for a new size. Set views rely on the panel's AutoScroll, while flow views use the custom
 * scrollbars and corner panel created here. The _ignoreSizeChange flag is raised while controls
 * are moved or swapped, so that painting and nested re-layout are skipped until the step is done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer.IO;
using PDFEditor.PDFViewer.UndoRedo;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.CtrlOverrides;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Panel that owns the current IPdfView in _pdfview and swaps it out when the display mode
    /// switches between set and flow layouts.
    /// </summary>
    public class PdfViewContainer : Panel, IPdfViewContainer
    {
        /// <summary>
        /// Raised for the hosted view's undo/redo state changes. Unlike the other relayed events,
        /// it keeps the view as sender rather than this container.
        /// </summary>
        public event EventHandler<StateChangedEvenArgs> StateChanged;
        #region Events
        /// <summary>
        /// Represents the method that will handle an event that is raised when the 
        /// page has been changed.
        /// </summary>
        public event ActivePageChangedEventHandler ActivePageIndexChanged;

        /// <summary>
        /// Raised when the active control has been created.
        /// </summary>
        public event EventHandler ActiveControlCreated;

        /// <summary>
        /// Raised when the active control has been destroyed.
        /// </summary>
        public event EventHandler ActiveControlDestroyed;
        #endregion

        #region Fields
        /// <summary>
        /// Last zoom requested through ZoomLevel. It is applied to the view only while best fit is
        /// off, and the ZoomLevel getter reads the view's zoom, not this field.
        /// </summary>
        protected double _zoomLevel = 1.0;
        /// <summary>
        /// When true, the zoom is recomputed from the panel width on every resize, and explicit
        /// zoom requests are stored but not applied.
        /// </summary>
        protected bool _bestFit;
        protected int _pagesCount;
        protected IFileReader _file;
        protected IPdfView _pdfview;
        protected HScrollBar _horizontalScrollbar;
        protected MyVerticalScrollbar _verticalScrollbar;
        protected Panel _scrollButton;
        /// <summary>
        /// Guard flag. While true, OnPaint draws nothing and UpdatePdfViewSizeAndLocation returns
        /// at once, so moving or swapping controls triggers no nested layout or paint.
        /// </summary>
        protected bool _ignoreSizeChange;
        protected ThumbnailViewerState _thumbnailViewerState;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfViewContainer" /> class.
        /// </summary>
        public PdfViewContainer()
        {
            // The components container must exist before AfterInitialize builds the view and
            // scrollbars.
            InitializeComponent();
            AfterInitialize();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfViewContainer"/> class with specified container.
        /// </summary>
        /// <param name="container"></param>
        public PdfViewContainer(System.ComponentModel.IContainer container)
        {
            // Registering with the designer container lets it dispose this panel together with its
            // other components.
            container.Add(this);
            InitializeComponent();
            AfterInitialize();
        }
        #endregion

        #region Event handlers
        private void _horizontalScrollbar_ValueChanged(object sender, EventArgs e)
        {
            // Scrolls the flow view by moving it left. For example, a scrollbar value of 120
            // places the view's left edge at -120.
            _pdfview.AsControl.Left = -_horizontalScrollbar.Value;
        }

        private void _pdfview_ActiveControlDestroyed(object sender, EventArgs e)
        {
            // Relayed with this container as sender, so listeners never see the inner view.
            if (ActiveControlDestroyed != null)
                ActiveControlDestroyed(this, EventArgs.Empty);
        }

        private void _pdfview_ActiveControlCreated(object sender, EventArgs e)
        {
            if (ActiveControlCreated != null)
                ActiveControlCreated(this, EventArgs.Empty);

        }

        private void _pdfview_ActivePageIndexChanged(object sender, ActivePageIndexEventArgs e)
        {
            if (ActivePageIndexChanged != null)
                ActivePageIndexChanged(this, e);
        }

        private void this_SizeChanged(object sender, EventArgs e)
        {
            if (_bestFit)
                _pdfview.ZoomLevel = _pdfview.GetZoomForBestWidthFit(Width - 1 - 2 * SystemInformation.VerticalScrollBarWidth);

            // Zoom is applied before layout so that the view's desired size already reflects the
            // new zoom.
            UpdatePdfViewSizeAndLocation();

            _pdfview.UpdateUI();

            // Pins the horizontal scrollbar to the bottom edge, leaving the bottom-right corner
            // free for the scroll button.
            _horizontalScrollbar.Left = 0;
            _horizontalScrollbar.Width = ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            _horizontalScrollbar.Top = ClientSize.Height - SystemInformation.HorizontalScrollBarHeight;

            // Pins the vertical scrollbar to the right edge, stopping above the horizontal
            // scrollbar's row.
            _verticalScrollbar.Top = 0;
            _verticalScrollbar.Height = ClientSize.Height - SystemInformation.HorizontalScrollBarHeight;
            _verticalScrollbar.Left = ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
        }

        private void pdfview_NewPreferredSize(object sender, EventArgs e)
        {
            // Raised by the view when its content size changes, for example after a zoom or page
            // change, so the panel re-centres and resizes it.
            UpdatePdfViewSizeAndLocation();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // Moves the panel's own vertical scroll position against the wheel delta. With Value
            // 200 and Delta 120 the result is 80. With Value 50 the result is -70, which is
            // clamped to Minimum.
            int val = VerticalScroll.Value;

            val -= e.Delta;

            // Keeps the range valid so the clamping below can never produce a value outside it.
            if (VerticalScroll.Maximum < VerticalScroll.Minimum)
                VerticalScroll.Maximum = VerticalScroll.Minimum;

            if (val < VerticalScroll.Minimum)
                val = VerticalScroll.Minimum;

            if (val > VerticalScroll.Maximum)
                val = VerticalScroll.Maximum;

            VerticalScroll.Value = val;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Skips painting while controls are being resized or swapped, which avoids flicker
            // from half-finished layouts.
            if (_ignoreSizeChange)
                return;

            base.OnPaint(e);
        }

        protected override Point ScrollToControl(Control activeControl)
        {
            // Returning the current display location means that focusing a child control, such as
            // the view or a field editor, does not make the panel jump to bring it into view.
            return DisplayRectangle.Location;
        }
        #endregion

        #region Properties, initialization
        /// <summary>
        /// The getter reports the view's actual zoom, which under best fit can differ from the last
        /// value set.
        /// </summary>
        public double ZoomLevel
        {
            get
            {
                return _pdfview.ZoomLevel;
            }
            set
            {
                _zoomLevel = value;
                if (_bestFit==false)
                    _pdfview.ZoomLevel = _zoomLevel;
            }
        }
        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        public EDisplayMode DisplayMode
        {
            get
            {
                return _pdfview.DisplayMode;
            }
            set
            {
                // Both flags are taken before any change is made, while _pdfview still holds the
                // old view.
                bool wasSetsView = IsSetView(_pdfview.DisplayMode);
                bool isSetsView = IsSetView(value);

                // Setting the mode always rebuilds the hosted view, even when the new mode is the
                // same kind as the old one.
                OnViewModeChanged(wasSetsView, isSetsView, value);

            }
        }

        /// <summary>
        /// Sets the image reader.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        public void SetImageReader(IFileReader fileReader)
        {
            // Initialisation order for a newly opened document: attach the reader, go to page 0,
            // take the page count, switch to single-set mode and reset the zoom, then refresh.
            // Setting the mode on _pdfview directly does not swap the view, unlike the DisplayMode
            // property of this class.
            _file = fileReader;
            _pdfview.SetImageReader(_file);
            _pdfview.CurrentPage = 0;
            _pdfview.PagesCount = _file.PageCount;
            _pagesCount = _file.PageCount;
            _pdfview.DisplayMode = EDisplayMode.SingleSet;
            if (_bestFit==false)
             _pdfview.ZoomLevel = 1.0;
            _pdfview.UpdateUI();
        }

        public int CurrentPage
        {
            get
            {
                return _pdfview.CurrentPage;
            }
            set
            {
                _pdfview.CurrentPage = value;
            }
        }

        public int HighlightedPageInSet
        {
            get
            {
                return _pdfview.HighlightedPageInSet;
            }
            set
            {
                _pdfview.HighlightedPageInSet = value;
            }
        }

        public IFileReader GetImageReader()
        {
            return _pdfview.GetImageReader();
        }
        public int PagesCount
        {
            get
            {
                return _pdfview.PagesCount;
            }
            set
            {
                _pdfview.PagesCount = value;
            }
        }

        public void ForceUpdateUI()
        {
            _pdfview.ForceUpdateUI();
        }
        #endregion

        #region Widget & access to fields
        public void CloseWidget()
        {
            // After the widget is closed, the fields are re-read so the page shows the committed
            // value, not the editor control.
            _pdfview.CloseWidget();
            ForceReReadFields(false);
        }

        public bool FillMode
        {
            get
            {
                return _pdfview.FillMode;
            }
            set
            {
                _pdfview.FillMode = value;
            }
        }
        /// <summary>
        /// Returns the widget and the actual Control whcih the PDF document uses to display this widget.
        /// If the widget does not have any graphical controls, the method must raeturn null for the control argument.
        /// </summary>
        /// <param name="w">Returns the current Widget .</param>
        /// <param name="fieldControl">Returns teh control uses to display s this widget.</param>
        public void GetActiveControl(out Widget w, out Control fieldControl)
        {
            _pdfview.GetActiveControl(out w, out fieldControl);
        }

        /// <summary>
        /// Removes all the extra controls we added for the PDF view form. These include
        /// the combo box for editing combo fields, the terxt box for editing text fields. Etc.
        /// </summary>
        /// <param name="skipRedraw"></param>.
        public void DeleteExtraControl(bool skipRedraw = false)
        {
            _pdfview.DeleteExtraControl(skipRedraw);
        }
        public void ForceReReadPageAndFields()
        {
            _pdfview.ForceReReadPageAndFields();
        }
        #endregion

        public int GetHoveredPageNumber()
        {
            return _pdfview.GetHoveredPageNumber();
        }

        public void ForceReReadFields(bool skipRedraw = false)
        {
            _pdfview.ForceReReadFields(skipRedraw);
        }

        #region IPdfViewport Members

        /// <summary>
        /// Descendants must returns itself.
        /// </summary> 
        public Control AsControl
        {
            get { return this; }
        }


        #endregion

        #region IPageable Members

        /// <summary>
        /// Page slots are owned by the hosted view. These members only forward to it.
        /// </summary>
        public int PageSlots
        {
            get
            {
                return _pdfview.PageSlots;
            }
        }

        public int VisiblePageSlots
        {
            get
            {
                return _pdfview.VisiblePageSlots;
            }
        }

        public void SetHighlighedPage(int pageNumber)
        {
            _pdfview.SetHighlighedPage(pageNumber);
        }

        public int GetHighlighedPage()
        {
            return _pdfview.GetHighlighedPage();
        }

        #endregion
        #region Private Common

        private void UpdatePdfViewSizeAndLocation()
        {
            // Does nothing while another layout step or view swap is under way.
            if (_ignoreSizeChange)
                return;

            bool isSetsView = IsSetView(_pdfview.DisplayMode);

            if (isSetsView)
                Sets_UpdatePdfViewSizeAndLocation();
            else
                Flows_UpdatePdfViewSizeAndLocation();
        }
        private void AfterInitialize()
        {
            // Set views scroll through AutoScroll, so it is turned on here. Double buffering
            // reduces flicker while pages are redrawn.
            this.BackColor = Color.FromArgb(173, 180, 188);
            this.AutoScroll = true;
            this.DoubleBuffered = true;
            this.Dock = DockStyle.Fill;

            // Every container starts in set mode. The view begins at 100×100 until the first
            // layout gives it its real size.
            _pdfview = GetNewPdfView();

            _pdfview.AsControl.Top = 0;
            _pdfview.AsControl.Left = 0;
            _pdfview.AsControl.Width = 100;
            _pdfview.AsControl.Height = 100;
            _pdfview.AsControl.Name = "pdfview1";
            _pdfview.AsControl.Visible = true;

            // Subscriptions made here are removed and added again by OnViewModeChanged and
            // SetEvents whenever the view is replaced.
            _pdfview.NewPreferredSize += pdfview_NewPreferredSize;
            this.SizeChanged += this_SizeChanged;

            _pdfview.ActivePageIndexChanged += _pdfview_ActivePageIndexChanged;
            _pdfview.ActiveControlCreated += _pdfview_ActiveControlCreated;
            _pdfview.ActiveControlDestroyed += _pdfview_ActiveControlDestroyed;
            _pdfview.StateChanged += _pdfview_StateChanged;
            _bestFit = false;
            this.Controls.Add(_pdfview.AsControl);

            // Both custom scrollbars start hidden. Only Flows_UpdatePdfViewSizeAndLocation shows
            // them, and the view receives references to them.
            _horizontalScrollbar = new HScrollBar();
            _horizontalScrollbar.Visible = false;
            _horizontalScrollbar.Name = "HorizontalScrollbar1";
            _horizontalScrollbar.ValueChanged += _horizontalScrollbar_ValueChanged;
            this.Controls.Add(_horizontalScrollbar);
            _pdfview.HorizontalScrollbar = _horizontalScrollbar;

            _verticalScrollbar = new MyVerticalScrollbar();
            _verticalScrollbar.Visible = false;
            _verticalScrollbar.Name = "VerticalScrollbar1";
            _verticalScrollbar.GotFocus += _verticalScrollbar_GotFocus;
            this.Controls.Add(_verticalScrollbar);
            _pdfview.VerticalScrollbar = _verticalScrollbar;

            // Filler square for the corner where the two custom scrollbars meet, sized from the
            // system scrollbar metrics.
            _scrollButton = new Panel();
            _scrollButton.Visible = false;
            _scrollButton.Width = SystemInformation.VerticalScrollBarWidth;
            _scrollButton.Height = SystemInformation.HorizontalScrollBarHeight;
            _scrollButton.Name = "ScrollButton1";
            this.Controls.Add(_scrollButton);
        }

        void _verticalScrollbar_GotFocus(object sender, EventArgs e)
        {
            // Focus is sent back to the view so keyboard input keeps reaching the document when
            // the scrollbar is clicked.
            _pdfview.AsControl.Focus();
        }

        #endregion

        #region Set/Flow specific

        /// <summary>
        /// Starting view, always a set view. OnViewModeChanged replaces it later.
        /// </summary>
        private IPdfView GetNewPdfView()
        {
            return new PdfViewSet();
        }

        /// <summary>
        /// Handed to CopyObject during each view swap. It re-subscribes the four relay events, but
        /// not StateChanged, which OnViewModeChanged attaches itself.
        /// </summary>
        private void SetEvents()
        {
            _pdfview.NewPreferredSize += pdfview_NewPreferredSize;
            _pdfview.ActivePageIndexChanged += _pdfview_ActivePageIndexChanged;
            _pdfview.ActiveControlCreated += _pdfview_ActiveControlCreated;
            _pdfview.ActiveControlDestroyed += _pdfview_ActiveControlDestroyed;
        }
        /// <summary>
        /// Replaces the hosted view with a new set or flow view. Handlers are detached from the old
        /// view so it no longer drives this container. Its geometry, highlighted page and
        /// StateManager are saved so that layout and undo history carry over.
        /// </summary>
        private void OnViewModeChanged(bool wasSetsView, bool isSetsView, EDisplayMode displayMode)
        {
            //store some state of current pdfview
            int highlightedPage = _pdfview.GetHighlighedPage();

            //unregister most events
            _pdfview.NewPreferredSize -= pdfview_NewPreferredSize;
            _pdfview.ActivePageIndexChanged -= _pdfview_ActivePageIndexChanged;
            _pdfview.ActiveControlCreated -= _pdfview_ActiveControlCreated;
            _pdfview.ActiveControlDestroyed -= _pdfview_ActiveControlDestroyed;

            //store some state of current pdfview
            int top = _pdfview.AsControl.Top;
            int left = _pdfview.AsControl.Left;
            int width = _pdfview.AsControl.Width;
            int height = _pdfview.AsControl.Height;

            //unregister undo/redo basic event
            _pdfview.StateChanged -= _pdfview_StateChanged;

            //keep StateManager (used for some specific kind of undo/redo) 
            var stateManager = _pdfview.StateManager;

            if (isSetsView)
            {
                // CopyObject takes the old view's data and the target mode, so the new view starts
                // from the old document state.
                PdfViewSet newview = new PdfViewSet();

                IPdfView oldview = _pdfview;
                _pdfview = newview;

                newview.CopyObject(oldview as PdfViewBase, displayMode, SetEvents);

                // Removing the old control can resize or repaint the panel, so layout is
                // suppressed until the new view is in place.
                _ignoreSizeChange = true;
                Controls.Remove(oldview.AsControl);
                // Releases the horizontal scrollbar a flow layout forced on (HScroll only changes
                // while AutoScroll is off), so the set view scrolls as it did before.
                HScroll = false;
                this.AutoScroll = true;

                // A set view returns to the old view's exact bounds, and the layout that follows
                // then re-centres it.
                _pdfview.AsControl.Top = top;
                _pdfview.AsControl.Left = left;
                _pdfview.AsControl.Width = width;
                _pdfview.AsControl.Height = height;
            }
            else
            {
                // A flow view uses the custom scrollbars, so the panel's automatic scrolling is
                // turned off.
                PdfViewFlow newview = new PdfViewFlow();

                IPdfView oldview = _pdfview;
                _pdfview = newview;

                newview.CopyObject(oldview as PdfViewBase, displayMode, SetEvents);

                _ignoreSizeChange = true;
                Controls.Remove(oldview.AsControl);
                this.AutoScroll = false;
                VScroll = false;
                HScroll = true;

                // The flow view fills the client area, minus room for one vertical and one
                // horizontal scrollbar.
                _pdfview.AsControl.Top = 0;
                _pdfview.AsControl.Left = 0;
                _pdfview.AsControl.Width = ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth;
                _pdfview.AsControl.Height = ClientRectangle.Height - SystemInformation.HorizontalScrollBarHeight;
            }
            // The flag is cleared before the new view is added, so adding it can trigger normal
            // layout.
            _ignoreSizeChange = false;
            this.Controls.Add(_pdfview.AsControl);

            //now add some of the events again
            _pdfview.StateManager = stateManager;
            // Reattaching the saved StateManager before subscribing means undo and redo continue
            // over the history recorded by the previous view.
            _pdfview.StateChanged += _pdfview_StateChanged;
            if (!isSetsView)
            {
                ((PdfViewFlow)_pdfview).SetScrolls();
                _pdfview.AsControl.Focus();
            }

            // Runs the layout that matches the new view kind now that the view is a child of the
            // panel.
            UpdatePdfViewSizeAndLocation();
            


            //Update State
            if (highlightedPage < 0)
                highlightedPage = 0;
            // A negative highlighted page, such as -1 when nothing was highlighted, is clamped to
            // page 0 before it is restored.
            _pdfview.SetHighlighedPage(highlightedPage);
            // In set mode the panel takes focus, which it needs to scroll with the wheel. The flow
            // view takes focus itself.
            if (isSetsView)
                Focus();
            else
                _pdfview.AsControl.Focus();
        }

        #endregion

        #region check for undo redo process
        /// <inheritDoc />
        public bool RedoAvailable
        {
            get
            {
                return _pdfview.RedoAvailable;
            }
        }

        /// <inheritDoc />
        public bool UndoAvailable
        {
            get
            {
                return _pdfview.UndoAvailable;
            }
        }

        public void ClearUndoRedoState()
        {
            _pdfview.ClearUndoRedoState();
        }


        #region EVENTS HANDLER

        /// <summary>
        /// Forwards the view's undo/redo notification. OnViewModeChanged reattaches this handler to
        /// each new view.
        /// </summary>
        private void _pdfview_StateChanged(object sender, StateChangedEvenArgs e)
        {
            FireStateChanged(sender, e);
        }

        private void FireStateChanged(object sender, StateChangedEvenArgs e)
        {
            // Copying the delegate to a local first means that a listener unsubscribing between
            // the null check and the call cannot cause a null invocation.
            var handler = this.StateChanged;
            if (handler != null)
                handler(sender, e);

        }

        #endregion
        /// <inheritDoc />

        public void Undo()
        {
            // Undo and redo act on whichever view is hosted. Their history persists across view
            // swaps through the shared StateManager.
            _pdfview.Undo();
        }

        /// <inheritDoc />
        public void Redo()
        {
            _pdfview.Redo();
        }

        #endregion

        #region Extra controls
        public void ExtraControlCreated(string ID)
        {
            _pdfview.ExtraControlCreated(ID);
        }
        #endregion

        #region Some helpers
        /// <summary>
        /// Only the three set modes count as set views. Every other EDisplayMode value selects the
        /// flow layout.
        /// </summary>
        private bool IsSetView(EDisplayMode mode)
        {
            return
                mode == EDisplayMode.SingleSet ||
                mode == EDisplayMode.TwinSet ||
                mode == EDisplayMode.NSet;

        }
        /// <summary>
        /// Specific to Flows
        /// </summary>
        private void Flows_UpdatePdfViewSizeAndLocation()
        {
            // some private varialbes to simplify the code:
            Size clientSize = this.ClientSize;

            // Set for the whole method so that moving and resizing the view below does not
            // re-enter layout or repaint.
            _ignoreSizeChange = true; // temporary fix to remove extra page paints(switch to draw/text mode in bb2006 sample)

            // Flow mode always shows the custom vertical scrollbar and the corner button. The
            // horizontal scrollbar is shown only on overflow.
            _verticalScrollbar.Visible = true;
            _scrollButton.Visible = true;

            // get nitially desired size
            Size desiredSize = _pdfview.GetDesiredSize();

            // The view (pdf page) is smaller than the available area
            // and needs to be shifted to the center
            int finalLeft;
            // Centres the view in the width left after one scrollbar thickness. For a client width
            // of 1000, a thickness of 17 and a desired width of 600, the left edge is (1000 - 17 -
            // 600) / 2 = 191.
            if (desiredSize.Width <= clientSize.Width - SystemInformation.HorizontalScrollBarHeight)
            {
                // shift horizontal location
                finalLeft = (clientSize.Width - SystemInformation.HorizontalScrollBarHeight - desiredSize.Width) / 2;
            }
            else
            {
                finalLeft = 0;
            }
            int finalWidth = desiredSize.Width;
            // The horizontal scrollbar is needed only when the view is wider than the width used
            // for centring above.
            bool hScrollVisible = finalWidth > this.ClientSize.Width - SystemInformation.HorizontalScrollBarHeight;
            // When the horizontal scrollbar is shown, its thickness is taken off the height
            // available for the view.
            int visibleHeight = ClientRectangle.Height - (hScrollVisible ? SystemInformation.VerticalScrollBarWidth : 0);

            // Adding LargeChange is needed because a ScrollBar's user-reachable value stops at
            // Maximum - LargeChange + 1. With width 1200, client 1000, bar 17 and LargeChange 10,
            // the result is 227.
            int desiredHScrollMax = finalWidth - ClientSize.Width + SystemInformation.VerticalScrollBarWidth + _horizontalScrollbar.LargeChange;

            //locate scrollbutton
            _scrollButton.Location = new Point(ClientSize.Width - _scrollButton.Width, ClientSize.Height - _scrollButton.Height);
            _scrollButton.BackColor = Color.White;

            // A short page is centred vertically. A tall page is clipped to the visible height and
            // starts at the top.
            if (visibleHeight > desiredSize.Height) // page smaller than visible area
            {
                _pdfview.AsControl.Size = new Size(finalWidth, desiredSize.Height);
                _pdfview.AsControl.Top = (visibleHeight - desiredSize.Height) / 2;
            }
            else
            {
                _pdfview.AsControl.Size = new Size(finalWidth, visibleHeight);
                _pdfview.AsControl.Top = 0;
            }

            // scrollbar
            _horizontalScrollbar.Visible = hScrollVisible;
            if (hScrollVisible)
            {
                _horizontalScrollbar.Maximum = desiredHScrollMax * _horizontalScrollbar.SmallChange;

            }
            else
            {
                // Resetting the value fires ValueChanged, which sets Left to 0, so finalLeft must
                // be applied afterwards.
                _horizontalScrollbar.Value = 0;
            }
            // Applied last so that no earlier scrollbar change overwrites the centred position.
            _pdfview.AsControl.Left = finalLeft;

            _ignoreSizeChange = false;

            this.Invalidate();
        }

        /// <summary>
        /// Specific to Set
        /// </summary>
        private void Sets_UpdatePdfViewSizeAndLocation()
        {
            // Set views scroll through the panel's AutoScroll, so all the custom scrolling
            // controls are hidden.
            _horizontalScrollbar.Visible = false;
            _verticalScrollbar.Visible = false;
            _scrollButton.Visible = false;

            int finalLeft, finalTop;
            Size desiredSize = _pdfview.GetDesiredSize();

            // Centring uses the panel's full Height and Width. A view larger than the panel is
            // placed at 0, and AutoScroll then covers the overflow. With Height 800 and a desired
            // height of 600, the top is 100.
            finalTop = desiredSize.Height > Height ? 0 : (Height - desiredSize.Height) / 2;
            finalLeft = desiredSize.Width > Width ? 0 : (Width - desiredSize.Width) / 2;

            _ignoreSizeChange = true;

            // Saved before the view moves, because resizing the child can reset the panel's scroll
            // position.
            Point autoScroll = AutoScrollPosition;

            // Order is very important!
            _pdfview.AsControl.Visible = false;
            _pdfview.AsControl.Size = desiredSize;
            _pdfview.AsControl.Top = finalTop;
            _pdfview.AsControl.Left = finalLeft;
            _pdfview.AsControl.Visible = true;

            // AutoScrollPosition reads back negative offsets but must be set with positive ones,
            // hence Math.Abs. Y is restored from before the resize, and X is taken from the
            // position after it.
            AutoScrollPosition = new Point(Math.Abs(AutoScrollPosition.X), Math.Abs(autoScroll.Y));
            _ignoreSizeChange = false;
            this.Invalidate();
        }
        #endregion

        #region IFlowsDocument Members

        public void ViewTop()
        {
            bool isSetsView = IsSetView(_pdfview.DisplayMode);

            // Only set views scroll back to the top here. In flow mode this call does nothing.
            if (isSetsView)
                this.VerticalScroll.Value = 0;
        }

        public void ViewPagePoint(Point point)
        {
            bool isSetsView = IsSetView(_pdfview.DisplayMode);
            // Both branches make the same call, so the view handles the point whatever the mode.
            if (isSetsView)
            {
                _pdfview.ViewPagePoint(point);
            }
            else
            {
                _pdfview.ViewPagePoint(point);
            }
        }

        #endregion

        #region IFlowsContainer Members

        public Point GetNextAvailableLocation(Size controlSize, out bool isPageVisible)
        {
            bool isSetsView = IsSetView(_pdfview.DisplayMode);
            if (isSetsView)
            {
                // Both branches forward to the hosted view, which also sets isPageVisible.
                return _pdfview.GetNextAvailableLocation(controlSize, out isPageVisible);
            }
            else
            {
                return _pdfview.GetNextAvailableLocation(controlSize, out isPageVisible);
            }
        }

        #endregion

        #region IFlowsDocument Members


        public double GetZoomForBestWidthFit(int width)
        {
            return _pdfview.GetZoomForBestWidthFit(width);
        }

        #endregion
        #region IConfigurableDocumentView Members

        public ThumbnailViewerState ThumbnailViewerState
        {
            get
            {
                // Kept only on this container and never passed to the hosted view, so it is
                // unaffected by view swaps.
                return _thumbnailViewerState;
            }
            set
            {
                _thumbnailViewerState = value;
            }
        }

        public StateManager StateManager
        {
            get
            {
                // Read from and written to the current view. OnViewModeChanged moves it onto each
                // new view so undo history is kept.
                return _pdfview.StateManager;
            }
            set
            {
                _pdfview.StateManager = value;
            }
        }

        #endregion

        #region Designer
            
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // Only the designer components container is disposed here. Child controls are disposed
            // by the base Panel.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

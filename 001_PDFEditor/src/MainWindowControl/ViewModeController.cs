/*
 * Keeps four ribbon buttons and four plain buttons in step with the page layout of the PDF view in
 * _pdfView. Both sets share four click handlers, each mapped to one EDisplayMode. SetDisplayMode
 * applies the mode, refits the zoom to the view's width and refreshes both the view and the zoom
 * controller. SetViewportStyle mirrors the current mode back onto the buttons, and UpdateUI
 * enables or disables them depending on whether a view is open.
 */
using System;
using System.Diagnostics;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.PDFViewer;
using System.Windows.Forms;

namespace PDFEditor.MainWindowControl
{
    public class ViewModeController : ControllerBase
    {
        Button btnShowOnly1Page;
        Button btnShow1Column;        
        Button btnShowOnly2Pages;
        Button btnShow2Columns;
        MyRibbonButton rbShowOnly1Page;
        MyRibbonButton rbShow1Column;
        MyRibbonButton rbShowOnly2Pages;
        MyRibbonButton rbShow2Columns;
        /// <summary>
        /// Refreshed after each mode change so its controls show the zoom set here.
        /// </summary>
        IController _zoomController;
        /// <summary>
        /// Its Image is set to the image of the current mode's ribbon button.
        /// </summary>
        RibbonPanel rbPanelViewDocView;

        public ViewModeController(MyRibbonButton rbShowOnly1Page, MyRibbonButton rbShow1Column, MyRibbonButton rbShowOnly2Pages, MyRibbonButton rbShow2Columns,
                                  Button btnShowOnly1Page, Button btnShow1Column, Button btnShowOnly2Pages, Button btnShow2Columns,
                                  IController zoomController, RibbonPanel rbPanelViewDocView)
        {
            this.rbShowOnly1Page = rbShowOnly1Page;
            this.rbShow1Column = rbShow1Column;
            this.rbShowOnly2Pages = rbShowOnly2Pages;
            this.rbShow2Columns = rbShow2Columns;
            this.btnShowOnly1Page = btnShowOnly1Page;
            this.btnShow1Column = btnShow1Column;
            this.btnShowOnly2Pages = btnShowOnly2Pages;
            this.btnShow2Columns = btnShow2Columns;
            this.rbPanelViewDocView = rbPanelViewDocView;
            this._zoomController = zoomController;
            
            // Ribbon and plain buttons for the same mode share a handler, so both routes run the
            // same code.
            this.rbShowOnly1Page.Click += new EventHandler(ShowOnlyOnePage_Click);
            this.rbShowOnly2Pages.Click += new EventHandler(ShowOnly2Pages_Click);
            this.rbShow1Column.Click += new EventHandler(ShowOneColumn_Click);
            this.rbShow2Columns.Click += new EventHandler(Show2Columns_Click);
            this.btnShowOnly2Pages.Click += new EventHandler(ShowOnly2Pages_Click);
            this.btnShow2Columns.Click += new EventHandler(Show2Columns_Click);
            this.btnShow1Column.Click += new EventHandler(ShowOneColumn_Click);
            this.btnShowOnly1Page.Click += new EventHandler(ShowOnlyOnePage_Click);
        }

        void ShowOnlyOnePage_Click(object sender, EventArgs e)
        {
            // "Only 1 page" maps to SingleSet; one column is SingleFlow, two columns TwinFlow and
            // "only 2 pages" TwinSet.
            SetDisplayMode(EDisplayMode.SingleSet);            
        }

        void ShowOneColumn_Click(object sender, EventArgs e)
        {
            SetDisplayMode(EDisplayMode.SingleFlow);
        }

        void Show2Columns_Click(object sender, EventArgs e)
        {
            SetDisplayMode(EDisplayMode.TwinFlow);
        }

        void ShowOnly2Pages_Click(object sender, EventArgs e)
        {
            SetDisplayMode(EDisplayMode.TwinSet);            
        }

        /// <summary>
        /// Does nothing without an open view. The mode is set first, so the width fit below is
        /// computed with the new mode in place. The zoom is applied before the highlighted page is
        /// set again.
        /// </summary>
        private void SetDisplayMode(EDisplayMode displayMode)
        {
            IPdfViewContainer pdfView = _pdfView;
            if (pdfView != null)
            {
                pdfView.DisplayMode = displayMode;
                SetViewportStyle(pdfView);

                //Adjust zoom to best fit
                double zoomForBestWidthFit = pdfView.GetZoomForBestWidthFit(pdfView.AsControl.ClientRectangle.Width);

                pdfView.ZoomLevel = zoomForBestWidthFit;
                // The page is put in sight again at the new zoom, as the page box puts it.
                pdfView.SetHighlighedPage(pdfView.GetHighlighedPage());
                pdfView.ForceUpdateUI();
                // The zoom changed here rather than through ZoomController, so its slider and text
                // must be refreshed explicitly.
                _zoomController.UpdateUI();
            }
        }

        /// <summary>
        /// For each of the four button modes, exactly one ribbon button is checked and its plain
        /// button drawn Standard, while the other three are Flat.
        /// </summary>
        private void SetViewportStyle(IPdfViewContainer pdfView)
        {
            // No view: nothing checked, all plain buttons flat, and the panel falls back to the
            // single-page image.
            if (pdfView == null)
            {
                this.rbShowOnly1Page.Checked = false;
                this.rbShowOnly2Pages.Checked = false;
                this.rbShow1Column.Checked = false;
                this.rbShow2Columns.Checked = false;
                this.btnShowOnly1Page.FlatStyle = FlatStyle.Flat;
                this.btnShowOnly2Pages.FlatStyle = FlatStyle.Flat;
                this.btnShow1Column.FlatStyle = FlatStyle.Flat;
                this.btnShow2Columns.FlatStyle = FlatStyle.Flat;
                this.rbPanelViewDocView.Image = this.rbShowOnly1Page.Image;
                return;
            }

            switch (pdfView.DisplayMode)
            {
                case EDisplayMode.SingleSet:
                    this.rbShowOnly1Page.Checked = true;
                    this.rbShowOnly2Pages.Checked = false;
                    this.rbShow1Column.Checked = false;
                    this.rbShow2Columns.Checked = false;
                    this.btnShowOnly1Page.FlatStyle = FlatStyle.Standard;
                    this.btnShowOnly2Pages.FlatStyle = FlatStyle.Flat;
                    this.btnShow1Column.FlatStyle = FlatStyle.Flat;
                    this.btnShow2Columns.FlatStyle = FlatStyle.Flat;
                    this.rbPanelViewDocView.Image = this.rbShowOnly1Page.Image;

                    break;
                case EDisplayMode.TwinSet:
                    this.rbShowOnly1Page.Checked = false;
                    this.rbShowOnly2Pages.Checked = true;
                    this.rbShow1Column.Checked = false;
                    this.rbShow2Columns.Checked = false;
                    this.btnShowOnly1Page.FlatStyle = FlatStyle.Flat;
                    this.btnShowOnly2Pages.FlatStyle = FlatStyle.Standard;
                    this.btnShow2Columns.FlatStyle = FlatStyle.Flat;
                    this.btnShow1Column.FlatStyle = FlatStyle.Flat;
                    this.rbPanelViewDocView.Image = this.rbShowOnly2Pages.Image;

                    break;
                case EDisplayMode.SingleFlow:
                    this.rbShowOnly1Page.Checked = false;
                    this.rbShowOnly2Pages.Checked = false;
                    this.rbShow1Column.Checked = true;
                    this.rbShow2Columns.Checked = false;
                    this.btnShowOnly1Page.FlatStyle = FlatStyle.Flat;
                    this.btnShowOnly2Pages.FlatStyle = FlatStyle.Flat;
                    this.btnShow1Column.FlatStyle = FlatStyle.Standard;
                    this.btnShow2Columns.FlatStyle = FlatStyle.Flat;
                    this.rbPanelViewDocView.Image = this.rbShow1Column.Image;

                    break;
                case EDisplayMode.TwinFlow:
                    this.rbShowOnly1Page.Checked = false;
                    this.rbShowOnly2Pages.Checked = false;
                    this.rbShow1Column.Checked = false;
                    this.rbShow2Columns.Checked = true;
                    this.btnShowOnly1Page.FlatStyle = FlatStyle.Flat;
                    this.btnShowOnly2Pages.FlatStyle = FlatStyle.Flat;
                    this.btnShow1Column.FlatStyle = FlatStyle.Flat;
                    this.btnShow2Columns.FlatStyle = FlatStyle.Standard;
                    this.rbPanelViewDocView.Image = this.rbShow2Columns.Image;
                    break;
                // NSet has no button, so checked states and styles are left unchanged and only the
                // panel image falls back to the single-page one.
                case EDisplayMode.NSet:
                {
                    this.rbPanelViewDocView.Image = this.rbShowOnly1Page.Image;
                    break;
                }
                default:
                {
                    // An unlisted mode asserts in debug builds and otherwise falls back like NSet.
                    Debug.Assert(false, "Missing enumeration for switch.");
                    this.rbPanelViewDocView.Image = this.rbShowOnly1Page.Image;
                    break;
                }
            }

            

        }

        /// <summary>
        /// All eight buttons are enabled exactly when a view is open; the styling is then refreshed
        /// for that view, or cleared when there is none.
        /// </summary>
        public override void UpdateUI()
        {
            if (_pdfView == null)
            {
                rbShowOnly1Page.Enabled = false;
                rbShow1Column.Enabled = false;
                rbShowOnly2Pages.Enabled = false;
                rbShow2Columns.Enabled = false;
                this.btnShowOnly1Page.Enabled = false;
                this.btnShow1Column.Enabled = false;
                this.btnShow2Columns.Enabled = false;
                this.btnShowOnly2Pages.Enabled = false;                
            }
            else
            {
                rbShowOnly1Page.Enabled = true;
                rbShow1Column.Enabled = true;
                rbShowOnly2Pages.Enabled = true;
                rbShow2Columns.Enabled = true;
                this.btnShowOnly1Page.Enabled = true;
                this.btnShow1Column.Enabled = true;
                this.btnShow2Columns.Enabled = true;
                this.btnShowOnly2Pages.Enabled = true;
                
            }
            SetViewportStyle(_pdfView);
        }
    }
}

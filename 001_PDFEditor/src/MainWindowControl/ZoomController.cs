/*
 * Ties a slider, zoom-in and zoom-out buttons on the form and the ribbon, and an editable combo
 * box to the zoom factor of the PDF view in _pdfView, where 1.0 is 100 %. Every control funnels
 * into SetZoomLevel. It resets any factor outside 0.25 to 8.0 to 1.0, writes the result back to
 * the combo text and slider, then applies it to the view and repaints. GetZoomLevel reads the
 * view's factor for the step buttons, and UpdateUI resyncs and enables the controls after the view
 * changes or another controller alters the zoom.
 */
using System;
using PDFEditor.PDFViewer;
using PDFEditor.PDFViewer.MainView;
using System.Windows.Forms;

namespace PDFEditor.MainWindowControl
{
    public class ZoomController : ControllerBase
    {
        #region Fields

        /// <summary>
        /// Step of the in and out buttons as a factor, 25 percentage points: one click in from 1.0
        /// gives 1.25.
        /// </summary>
        private const double SMALL_ZOOM_INCREMENT = 0.25;
        /// <summary>
        /// Bounds and default are factors; the slider uses them times 100, giving a range of 25 to
        /// 800.
        /// </summary>
        private const double MIN_ZOOM = 0.25;
        private const double MAX_ZOOM = 8.0;
        private const double DEFAULT_ZOOM = 1.0;

        TrackBar sliderZoom;
        Button btnZoomOut, btnZoomIn;
        ComboBox selZoom;
        MyRibbonButton rbButtonZoomIn;
        MyRibbonButton rbButtonZoomOut;

        #endregion

        #region Constructors

        public ZoomController(TrackBar sliderZoom, Button btnZoomOut, Button btnZoomIn, ComboBox selZoom, MyRibbonButton rbButtonZoomIn, MyRibbonButton rbButtonZoomOut)
        {
            this.sliderZoom = sliderZoom;
            this.btnZoomOut = btnZoomOut;
            this.btnZoomIn = btnZoomIn;
            this.selZoom = selZoom;
            this.rbButtonZoomIn = rbButtonZoomIn;
            this.rbButtonZoomOut = rbButtonZoomOut;


            // Presets are in percent with a space before the sign; the handlers strip "%" and
            // parse the number, so "66 %" becomes 0.66.
            selZoom.Items.Add("25 %");
            selZoom.Items.Add("50 %");
            selZoom.Items.Add("66 %");
            selZoom.Items.Add("75 %");
            selZoom.Items.Add("100 %");
            selZoom.Items.Add("150 %");
            selZoom.Items.Add("200 %");
            selZoom.Items.Add("250 %");
            selZoom.Items.Add("300 %");
            selZoom.Items.Add("400 %");
            selZoom.Items.Add("600 %");
            selZoom.Items.Add("800 %");

            // Set before any Value assignment, since a TrackBar rejects values outside its range.
            sliderZoom.Minimum = (int)(MIN_ZOOM * 100.0);
            sliderZoom.Maximum = (int)(MAX_ZOOM * 100.0);


            this.sliderZoom.Scroll += new EventHandler(sliderZoom_Scroll);
            this.btnZoomOut.Click += new EventHandler(btnZoomOut_Click);
            this.btnZoomIn.Click += new EventHandler(btnZoomIn_Click);
            this.selZoom.SelectedValueChanged += new EventHandler(selZoom_SelectedValueChanged);
            this.selZoom.Enter += new EventHandler(selZoom_Enter);
            this.selZoom.KeyDown +=new KeyEventHandler(selZoom_KeyDown);
            this.selZoom.KeyPress += new KeyPressEventHandler(selZoom_KeyPress);
            this.selZoom.Leave += new EventHandler(selZoom_Leave);
            this.rbButtonZoomIn.Click += new EventHandler(rbButtonZoomIn_Click);
            this.rbButtonZoomOut.Click += new EventHandler(rbButtonZoomOut_Click);
        }

        #endregion

        #region EventHandlers

        void sliderZoom_Scroll(object sender, EventArgs e)
        {
            // The slider value is in percent, so 150 becomes a factor of 1.5.
            double zoomLevel = sliderZoom.Value;
            SetZoomLevel(zoomLevel / 100.0);
        }   

        void btnZoomOut_Click(object sender, EventArgs e)
        {
            double zoomLevel = GetZoomLevel();
            // Steps down and stops at the lower bound: from 0.33 the result 0.08 is raised to
            // 0.25.
            zoomLevel -= SMALL_ZOOM_INCREMENT;
            if (zoomLevel < MIN_ZOOM)
            {
                zoomLevel = MIN_ZOOM;
            }
            SetZoomLevel(zoomLevel);
        }

        void btnZoomIn_Click(object sender, EventArgs e)
        {
            double zoomLevel = GetZoomLevel();
            // Steps up and stops at the upper bound: from 7.9 the result 8.15 is lowered to 8.0.
            zoomLevel += SMALL_ZOOM_INCREMENT;
            if (zoomLevel > MAX_ZOOM)
            {
                zoomLevel = MAX_ZOOM;
            }
            SetZoomLevel(zoomLevel);
        }

        void selZoom_SelectedValueChanged(object sender, EventArgs e)
        {
            // Runs when a preset is picked; parsing uses the current culture, and text that does
            // not parse is ignored. A typed value outside 25 to 800 is reset to 100 % by
            // SetZoomLevel rather than moved to the nearest bound: "900" gives 9.0 and then 1.0.
            string zoom = selZoom.Text;
            zoom = zoom.Replace("%", string.Empty).Trim();
            double zoomValue;
            bool ok = double.TryParse(zoom, out zoomValue);
            if (ok)
            {
                SetZoomLevel(zoomValue / 100.0);
            }
        }

        void selZoom_Enter(object sender, EventArgs e)
        {
            // Selecting all text lets a typed value replace the old one.
            selZoom.SelectAll();
            selZoom.Focus();
        }

        void selZoom_KeyDown(object sender, KeyEventArgs e)
        {
            // Return applies typed text in the same way as picking a preset.
            if (e.KeyCode == Keys.Return)
            {
                string zoom = selZoom.Text;
                zoom = zoom.Replace("%", string.Empty).Trim();
                double zoomValue;
                bool ok = double.TryParse(zoom, out zoomValue);
                if (ok)
                {
                    SetZoomLevel(zoomValue / 100.0);
                }
            }
        }

        void selZoom_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The Return character is marked handled so the combo box takes no default action on
            // it; the value itself was already applied in KeyDown.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
            }
        }

        void selZoom_Leave(object sender, EventArgs e)
        {
            // On leaving, any unapplied text is replaced by the view's current zoom, shown as 100
            // % if that zoom lies outside the allowed range.
            IPdfViewContainer pdfView = _pdfView;
            if (pdfView == null) return;
            double zoomLevel = pdfView.ZoomLevel;
            if (zoomLevel < MIN_ZOOM || zoomLevel > MAX_ZOOM)
            {
                zoomLevel = DEFAULT_ZOOM;
            }
            // P0 prints the factor as a whole percentage in the current culture, so 1.5 shows as
            // 150 with that culture's percent sign.
            selZoom.Text = string.Format("{0:P0}", zoomLevel);
        }

        private void rbButtonZoomIn_Click(object sender, EventArgs e)
        {
            double zoomLevel = GetZoomLevel();
            zoomLevel += SMALL_ZOOM_INCREMENT;
            if (zoomLevel > MAX_ZOOM)
            {
                zoomLevel = MAX_ZOOM;
            }
            SetZoomLevel(zoomLevel);
        }

        private void rbButtonZoomOut_Click(object sender, EventArgs e)
        {
            double zoomLevel = GetZoomLevel();
            zoomLevel -= SMALL_ZOOM_INCREMENT;
            if (zoomLevel < MIN_ZOOM)
            {
                zoomLevel = MIN_ZOOM;
            }
            SetZoomLevel(zoomLevel);
        }

        #endregion
        
        #region Methods

        private double GetZoomLevel()
        {
            IPdfViewContainer pdfView = _pdfView;
            // Without a view, the step buttons start from the default 1.0.
            if (pdfView == null) return DEFAULT_ZOOM;                
            return pdfView.ZoomLevel;            
        }

        /// <summary>
        /// Does nothing without a view. The range check runs before the slider is set, so the int
        /// assignment below always falls within 25 to 800. For example, 0.666 puts the slider at 66
        /// by truncation while the view gets 0.666.
        /// </summary>
        private void SetZoomLevel(double zoomLevel)
        {
            IPdfViewContainer pdfView = _pdfView;
            if (pdfView == null) return;

            if (zoomLevel < MIN_ZOOM || zoomLevel > MAX_ZOOM)
            {
                zoomLevel = DEFAULT_ZOOM;
            }

            if (selZoom.Focused)
            {
                selZoom.Text = string.Format("{0:P0}", zoomLevel);
            }
            else
            {
                selZoom.Text = string.Format("{0:P0}", zoomLevel);
            }
            
            sliderZoom.Value = (int)(zoomLevel * 100.0);
            pdfView.CloseWidget();
            pdfView.ZoomLevel = zoomLevel;
            pdfView.ForceUpdateUI();
        }
        
        #endregion

        #region Interface IController Members

        /// <summary>
        /// The view's zoom may have been set elsewhere, such as by a width fit, and can lie outside
        /// the slider range. So the slider value is clamped to its bounds, while the text shows the
        /// exact percentage.
        /// </summary>
        public override void UpdateUI()
        {
            if (_pdfView == null)
            {
                // The slider and combo box are enabled while their values are reset to 100 %, and
                // then all zoom controls are disabled.
                sliderZoom.Enabled = true;
                selZoom.Enabled = true;
                sliderZoom.Value = 100;
                selZoom.Text = string.Format("{0:P0}", DEFAULT_ZOOM);

                sliderZoom.Enabled = false;
                btnZoomIn.Enabled = false;
                btnZoomOut.Enabled = false;
                selZoom.Enabled = false;
                rbButtonZoomIn.Enabled = false;
                rbButtonZoomOut.Enabled = false;
            }
            else
            {
                sliderZoom.Enabled = true;
                btnZoomIn.Enabled = true;
                btnZoomOut.Enabled = true;
                selZoom.Enabled = true;
                rbButtonZoomIn.Enabled = true;
                rbButtonZoomOut.Enabled = true;
                
                selZoom.Text = string.Format("{0:P0}", _pdfView.ZoomLevel);
                sliderZoom.Value = (int)Math.Max(sliderZoom.Minimum, Math.Min(sliderZoom.Maximum, _pdfView.ZoomLevel * 100.0));
            }
        }

        #endregion
    }
}

/*
 * Shows a borderless wait dialog with a marquee progress bar while a ConversionOperationHandler
 * works. Assigning Handler starts a timer. Each tick polls the handler, refreshing the label with
 * its progress text, and closes the form once the handler is no longer busy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.MainWindowControl;

namespace PDFEditor
{
    public class FrmConverting : Form
    {
        ConversionOperationHandler _handler;
        private IContainer components;
        private Label lblClosing;
        private ProgressBar progressBar1;
        private Timer timer1;

        public FrmConverting()
        {
            InitializeComponent();
            Application.EnableVisualStyles();
        }

        private void FrmConverting_Load(object sender, EventArgs e)
        {
            // Marquee style animates continuously and ignores the bar's value, so real progress
            // appears only in the label text.
            progressBar1.MarqueeAnimationSpeed = 10;
            progressBar1.Style = ProgressBarStyle.Marquee;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // With a 5 ms interval, the form closes on the first tick after IsBusyConverting turns
            // false.
            if (!_handler.IsBusyConverting)
            {
                Close();
            }
            else
            {
                lblClosing.Text = $"Converting ... {_handler.ConversionProgressIndicator}";
                lblClosing.Invalidate();
            }
        }

        public ConversionOperationHandler Handler
        {
            get { return _handler; }
            set
            {
                _handler = value;
                // The timer is enabled only here, so no tick reads _handler before a handler has
                // been assigned.
                timer1.Enabled = true;
                timer1.Interval = 5;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            lblClosing = new Label();
            progressBar1 = new ProgressBar();
            timer1 = new Timer(components);
            SuspendLayout();
            // 
            // lblClosing
            // 
            lblClosing.AutoSize = true;
            lblClosing.Location = new Point(12, 10);
            lblClosing.Name = "lblClosing";
            lblClosing.Size = new Size(70, 13);
            lblClosing.TabIndex = 3;
            lblClosing.Text = "Converting ...";
            // 
            // progressBar1
            // 
            progressBar1.Location = new Point(12, 29);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(260, 23);
            progressBar1.TabIndex = 2;
            // 
            // timer1
            // 
            timer1.Tick += new EventHandler(timer1_Tick);
            // 
            // FrmConverting
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 63);
            Controls.Add(lblClosing);
            Controls.Add(progressBar1);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmConverting";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Converting ...";
            Load += new EventHandler(FrmConverting_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

/*
 * Keeps a borderless marquee dialog open while a file reader still has threads running. Assigning
 * Reader starts a 200 ms timer, and each tick reads ActiveThreads and closes the form once that
 * count is zero. The form therefore closes only after Reader has been set.
 */
using System;
using System.Windows.Forms;
using PDFEditor.PDFViewer.IO;

namespace PDFEditor
{
    /// <summary>
    ///     Loading progress form.
    /// </summary>
    public partial class FrmLoading : Form
    {
        private IFileReader _reader;

        /// <summary>
        ///     Consctructor
        /// </summary>
        public FrmLoading()
        {
            InitializeComponent();
            Application.EnableVisualStyles();
        }

        /// <summary>
        ///     File reader. Show until number of active threads is 0.
        /// </summary>
        public IFileReader Reader
        {
            get
            {
                return _reader;
            }
            set
            {
                _reader = value;

                // The timer starts only here, so timer1_Tick never reads _reader before a reader
                // has been assigned.
                timer1.Enabled = true;
                timer1.Interval = 200;
            }
        }

        #region FORM EVENTS
        private void FrmLoading_Load(object sender, EventArgs e)
        {
            progressBar1.MarqueeAnimationSpeed = 10;
            progressBar1.Style = ProgressBarStyle.Marquee;
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (_reader.ActiveThreads != 0)
            {
                return;
            }

            Close();
        }
        #endregion
    }
}

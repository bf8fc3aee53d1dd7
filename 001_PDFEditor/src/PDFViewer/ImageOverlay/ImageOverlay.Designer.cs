namespace PDFEditor.PDFViewer.ImageOverlay
{
    partial class ImageOverlay
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        public event System.EventHandler Modified;
        public event System.EventHandler StateModified;

        PDFEditor.PDFViewer.FormFieldExtra.EAlterationDirection _alteration = PDFEditor.PDFViewer.FormFieldExtra.EAlterationDirection.None;
        public void SetAlterationMode(PDFEditor.PDFViewer.FormFieldExtra.EAlterationDirection alteration)
        {
            _alteration = alteration;
            SuspendLayout();
            if (_alteration == PDFEditor.PDFViewer.FormFieldExtra.EAlterationDirection.None)
            {
                BackColor = System.Drawing.Color.Transparent;
                if (Modified != null)
                {
                    Modified.Invoke(this, System.EventArgs.Empty);
                }
                if (StateModified != null)
                {
                    StateModified.Invoke(this, System.EventArgs.Empty);

                }
            }
            else
            {
                BackColor = System.Drawing.Color.White;
            }
            ResumeLayout();
        }

        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        public System.Drawing.Point GetMousePosition()
        {
            return System.Windows.Forms.Control.MousePosition;
        }

        public PDFEditor.PDFViewer.FormFieldExtra.FormFieldExtraPieces LastCalculatedPieces
        {
            get { return this._pieces; }
        }

        public PDFEditor.PDFViewer.FormFieldExtra.IPiecesAndValueUpdater PiecesAndValueUpdater
        {
            get { return this._piecesAndValueUpdater; }
        }

        public System.Drawing.Size MinSize
        {
            get { return new System.Drawing.Size(10, 10); }
        }

        public void OnPiecesUpdated()
        {
        }

        public PDFEditor.PDFViewer.FormFieldExtra.FormFieldExtraValue Value
        {
            get { return _value; }
            set { _value = (ImageOverlayValue)value; }
        }
    }
}

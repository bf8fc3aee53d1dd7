using System;
using System.Windows.Forms;

namespace PDFEditor
{
    /// <summary>
    /// Set as default form.
    /// </summary>
    public partial class FrmSetAsDefault : Form
    {
        private const string NOTIFICATION =
            @"{0}  is not currently your pdf reader. 

Make it your default pdf reader.
";

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSetAsDefault"/> class.
        /// </summary>
        public FrmSetAsDefault()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether skip check at startup checkbox is checked or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if skip check at startup checkbox is checked; otherwise, <c>false</c>.
        /// </value>
        public bool SkipCheckAtStartup
        {
            get
            {
                // The checkbox reads "Always perform this check", so checked means do not skip;
                // the value is inverted both ways.
                return !chkSkipCheckAtStartup.Checked;
            }

            set
            {
                chkSkipCheckAtStartup.Checked = !value;
            }
        }

        /// <summary>
        /// Replaces the designer text with NOTIFICATION, where {0} receives the product name.
        /// </summary>
        private void FrmSetAsDefault_Load(object sender, EventArgs e)
        {
            var productName = AssemblyDetails.GetProductName();
            lblText.Text = string.Format(NOTIFICATION, productName);
        }
    }
}

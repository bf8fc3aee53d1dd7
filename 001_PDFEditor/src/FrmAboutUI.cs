using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace PDFEditor
{
    public partial class FrmAboutUI : Form
    {
        /// <summary>
        /// The email to send an email on Contact link clicked
        /// </summary>
        const string CONTACT_EMAIL_COMMAND = "mailto:info@docsuite.example";

        const string CONTACT_WWW_COMMAND = "http://www.docsuite.example";


        public FrmAboutUI()
        {
            // Must run first; the labels are created there.
            InitializeComponent();

            lblProductName.Text = AssemblyDetails.GetProductName();
            lblProductVersion.Text = AssemblyDetails.GetApplicationVersion();
            // The description label starts hidden and shares the contact link's position, so this
            // text stays unseen.
            lblProductDescription.Text = AssemblyDetails.GetProductDescription();
            lblCopyright.Text = AssemblyDetails.GetCopyrightNote();
            // Display text only; clicks open the constants above, so change both together.
            lnkContact.Text = "info@docsuite.example";
            lnkSite.Text = "www.docsuite.example";
        }

        /// <summary>
        /// Method called to open email to make a contact
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event</param>
        private void lnkContact_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Open(CONTACT_EMAIL_COMMAND);
        }


        private void lnkSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Open(CONTACT_WWW_COMMAND);
        }

        /// <summary>
        /// Off Windows the address goes to the desktop's opener, xdg-open: Mono opens none itself.
        /// </summary>
        private static void Open(string address)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start(address);
            else
                Process.Start("xdg-open", address);
        }

    }
}

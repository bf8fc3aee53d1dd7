namespace PDFEditor
{
    partial class FrmAboutUI
    {
        private System.ComponentModel.IContainer components = null;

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
            this.lblLabelProductName = new System.Windows.Forms.Label();
            this.lblLabelProductVersion = new System.Windows.Forms.Label();
            this.lblLabelContact = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblProductName = new System.Windows.Forms.Label();
            this.lblProductVersion = new System.Windows.Forms.Label();
            this.lblProductDescription = new System.Windows.Forms.Label();
            this.lblLabelWebsite = new System.Windows.Forms.Label();
            this.lnkSite = new System.Windows.Forms.LinkLabel();
            this.lnkContact = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // lblLabelProductName
            // 
            this.lblLabelProductName.AutoSize = true;
            this.lblLabelProductName.Location = new System.Drawing.Point(13, 13);
            this.lblLabelProductName.Name = "lblLabelProductName";
            this.lblLabelProductName.Size = new System.Drawing.Size(78, 13);
            this.lblLabelProductName.TabIndex = 0;
            this.lblLabelProductName.Text = "Product Name:";
            // 
            // lblLabelProductVersion
            // 
            this.lblLabelProductVersion.AutoSize = true;
            this.lblLabelProductVersion.Location = new System.Drawing.Point(13, 38);
            this.lblLabelProductVersion.Name = "lblLabelProductVersion";
            this.lblLabelProductVersion.Size = new System.Drawing.Size(85, 13);
            this.lblLabelProductVersion.TabIndex = 2;
            this.lblLabelProductVersion.Text = "Product Version:";
            // 
            // lblLabelContact
            // 
            this.lblLabelContact.AutoSize = true;
            this.lblLabelContact.Location = new System.Drawing.Point(13, 63);
            this.lblLabelContact.Name = "lblLabelContact";
            this.lblLabelContact.Size = new System.Drawing.Size(47, 13);
            this.lblLabelContact.TabIndex = 4;
            this.lblLabelContact.Text = "Contact:";
            // 
            // lblCopyright
            // 
            this.lblCopyright.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCopyright.Location = new System.Drawing.Point(-2, 121);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(316, 13);
            this.lblCopyright.TabIndex = 3;
            this.lblCopyright.Text = "Copyright © 2014";
            this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblProductName
            // 
            this.lblProductName.AutoSize = true;
            this.lblProductName.Location = new System.Drawing.Point(104, 13);
            this.lblProductName.Name = "lblProductName";
            this.lblProductName.Size = new System.Drawing.Size(0, 13);
            this.lblProductName.TabIndex = 1;
            // 
            // lblProductVersion
            // 
            this.lblProductVersion.AutoSize = true;
            this.lblProductVersion.Location = new System.Drawing.Point(104, 38);
            this.lblProductVersion.Name = "lblProductVersion";
            this.lblProductVersion.Size = new System.Drawing.Size(0, 13);
            this.lblProductVersion.TabIndex = 3;
            // 
            // lblProductDescription
            // 
            this.lblProductDescription.AutoSize = true;
            this.lblProductDescription.Location = new System.Drawing.Point(104, 63);
            this.lblProductDescription.Name = "lblProductDescription";
            this.lblProductDescription.Size = new System.Drawing.Size(0, 13);
            this.lblProductDescription.TabIndex = 6;
            this.lblProductDescription.Visible = false;
            // 
            // lblLabelWebsite
            // 
            this.lblLabelWebsite.AutoSize = true;
            this.lblLabelWebsite.Location = new System.Drawing.Point(13, 89);
            this.lblLabelWebsite.Name = "lblLabelWebsite";
            this.lblLabelWebsite.Size = new System.Drawing.Size(49, 13);
            this.lblLabelWebsite.TabIndex = 6;
            this.lblLabelWebsite.Text = "Website:";
            // 
            // lnkSite
            // 
            this.lnkSite.AutoSize = true;
            this.lnkSite.Location = new System.Drawing.Point(104, 88);
            this.lnkSite.Name = "lnkSite";
            this.lnkSite.Size = new System.Drawing.Size(0, 13);
            this.lnkSite.TabIndex = 7;
            this.lnkSite.TabStop = true;
            this.lnkSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSite_LinkClicked);
            // 
            // lnkContact
            // 
            this.lnkContact.AutoSize = true;
            this.lnkContact.Location = new System.Drawing.Point(104, 63);
            this.lnkContact.Name = "lnkContact";
            this.lnkContact.Size = new System.Drawing.Size(0, 13);
            this.lnkContact.TabIndex = 5;
            this.lnkContact.TabStop = true;
            this.lnkContact.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkContact_LinkClicked);
            // 
            // FrmAboutUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(311, 144);
            this.Controls.Add(this.lnkContact);
            this.Controls.Add(this.lnkSite);
            this.Controls.Add(this.lblLabelWebsite);
            this.Controls.Add(this.lblProductDescription);
            this.Controls.Add(this.lblProductVersion);
            this.Controls.Add(this.lblProductName);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblLabelContact);
            this.Controls.Add(this.lblLabelProductVersion);
            this.Controls.Add(this.lblLabelProductName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAboutUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Product Info";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblLabelProductName;
        private System.Windows.Forms.Label lblLabelProductVersion;
        private System.Windows.Forms.Label lblLabelContact;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblProductName;
        private System.Windows.Forms.Label lblProductVersion;
        private System.Windows.Forms.Label lblProductDescription;
        private System.Windows.Forms.Label lblLabelWebsite;
        private System.Windows.Forms.LinkLabel lnkSite;
        private System.Windows.Forms.LinkLabel lnkContact;
    }
}

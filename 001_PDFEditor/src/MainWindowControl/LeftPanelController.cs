/*
 * Shows and hides the left side panel and moves the document tab control so it fills the space the
 * panel gives up or needs. Opening narrows the tabs by the panel's width and closing widens them
 * by the same amount, so a pair of clicks leaves the width as it was. The base overrides do
 * nothing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using PdfViewNet;
using PDFEditor.PDFViewer.MainView;
using PDFEditor.CtrlOverrides;

namespace PDFEditor.MainWindowControl
{
	public class LeftPanelController : ControllerBase
	{
		private Panel pnlLeft;
		private Button btnOpenPanel;
		private Button btnClosePanel;
		private TabControlEx tabControlPages;

		public LeftPanelController(
			Panel pnlLeft
			, Button btnOpenPanel
			, Button btnClosePanel 
			, TabControlEx tabControlPages
		)
		{
			this.pnlLeft = pnlLeft;
			this.btnOpenPanel = btnOpenPanel;
			this.btnClosePanel = btnClosePanel;
			this.tabControlPages = tabControlPages;

			this.btnOpenPanel.Click += new EventHandler(btnOpenPanel_Click);
			this.btnClosePanel.Click += new EventHandler(btnClosePanel_Click);
		}

		private void btnOpenPanel_Click(object sender, EventArgs e)
		{
			pnlLeft.Visible = true;
			btnOpenPanel.Visible = false;

			// Subtracts the panel width here and adds it back on close; repeated opens without
			// closes would keep narrowing.
			tabControlPages.Size = new Size(tabControlPages.Size.Width - pnlLeft.Width, tabControlPages.Height);
			tabControlPages.Location = new Point(191, 148);
		}

		private void btnClosePanel_Click(object sender, EventArgs e)
		{
			pnlLeft.Visible = false;
			btnOpenPanel.Visible = true;
			btnOpenPanel.Location = new Point(5, tabControlPages.Location.Y + 30);

			tabControlPages.Size = new Size(tabControlPages.Size.Width + pnlLeft.Width, tabControlPages.Height);
			tabControlPages.Location = new Point(11, 148);

			// The button sits where the tab control now reaches, so it is brought in front to stay
			// clickable.
			btnOpenPanel.BringToFront();
		}

		public override void UpdateUI()
		{
		}

		public override void SaveState()
		{
		}

		public override bool CheckIsBussy()
		{
			return false;
		}
	}
}

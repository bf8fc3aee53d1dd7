/*
 * Turns the undo and redo ribbon buttons into calls on the inherited _pdfView, and keeps each
 * button enabled only while that view says the step is available. With no view both buttons are
 * disabled, and the click handlers check for null again before calling.
 */
using System;
using System.Windows.Forms;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.MainWindowControl
{
	public class UndoRedoController : ControllerBase
	{
		RibbonButton btnUndo;
		RibbonButton btnRedo;

		public UndoRedoController(
			RibbonButton btnUndo
			, RibbonButton btnRedo
		)
		{
			this.btnRedo = btnRedo;
			this.btnUndo = btnUndo;
			this.btnRedo.Click += new EventHandler(btnRedo_Click);
			this.btnUndo.Click += new EventHandler(btnUndo_Click);
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			IPdfViewContainer pdfView = _pdfView;

			if (pdfView == null)
				return;

			pdfView.Undo();
		}

		private void btnRedo_Click(object sender, EventArgs e)
		{
			IPdfViewContainer pdfView = _pdfView;

			if (pdfView == null)
				return;

			pdfView.Redo();
		}

		public override void UpdateUI()
		{
			if (_pdfView == null)
			{
				btnRedo.Enabled = false;
				btnUndo.Enabled = false;
			}
			else
			{
				// Each button follows its own flag, so undo can be on while redo is off.
				btnRedo.Enabled = _pdfView.RedoAvailable;
				btnUndo.Enabled = _pdfView.UndoAvailable;
			}
		}
	}
}

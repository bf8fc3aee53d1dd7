/*
 * Keeps the thumbnail strip, the page number box and the previous/next buttons in step with the
 * page shown in the inherited _pdfView. Every navigation path ends in SetViewportPage, which takes
 * a zero-based page index, moves the view to the set of visible slots holding that page, selects
 * the matching thumbnail and stores the thumbnail state back on the view. UpdateUI restores that
 * stored state when a view already has one, or sets up the thumbnails from the view's reader on
 * first use. SaveState goes the other way, rebuilding the selection from the view's current set
 * and highlighted slot.
 */
using System;
using System.Windows.Forms;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.MainWindowControl
{
	public class PageController : ControllerBase
	{
		ThumbnalisViewer thumbnalisViewer;
		PageNoTextbox txtPageNumber;
		Button btnPrevPage;
		Button btnNextPage;
		Label lblPage;

		public PageController(
			  ThumbnalisViewer thumbnalisViewer
			, PageNoTextbox txtPageNumber
			, Button btnPrevPage
			, Button btnNextPage
			, Label lblPage
		)
		{
			this.thumbnalisViewer = thumbnalisViewer;
			this.txtPageNumber = txtPageNumber;
			this.btnNextPage = btnNextPage;
			this.btnPrevPage = btnPrevPage;
			this.lblPage = lblPage;

			this.txtPageNumber.Enter += new EventHandler(txtPageNumber_Enter);
			this.txtPageNumber.KeyDown += new KeyEventHandler(txtPageNumber_KeyDown);
			this.txtPageNumber.KeyPress += new KeyPressEventHandler(txtPageNumber_KeyPress);
			this.txtPageNumber.Leave += new EventHandler(txtPageNumber_Leave);

			this.btnNextPage.Click += new EventHandler(btnNextPage_Click);
			this.btnPrevPage.Click += new EventHandler(btnPrevPage_Click);

			this.thumbnalisViewer.SelectItemChanged += new EventHandler(thumbnalisViewer_SelectItemChanged);
		}

		// Thumbnail Select Item change. Display corresponding page in main viewer.
		private void thumbnalisViewer_SelectItemChanged(object sender, EventArgs e)
		{
			IPdfViewContainer pdfView = _pdfView;

			if (pdfView == null)
				return;

			// No centring here, since the selected thumbnail came from the strip itself.
			SetViewportPage(pdfView, thumbnalisViewer.SelectItem, false);
		}

		// Previous page button click.
		private void btnPrevPage_Click(object sender, EventArgs e)
		{
			IPdfViewContainer pdfView = _pdfView;

			if (pdfView == null)
				return;

			// The highlighted page is used as a zero-based page index; on the first page, 0 - 1 =
			// -1 fails the range check and only the text is refreshed.
			int newpage = pdfView.GetHighlighedPage();

			SetViewportPage(pdfView, newpage - 1, true);
			pdfView.ForceUpdateUI();
		}

		// Next page button click.
		private void btnNextPage_Click(object sender, EventArgs e)
		{
			IPdfViewContainer pdfView = _pdfView;

			if (pdfView == null)
				return;

			int newpage = pdfView.GetHighlighedPage();

			SetViewportPage(pdfView, newpage + 1, true);
			pdfView.ForceUpdateUI();
		}

		// Handle enter on page numner entry.
		private void txtPageNumber_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				int pn = 0;

				// The box normally shows text like "3 of 10", which does not parse, so Enter only
				// acts after the user types a plain number; "5" becomes index 4.
				if (int.TryParse(txtPageNumber.Text, out pn))
				{
					var pdfView = _pdfView;
					SetViewportPage(pdfView, pn - 1, true);
				}
			}
		}

		// Handle enter on page number entry.
		private void txtPageNumber_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Swallowing the Enter character keeps it from reaching the textbox after KeyDown has
			// acted on the key.
			if (e.KeyChar == Convert.ToChar(Keys.Enter))
				e.Handled = true;
		}

		//Selects page number on enter.
		private void txtPageNumber_Enter(object sender, EventArgs e)
		{
			// Selecting all lets a typed number replace the whole "x of y" text.
			txtPageNumber.SelectAll();
			txtPageNumber.Focus();
		}

		//Cancells invalid data in page number.
		private void txtPageNumber_Leave(object sender, EventArgs e)
		{
			if (_pdfView == null)
				return;

			// Rewrites the text from the selected thumbnail, which drops any number typed but not
			// confirmed with Enter.
			FormatPageNumber();
		}

		// Sets current matchViewer page.
		private void SetViewportPage(IPdfViewContainer pdfView, int pageNumber, bool centerThumbs)
		{
			if (pdfView == null)
				return;

			// Out-of-range indexes, including negatives from typing 0 or from stepping past either
			// end, change nothing but the displayed text.
			if (pageNumber < pdfView.PagesCount && pageNumber >= 0)
			{
				// Rounds down to the first page of the slot set; with 4 slots and page 6, 6 - 6 %
				// 4 = 4, so CurrentPage is 4 and the highlighted slot is 2.
				int setStart = pageNumber - pageNumber % pdfView.VisiblePageSlots;

				pdfView.CurrentPage = setStart;
				pdfView.HighlightedPageInSet = pageNumber - pdfView.CurrentPage;
				pdfView.ViewTop();
				pdfView.ForceUpdateUI();
				thumbnalisViewer.SelectItem = pageNumber;

				FormatPageNumber();
			}
			else
			{
				FormatPageNumber();
			}

			// EnsureVisible is given the next item, one past the selection.
			if (centerThumbs)
				thumbnalisViewer.EnsureVisible(thumbnalisViewer.SelectItem + 1);

			// Storing the state on the view lets UpdateUI restore this position when the view is
			// shown again.
			ThumbnailViewerState state = thumbnalisViewer.GetState();
			_pdfView.ThumbnailViewerState = state;
			_pdfView.AsControl.Invalidate();
		}

		// Formats the page number display.
		private void FormatPageNumber()
		{
			// SelectItem is zero-based, so item 2 in a 10-page document reads "3 of 10"; this
			// needs _pdfView to be set.
			txtPageNumber.Text = string.Format("{0} of {1}", thumbnalisViewer.SelectItem + 1, _pdfView.PagesCount);
		}

		public override void UpdateUI()
		{
			if (_pdfView == null)
			{
				btnPrevPage.Enabled = false;
				btnNextPage.Enabled = false;
				txtPageNumber.Text = string.Empty;
				txtPageNumber.Enabled = false;
				lblPage.Enabled = false;

				thumbnalisViewer.Clear();
			}
			else
			{
				btnPrevPage.Enabled = true;
				btnNextPage.Enabled = true;
				txtPageNumber.Enabled = true;
				lblPage.Enabled = true;

				//Sets viewer input.
				IPdfViewContainer pdfView = _pdfView;

				var fileReader = pdfView.GetImageReader();

				if (fileReader == null)
					return;

				// Locks on the reader so this set-up does not run at the same time as other code
				// that locks the same reader.
				lock (fileReader)
				{
					//Read file name so disposed objects is discovered
					//before restoring thumbnail state.
					string fileName = fileReader.FileName;

					// A stored state means the view was shown before, so its earlier selection and
					// scroll are restored instead of rebuilt.
					if (pdfView.ThumbnailViewerState != null)
					{
						thumbnalisViewer.RestaureState(pdfView.ThumbnailViewerState);
					}
					else
					{
						thumbnalisViewer.SetGraphicReader(fileReader);
						//Forces update.
						thumbnalisViewer.SelectItem = -1;
						thumbnalisViewer.UpdateContent();
						//Selects first item.
						thumbnalisViewer.SelectItem = 0;
						pdfView.HighlightedPageInSet = 0;
						// Saving the new state here means the next UpdateUI for this view takes
						// the restore branch.
						pdfView.ThumbnailViewerState = thumbnalisViewer.GetState();
					}
				}

				thumbnalisViewer.EnsureVisible(thumbnalisViewer.SelectItem);
				FormatPageNumber();
			}
		}

		/// <summary>
		/// Save reservable state in pdf info.
		/// For instance current selected page.
		/// </summary>
		public override void SaveState()
		{
			var pdfView = _pdfView;

			//Saves state on pdf.
			int newSelectedPage = pdfView.CurrentPage + pdfView.HighlightedPageInSet;
			thumbnalisViewer.SelectItem = newSelectedPage;
			thumbnalisViewer.EnsureVisible(newSelectedPage);
			FormatPageNumber();
			pdfView.ThumbnailViewerState = thumbnalisViewer.GetState();
		}
	}

}

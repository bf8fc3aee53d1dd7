/*
 * Connects the main window's file commands to a set of operation handlers, so that each ribbon
 * button, shortcut key, drag-and-drop and startup argument becomes a call on one of them.
 * FilesController builds the handlers in its constructor and hands one shared save handler to the
 * close, email and print handlers. It re-raises their open, save and close events as its own.
 * Commands that act on a document check that a tab exists and then use the selected tab. UpdateUI
 * turns the document commands on or off depending on whether the inherited _pdfView is set.
 * FileShowPropertiesOperationHandler collects details for one tab and shows them in a modal
 * dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Aspose.Pdf;

using PDFEditor.CtrlOverrides;
using PdfViewNet;
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.MainWindowControl
{
	public class FilesController : ControllerBase
	{
		/// <summary>
		/// Occures when new file been loaded.
		/// </summary>
		public event EventHandler<FileOperationEventArgs> FileOpened;
		/// <summary>
		/// Occures when open file been saved.
		/// </summary>
		public event EventHandler<FileOperationEventArgs> FileSaved;
		/// <summary>
		/// Occures when open file been closed.
		/// </summary>
		public event EventHandler<FileOperationEventArgs> FileClosed;


		/// <summary>
		/// Owner window for the handlers and dialogs, and the source of the drag, key and load
		/// events subscribed to below.
		/// </summary>
		private MainWindow mainWindow;
		/// <summary>
		/// Each open document lives in one tab; the selected tab is the target of save, print,
		/// email and properties.
		/// </summary>
		private TabControlEx tabControlPages;

		private MyRibbonButton btnOpenFile;
		private MyRibbonButton btnCloseAll;
		private MyRibbonButton btnSaveAs;
		private MyRibbonButton btnEmail;
		private MyRibbonButton btnPrint;
		private RibbonButton btnTopSave;
		private RibbonButton btnTopOpen;
		private RibbonButton btnTopPrint;
		private RibbonButton btnTopEmail;
		private MyRibbonButton rbButtonDocProps;

		/// <summary>
		/// One instance of each handler, created in the constructor; only _filePrintHandler is
		/// replaced later, by the print buttons.
		/// </summary>
		FileOpenOperationHandler _fileOpenHandler;
		FileSaveOperationHandler _fileSaveHandler;
		FileCloseOperationHandler _fileCloseHandler;
		FileEmailOperationHandler _fileEmailHandler;
		FilePrintOperationHandler _filePrintHandler;
		FileShowPropertiesOperationHandler _fileShowPropertiesHandler;

		public FileSaveOperationHandler FileSaveHandler
		{
			get { return _fileSaveHandler; }
		}

		public FilesController(
			MainWindow mainWindow
			, TabControlEx tabControlPages
			, MyRibbonButton btnOpenFile
			, MyRibbonButton btnCloseAll
			, MyRibbonButton btnSaveAs
			, MyRibbonButton btnEmail
			, MyRibbonButton btnPrint
			, RibbonButton btnTopSave
			, RibbonButton btnTopOpen
			, RibbonButton btnTopPrint
			, RibbonButton btnTopEmail
			, MyRibbonButton rbButtonDocProps
		)
		{
			this.mainWindow = mainWindow;
			this.tabControlPages = tabControlPages;
			// Starts with no tab selected, before any document is opened.
			tabControlPages.SelectedIndex = -1;

			this.btnOpenFile = btnOpenFile;
			this.btnCloseAll = btnCloseAll;
			this.btnSaveAs = btnSaveAs;
			this.btnEmail = btnEmail;
			this.btnPrint = btnPrint;
			this.btnTopSave = btnTopSave;
			this.btnTopOpen = btnTopOpen;
			this.btnTopPrint = btnTopPrint;
			this.btnTopEmail = btnTopEmail;
			this.rbButtonDocProps = rbButtonDocProps;


			// The open handler gets the tab control because opening a file adds a tab to it.
			_fileOpenHandler = new FileOpenOperationHandler(mainWindow, tabControlPages);
			_fileOpenHandler.FileOpened += _fileOpenHandler_FileOpened;
			_fileSaveHandler = new FileSaveOperationHandler();
			_fileSaveHandler.FileSaved += _fileSaveHandler_FileSaved;
			// Close, email and print share this one save handler instance, so its FileSaved
			// subscription above covers all of them.
			_fileCloseHandler = new FileCloseOperationHandler(mainWindow, _fileSaveHandler);
			_fileCloseHandler.FileClosed += _fileCloseHandler_FileClosed;
			_fileEmailHandler = new FileEmailOperationHandler(mainWindow, _fileSaveHandler);
			_filePrintHandler = new FilePrintOperationHandler(mainWindow, _fileSaveHandler);
			_fileShowPropertiesHandler = new FileShowPropertiesOperationHandler(mainWindow);

			mainWindow.DragDrop += new DragEventHandler(MainWindow_DragDrop);
			mainWindow.DragEnter += new DragEventHandler(MainWindow_DragEnter);
			mainWindow.KeyDown += new KeyEventHandler(MainWindow_KeyDown);
			// Load is needed so the command line is read only once the window exists.
			mainWindow.Load += new EventHandler(MainWindow_Load);


			tabControlPages.PageClosing += new TabControlEx.TabPageClosing(tabControlPages_PageClosing);
			tabControlPages.DragDrop += new DragEventHandler(tabControlPages_DragDrop);
			tabControlPages.DragEnter += new DragEventHandler(tabControlPages_DragEnter);

			btnOpenFile.Click += new EventHandler(btnOpenFile_Click);
			btnSaveAs.Click += new EventHandler(btnSaveAs_Click);
			btnCloseAll.Click += new EventHandler(btnCloseAll_Click);
			btnEmail.Click += new EventHandler(btnEmail_Click);
			btnPrint.Click += new EventHandler(btnPrint_Click);

			btnTopOpen.Click += new EventHandler(btnTopOpen_Click);
			btnTopSave.Click += new EventHandler(btnTopSave_Click);
			btnTopPrint.Click += new EventHandler(btnTopPrint_Click);
			btnTopEmail.Click += new EventHandler(btnTopEmail_Click);

			rbButtonDocProps.Click += new EventHandler(rbButtonDocProps_Click);
		}

		// Handle the DragEnter event. 
		private void MainWindow_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		// Handle the DragDrop event. 
		private void MainWindow_DragDrop(object sender, DragEventArgs e)
		{
			// Only handle event if there are file paths in the data object. 
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Get the array of file or directory names. 
				// NOTE: Even in the case of a single file or directory, you 
				// will get an array of strings being the full path to the 
				// file or directory. 
				string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);

				// Every path in the drop is passed on, so dropping several files opens them all.
				_fileOpenHandler.OpenFiles(fileNames);
			}
		}

		private void MainWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+O is checked before the view test, so opening works with no document open;
			// Ctrl+P and Ctrl+S do nothing until a view exists.
			if (e.Control && e.KeyCode == Keys.O)
			{
				// The click handlers ignore their arguments, so nulls are passed.
				btnOpenFile_Click(null, null);
				return;
			}
			else if (_pdfView == null)
				return;

			if (e.Control)
			{
				if (e.KeyCode == Keys.P)
				{
					btnPrint_Click(null, null);
					return;
				}
				else if (e.KeyCode == Keys.S)
				{
					btnSaveAs_Click(null, null);
					return;
				}
			}
		}

		// Called when the main window is First loaded.
		// Check for any command line parameters.
		private void MainWindow_Load(object sender, EventArgs e)
		{
			// Element 0 is the program's own path, so only the first real argument, if any, is
			// opened and any later ones are ignored.
			string[] cmdlineargs = Environment.GetCommandLineArgs();

			if (cmdlineargs.Length > 1)
				_fileOpenHandler.OpenFile(cmdlineargs[1]);
		}

		// Called when a file is dragged over the tab control area.
		private void tabControlPages_DragEnter(object sender,
			DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		// Called when a file is dropped onto the tabpane.
		// Opens the file in a new tab.
		private void tabControlPages_DragDrop(object sender,
			DragEventArgs e)
		{
			// Only handle event if there are file paths in the data object. 
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// Get the array of file or directory names. 
				// NOTE: Even in the case of a single file or directory, you 
				// will get an array of strings being the full path to the 
				// file or directory. 
				string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);

				_fileOpenHandler.OpenFiles(fileNames);
			}
		}



		private void tabControlPages_PageClosing(object sender, PageClosingEventArgs e)
		{
			// Cancels the tab control's own removal so the page is left in place and the close
			// handler removes it or not.
			e.Cancel = true;
			var closingPage = e.ClosingTabPage;
			// Selects the closing page first, so the tab the commands act on is the one being
			// closed while the handler runs.
			tabControlPages.SelectedTab = closingPage;
			_fileCloseHandler.CloseFile(closingPage);
		}

		/// <summary>
		/// Re-raises with the handler's sender, so subscribers see the operation handler and not
		/// this controller.
		/// </summary>
		private void _fileCloseHandler_FileClosed(object sender, FileOperationEventArgs e)
		{
			if (FileClosed != null)
				FileClosed(sender, e);
		}

		private void _fileSaveHandler_FileSaved(object sender, FileOperationEventArgs e)
		{
			if (FileSaved != null)
				FileSaved(sender, e);
		}

		private void _fileOpenHandler_FileOpened(object sender, FileOperationEventArgs e)
		{
			if (FileOpened != null)
				FileOpened(sender, e);
		}

		private void btnOpenFile_Click(object sender, EventArgs e)
		{
			_fileOpenHandler.OpenFile();
		}

		private void btnCloseAll_Click(object sender, EventArgs e)
		{
			_fileCloseHandler.CloseAllFiles(tabControlPages);
		}

		private void btnSaveAs_Click(object sender, EventArgs e)
		{
			// Without tabs SelectedTab would be null, so the command is skipped; the same test
			// guards every other per-document button.
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;
			_fileSaveHandler.SaveFile(page);
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;

			//Make a new print handler each time print is performed, since this handler displays
			//parent ribbon in modal dialog.
			if (_filePrintHandler != null)
				_filePrintHandler.Dispose();
			// A fresh handler per print; it is disposed and the field set to null afterwards, so
			// nothing lingers between prints.
			_filePrintHandler = new FilePrintOperationHandler(mainWindow, _fileSaveHandler);
			_filePrintHandler.PrintFile(page);

			_filePrintHandler.Dispose();
			_filePrintHandler = null;
		}

		private void btnEmail_Click(object sender, EventArgs e)
		{
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;
			_fileEmailHandler.EmailFile(page);
		}

		private void rbButtonDocProps_Click(object sender, EventArgs e)
		{
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;
			_fileShowPropertiesHandler.ShowProperties(page);
		}


		private void btnTopOpen_Click(object sender, EventArgs e)
		{
			_fileOpenHandler.OpenFile();
		}

		private void btnTopEmail_Click(object sender, EventArgs e)
		{
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;
			_fileEmailHandler.EmailFile(page);
		}

		private void btnTopSave_Click(object sender, EventArgs e)
		{
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;
			_fileSaveHandler.SaveFile(page);
		}

		private void btnTopPrint_Click(object sender, EventArgs e)
		{
			if (tabControlPages.TabPages.Count == 0)
				return;

			TabPage page = tabControlPages.SelectedTab;

			// Unlike the ribbon print button, this reuses any existing handler and keeps it; after
			// btnPrint_Click the field is null, so one is created here.
			if (_filePrintHandler == null)
				_filePrintHandler = new FilePrintOperationHandler(mainWindow, _fileSaveHandler);
			_filePrintHandler.PrintFile(page);
		}

		/// <summary>
		/// Returns the close handler's result for all tabs unchanged.
		/// </summary>
		public bool CloseAllFiles()
		{
			return _fileCloseHandler.CloseAllFiles(tabControlPages);
		}

		public void OpenFile(string fileName)
		{
			_fileOpenHandler.OpenFile(fileName);
		}

		public bool IsBusyOpeningAFile
		{
			get
			{
				return _fileOpenHandler.CheckIsBusy();
			}
		}

		/// <summary>
		/// Open buttons are not touched, so they stay usable with no document; every other command
		/// follows whether a view exists.
		/// </summary>
		public override void UpdateUI()
		{
			if (_pdfView == null)
			{
				btnSaveAs.Enabled = false;
				btnCloseAll.Enabled = false;
				btnPrint.Enabled = false;
				btnEmail.Enabled = false;
				rbButtonDocProps.Enabled = false;

				btnTopPrint.Enabled = false;
				btnTopEmail.Enabled = false;
				btnTopSave.Enabled = false;
			}
			else
			{
				btnSaveAs.Enabled = true;
				btnCloseAll.Enabled = true;
				btnPrint.Enabled = true;
				btnEmail.Enabled = true;
				rbButtonDocProps.Enabled = true;

				btnTopPrint.Enabled = true;
				btnTopEmail.Enabled = true;
				btnTopSave.Enabled = true;
			}
		}
	}


	/// <summary>
	/// Fills a properties object from the tab's image reader and the file on disk, then shows it.
	/// </summary>
	public class FileShowPropertiesOperationHandler : FileOperationHandler
	{
		MainWindow mainWindow;

		public FileShowPropertiesOperationHandler(MainWindow mainWindow)
		{
			this.mainWindow = mainWindow;
		}

		/// <summary>
		/// Shows prppreties stored in pdf information.
		/// </summary>
		/// <param name="tab">Page to show properies for.</param>
		public void ShowProperties(TabPage tab)
		{
			// GetTabPdfView comes from the base class; if it gives null, no dialog is shown.
			var view = GetTabPdfView(tab);

			if (view != null)
			{
				PdfDocProperties props = new PdfDocProperties();

				var fileNameFull = view.GetImageReader().FileName;
				var pageSize = view.GetImageReader().PageSize;

				props.Name = Path.GetFileName(fileNameFull);
				// The file size is read from disk at the reader's path, not from the loaded
				// document.
				var fileInfo = new FileInfo(fileNameFull);

				props.PagesCount = view.GetImageReader().PageCount;
				props.PageWidth = pageSize.Width;
				props.PageHeight = pageSize.Height;
				props.Author = view.GetImageReader().Author;
				props.Size = (int)fileInfo.Length;

				// The dialog is modal to the main window and is disposed when it closes.
				using (FrmDocumentProperties dlg = new FrmDocumentProperties(props))
					dlg.ShowDialog(mainWindow);
			}
		}
	}
}

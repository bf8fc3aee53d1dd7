/*
 * Opens PDF files into new tabs of the shared TabControlEx. The dialog, the file list and a direct
 * path all go through OpenFile(string). That method rejects names without a .pdf extension and
 * files that don't exist, and selects an existing tab when the path is already open. Otherwise it
 * waits until CheckIsBusy is false, builds a tab whose PdfViewContainer reads through
 * FileReaderProxy, adds and selects it, then raises FileOpened. _isBusyOpeningAFile is set around
 * the add so that CheckIsBusy reports busy meanwhile.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET;
using PDFEditor.PDFViewer.IO;

namespace PDFEditor.MainWindowControl
{
  public class FileOpenOperationHandler : FileOperationHandler
  {

    private const int MAXIMUM_NUMBER_OF_OPEN_FILES = int.MaxValue;
    /// <summary>
    /// {0} is filled with MAXIMUM_NUMBER_OF_OPEN_FILES.
    /// </summary>
    private const string MAXIMUM_NUMBER_OF_OPEN_FILES_MESSAGE = "You already have {0} documents open. Please close some documents before opening additional ones";
    private const string MAXIMUM_NUMBER_OF_OPEN_FILES_TITLE = "Too many open files!";

    private const string FILE_DIALOG_OPENPDF_FILTER = "PDF files|*.pdf";
    private const string FILE_DIALOG_OPENPDF_TITLE = "Open PDF - {0}";

    public event EventHandler<FileOperationEventArgs> FileOpened;

    private MainWindow mainWindow;

    PDFEditor.CtrlOverrides.TabControlEx tabControlPages;

    public FileOpenOperationHandler(MainWindow mainWindow, PDFEditor.CtrlOverrides.TabControlEx tabControlPages)
    {
      this.mainWindow = mainWindow;
      this.tabControlPages = tabControlPages;
    }
    /// <summary>
    /// Only the first dialog of this handler starts in the user's Personal folder. RestoreDirectory
    /// puts the process's current directory back after each dialog.
    /// </summary>
    private bool firstDialog = true;

    public void OpenFile()
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.Filter = FILE_DIALOG_OPENPDF_FILTER;
      openFileDialog.Title = string.Format(FILE_DIALOG_OPENPDF_TITLE, MainWindow.APPLICATION_NAME);
      openFileDialog.Multiselect = false;
      if (firstDialog)
      {
        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        firstDialog = false;
      }
      openFileDialog.RestoreDirectory = true;
      DialogResult result = openFileDialog.ShowDialog(mainWindow);
      if (result == DialogResult.OK)
      {
        OpenFile(openFileDialog.FileName);
      }
    }

    /// <summary>
    /// Files open one after another in array order. Invalid names and missing files are skipped
    /// silently, and paths already open just select their tab.
    /// </summary>
    public void OpenFiles(string[] fileNames)
    {
      foreach (string fileName in fileNames)
      {
        OpenFile(fileName);
      }
    }
    private bool _isBusyOpeningAFile;
    public void OpenFile(string fileName)
    {
      if (!IsValidFileName(fileName))
      {
        return;
      }
      if (!File.Exists(fileName))
      {
        return;
      }

      // The match is exact, case-sensitive string equality on the full path, so "C:\a.pdf" and
      // "c:\A.pdf" count as different files.
      int tabPageIndex = GetFileIndex(fileName);
      if (tabPageIndex != -1)
      {
        tabControlPages.SelectedIndex = tabPageIndex;
        tabControlPages.SelectedTab.Focus();
        return;
      }

      if (tabControlPages.TabPages.Count > MAXIMUM_NUMBER_OF_OPEN_FILES)
      {
        MessageBox.Show(
                mainWindow, string.Format(MAXIMUM_NUMBER_OF_OPEN_FILES_MESSAGE, MAXIMUM_NUMBER_OF_OPEN_FILES),
                MAXIMUM_NUMBER_OF_OPEN_FILES_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Polls every 200 ms while pumping messages, so the UI stays responsive until the selected
      // tab's reader has no active threads. DoEvents can run other queued events, including
      // another open, during this wait.
      while (CheckIsBusy())
      {
        Application.DoEvents();
        Thread.Sleep(200);
      }

      TabPage tabPage = CreateTabPage(fileName);
      if (tabPage == null)
      {
        return;
      }
      _isBusyOpeningAFile = true;
      tabControlPages.TabPages.Add(tabPage);
      
      tabControlPages.SelectedIndex = tabControlPages.TabPages.Count - 1;
      tabControlPages.SelectedTab.Focus();
      _isBusyOpeningAFile = false;

      FireFileOpened(tabPage);
    }

    /// <summary>
    /// "report.PDF" passes because the extension is lowercased. "report" has an empty extension and
    /// fails. Null or blank names fail before Path is called.
    /// </summary>
    private bool IsValidFileName(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName))
      {
        return false;
      }
      String extension = Path.GetExtension(fileName);
      if (extension.ToLowerInvariant() != ".pdf")
      {
        return false;
      }
      return true;
    }

    private int GetFileIndex(string filename)
    {
      for (int i = 0; i < tabControlPages.TabPages.Count; i++)
      {
        if (filename == tabControlPages.TabPages[i].Name)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// If the reader throws, the messages are shown and null is returned, so OpenFile adds no tab.
    /// </summary>
    private TabPage CreateTabPage(string fileName)
    {
      PDFViewer.MainView.IPdfViewContainer pdfView = CreateNewPdfViewer();
      pdfView.AsControl.Name = "scrollablePdfView";
      
      
      try
      {
        pdfView.SetImageReader(new FileReaderProxy(fileName));
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        if (ex.InnerException != null)
        {
          MessageBox.Show(ex.InnerException.Message, "INNER EXCEPTION");
                MessageBox.Show(ex.InnerException.StackTrace, "INNER STACK");
        }
        return null;
      }
      
      string name = Path.GetFileName(fileName);

      TabPage tabPage = new CtrlOverrides.TabPageEx(name);
      // Name holds the full path, which GetFileIndex and the close prompt rely on. Text is the
      // bare file name with three trailing spaces.
      tabPage.Name = fileName;
      tabPage.Size = tabControlPages.Size;
			tabPage.Size = new System.Drawing.Size(600, 600);
      tabPage.Text = Path.GetFileName(name + "   ");
      tabPage.Tag = name;
      // The second assignment wins, so Tag ends up holding the page count.
      tabPage.Tag = pdfView.PagesCount;
      tabPage.Controls.Add(pdfView.AsControl);

      return tabPage;
    }

    private PDFViewer.MainView.IPdfViewContainer CreateNewPdfViewer()
    {
      return new PDFViewer.MainView.PdfViewContainer();
    }


    /// <summary>
    /// Returns false when no tab is selected. Otherwise it returns true while a tab is being added,
    /// or while the selected tab's reader has a nonzero ActiveThreads. Only the selected tab is
    /// checked.
    /// </summary>
    public bool CheckIsBusy()
    {
      if (tabControlPages.SelectedTab == null)
      {
        return false;
      }
      TabPage tabPage = tabControlPages.SelectedTab;

      PDFViewer.MainView.IPdfViewContainer pdfView = GetTabPdfView(tabPage);
      IFileReader _imageReader = pdfView.GetImageReader();
      if (this._isBusyOpeningAFile)
      {
        return true;
        
      }
      return (_imageReader.ActiveThreads != 0);
    }

    /// <summary>
    /// Raised after the new tab has been added and selected.
    /// </summary>
    private void FireFileOpened(TabPage tabPage)
    {
      if (this.FileOpened != null)
      {
        this.FileOpened(this, new FileOperationEventArgs(tabPage));
      }
    }

  }

}

/*
 * Opens and closes document tabs, asking whether to save edited ones first. CloseAllFiles walks
 * the tabs from last to first and hands each to CloseFile, stopping at the first Cancel. CloseFile
 * closes a tab when its reader is not dirty, when the user answers No, or when the user answers
 * Yes and the save handler succeeds. Each close waits on the reader's threads behind a loading
 * dialog, raises FileClosed, then disposes the tab and then the reader.
 */
using System;
using System.Windows.Forms;
using System.IO;


namespace PDFEditor.MainWindowControl
{
  public class FileCloseOperationHandler : FileOperationHandler
  {

    private const string FILE_DIALOG_CLOSEPDF_TITLE = "Close PDF - {0}";
    private const string FILE_DIALOG_CLOSEPDF_MESSAGE = "File edited: {1}{0}{1}{1}Would you like to save your changes first?";

    public event EventHandler<FileOperationEventArgs> FileClosed;
    private MainWindow mainWindow;
    FileSaveOperationHandler _fileSaveHandler;

    public FileCloseOperationHandler(MainWindow mainWindow, FileSaveOperationHandler _fileSaveHandler)
    {
      this.mainWindow = mainWindow;
      this._fileSaveHandler = _fileSaveHandler;
    }

    public bool CloseAllFiles(CtrlOverrides.TabControlEx tabControlPages)
    {
      // Indices run as count-1-i, so three tabs are visited as 2, 1, 0, and lower indices stay
      // unchanged while later tabs are disposed.
      int count = tabControlPages.TabPages.Count;
      for (int i = 0; i < count; i++)
      {
        PDFViewer.MainView.IPdfViewContainer pdfView = GetTabPdfView(tabControlPages.TabPages[count - 1 - i]);
        if (pdfView != null)
        {
          pdfView.CloseWidget();
        }
        // A cancelled prompt returns false at once. Tabs already closed stay closed, and this tab
        // and every lower-indexed one stay open.
        if (CloseFile(tabControlPages.TabPages[count - 1 - i]) == DialogResult.Cancel)
        {
          return false;
        }
      }
      return true;
    }

    public DialogResult CloseFile(TabPage tab)
    {
      PDFViewer.MainView.IPdfViewContainer pdfView = GetTabPdfView(tab);
      if (pdfView != null)
      {
        pdfView.CloseWidget();
      }
      PDFViewer.IO.IFileReader _imageReader = pdfView.GetImageReader();
      // A document with no unsaved edits closes without any prompt.
      if ((_imageReader.IsDirty == false))
      {
        CloseAllThreads(pdfView);

        // The event fires before the tab is disposed, so subscribers still get a live TabPage.
        FireFileClosed(tab);
        tab.Dispose();
        _imageReader.Dispose();
        return DialogResult.OK;
      }
      EnsureSelected(tab);
      // {0} is the tab's Name, which holds the full path set at open time, and {1} is a line
      // break.
      string text = string.Format(FILE_DIALOG_CLOSEPDF_MESSAGE, tab.Name, Environment.NewLine);
      DialogResult result = MessageBox.Show(this.mainWindow, text, string.Format(FILE_DIALOG_CLOSEPDF_TITLE, MainWindow.APPLICATION_NAME), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

      if (result == DialogResult.Cancel)
      {
        return DialogResult.Cancel;
      }
      else if (result == DialogResult.No)
      {
        CloseAllThreads(pdfView);

        FireFileClosed(tab);
        tab.Dispose();
        _imageReader.Dispose();
        return DialogResult.OK;
      }
      else if (result == DialogResult.Yes)
      {
        // Yes closes only after a successful save. A cancelled or failed save returns Cancel,
        // which also stops CloseAllFiles.
        if (_fileSaveHandler.SaveFile(tab))
        {
          CloseAllThreads(pdfView);
          FireFileClosed(tab);
          tab.Dispose();
          _imageReader.Dispose();
          return DialogResult.OK;
        }
        return DialogResult.Cancel;
      }
      return DialogResult.OK;
    }

    /// <summary>
    /// Asks the reader to close its threads, then shows FrmLoading modally with that reader, so the
    /// call blocks until the dialog closes. Nothing happens for a null view or reader.
    /// </summary>
    private void CloseAllThreads(PDFViewer.MainView.IPdfViewContainer pdfView)
    {
      if (pdfView != null)
      {
        PDFViewer.IO.IFileReader _imageReader = pdfView.GetImageReader();
        if (_imageReader != null)
        {
          FrmLoading loading = new FrmLoading();
          loading.Reader = _imageReader;
          _imageReader.CloseAllThreads();
          loading.ShowDialog(this.mainWindow);
        }
      }
    }

    /// <summary>
    /// The event is raised only when at least one handler is subscribed.
    /// </summary>
    private void FireFileClosed(TabPage tabPage)
    {
      if (FileClosed != null)
      {
        FileClosed(this, new FileOperationEventArgs(tabPage));
      }
    }

  }
}

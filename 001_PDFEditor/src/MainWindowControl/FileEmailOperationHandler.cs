/*
 * Emails the document in a tab by starting PDFMailer.exe from the application's base directory
 * with the reader's file name. An edited document must be saved first: OK runs the shared save
 * handler, and the mailer starts only if that save succeeds. A document with no edits goes
 * straight to the mailer.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;


namespace PDFEditor.MainWindowControl
{
  public class FileEmailOperationHandler : FileOperationHandler
  {

    private const string FILE_DIALOG_EMAILPDF_TITLE = "Email PDF - {0}";
    private const string FILE_DIALOG_EMAILPDF_MESSAGE = "File edited: {1}{0}{1}{1}In order to email the document you have to save it first!{1}Would you like to save your changes first?";
    private MainWindow mainWindow;

    FileSaveOperationHandler _fileSaveHandler;

    public FileEmailOperationHandler(MainWindow mainWindow, FileSaveOperationHandler _fileSaveHandler)
    {
      this.mainWindow = mainWindow;
      this._fileSaveHandler = _fileSaveHandler;
    }

    public void EmailFile(TabPage tab)
    {
      PDFViewer.MainView.IPdfViewContainer pdfView = GetTabPdfView(tab);
      if (pdfView != null)
      {
        pdfView.CloseWidget();
      }
      

      if (pdfView.GetImageReader().IsDirty)
      {
        string text = string.Format(FILE_DIALOG_EMAILPDF_MESSAGE, tab.Name, Environment.NewLine);
        // OK means save and then mail. Cancel returns with nothing saved or sent.
        DialogResult result = MessageBox.Show(this.mainWindow, text, string.Format(FILE_DIALOG_EMAILPDF_TITLE, MainWindow.APPLICATION_NAME), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        if (result == DialogResult.Cancel)
          return;
        // If the save dialog is cancelled or writing fails, no mailer starts and no message is
        // shown.
        if (_fileSaveHandler.SaveFile(tab))
        {
          this.OpenEmailer(pdfView);
        }
      }
      else
      {
        this.OpenEmailer(pdfView);
      }
    }

    private void OpenEmailer(PDFViewer.MainView.IPdfViewContainer pdfView)
    {
      PDFMailer.MAPI.Emailer er = new PDFMailer.MAPI.Emailer();
      if (pdfView == null)
      {
        return;
      }
      string fileName = pdfView.GetImageReader().FileName;
      Process ext = new Process();
      ext.StartInfo = new ProcessStartInfo
      {
        FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDFMailer.exe"),
        Arguments = "\"" + fileName + "\"",
        UseShellExecute = false,
        RedirectStandardOutput = true,
        CreateNoWindow = true
      };
      ext.Start();
      // Blocks the calling UI thread until the mailer process exits.
      ext.WaitForExit();
      ext.Dispose();

    }

  }
}

using System;
using System.Windows.Forms;
using System.IO;
using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET.Graphics.Shapes;

namespace PDFEditor.MainWindowControl
{
  public class FileSaveOperationHandler : FileOperationHandler
  {

    private const string FILE_DIALOG_SAVEPDF_TITLE = "Save PDF - {0}";
    private const string FILE_DIALOG_SAVEPDF_FILTER = "PDF files|*.pdf";

    public event EventHandler<FileOperationEventArgs> FileSaved;

    public FileSaveOperationHandler()
    {
    }

    /// <summary>
    /// Always asks for a target name, even for a file that already has one; returns false when the
    /// tab has no viewer, the dialog is cancelled or the file could not be written.
    /// </summary>
    public bool SaveFile(TabPage tab)
    {
      PDFViewer.MainView.IPdfViewContainer pdfView = GetTabPdfView(tab);
      if (pdfView == null)
      {
        return false;
      }

      pdfView.CloseWidget();
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.Filter = FILE_DIALOG_SAVEPDF_FILTER;
      saveFileDialog.Title = string.Format(FILE_DIALOG_SAVEPDF_TITLE, MainWindow.APPLICATION_NAME);
      saveFileDialog.FileName = Path.GetFileName(pdfView.GetImageReader().FileName);
      DialogResult result = saveFileDialog.ShowDialog();
      // The focus goes back to the tab, as after Open, so that the next field clicked takes the keys.
      tab.Focus();
      if (result != DialogResult.OK)
      {
        return false;
      }

      // After writing, fill mode is switched off, undo history is cleared and pages and fields are
      // re-read from the saved file.
      if (!pdfView.GetImageReader().SaveToFile(saveFileDialog.FileName))
      {
        return false;
      }
      pdfView.FillMode = false;
      pdfView.ClearUndoRedoState();
      pdfView.ForceReReadPageAndFields();

      // Name is re-keyed to the new path so duplicate-open detection matches the saved file.
      tab.Name = saveFileDialog.FileName;
      string fileName = Path.GetFileName(saveFileDialog.FileName);
      tab.Text = Path.GetFileName(fileName + "   ");
      tab.ToolTipText = saveFileDialog.FileName;

      FireFileSaved(tab);
      return true;
    }

    private void FireFileSaved(TabPage tabPage)
    {
      if (this.FileSaved != null)
      {
        this.FileSaved(this, new FileOperationEventArgs(tabPage));
      }
    }

  }

}

/*
 * Carries the tab affected by an open, close or save to event subscribers.
 */
using System;

namespace PDFEditor.MainWindowControl
{
  public class FileOperationEventArgs : EventArgs
  {

    public System.Windows.Forms.TabPage tabPage;

    public FileOperationEventArgs(System.Windows.Forms.TabPage tabPage)
    {
      this.tabPage = tabPage;
    }

  }

}

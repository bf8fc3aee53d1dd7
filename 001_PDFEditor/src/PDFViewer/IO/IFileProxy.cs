/*
 * A reader that offers the full IFileReader surface while holding another reader in
 * InternalReader, which can be replaced.
 */
using System.Windows.Forms;

using PDFEditor.PDFViewer.IO.PDFRead;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;
using PDFEditor.PDFViewer.UndoRedo;
using System.Timers;
using PDFEditor.PDFViewer.FormFields;

namespace PDFEditor.PDFViewer.IO
{
    public interface IFileProxy : IFileReader
    {
        IFileReader InternalReader { get; set;}
    }
}

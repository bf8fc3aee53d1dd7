/*
 * A helper client that also exposes a readable and writable rotation angle.
 */
using PDFEditor.PDFViewer.FormFieldExtra;
using PDFEditor.PDFViewer.MainView;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.ImageOverlay
{
    public interface IRotateClient : IHelperClient
    {
        int RotationAngle {get;set;}
    }
}

/*
 * Exposes only a read-only UserRotate flag.
 */
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.ImageOverlay
{
    public interface IRotateHelper
    {
        bool UserRotate { get;}
    }
}

/*
 * Signature widget that differs from its base only by setting the inherited _isExtraControl flag
 * on construction.
 */
using O2S.Components.PDF4NET.Forms;
using PDFEditor.PDFViewer.MainView;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFields
{
    public class WidgetSignature : Widget
    {
        public WidgetSignature():base() 
        {
            _isExtraControl = true;
        }
    }
}

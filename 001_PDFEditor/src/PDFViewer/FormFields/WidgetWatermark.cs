/*
 * Widget subclass whose constructor only sets the inherited _isExtraControl flag to true.
 */
using PDFEditor.PDFViewer.MainView;

namespace PDFEditor.PDFViewer.FormFields
{
    public class WidgetWatermark : Widget
    {
        public WidgetWatermark(): base()
        {
            this._isExtraControl = true;
        }
    }
}

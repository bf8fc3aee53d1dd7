using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFields;

namespace PDFEditor.PDFViewer.FormFillCustomized
{
    /// <summary>
    /// Editor placed over a list box field. It keeps the widget it edits, so that the scroll
    /// position can be handed back to it.
    /// </summary>
    public class CustomListbox : ListBox
    {
        public CustomListbox()
        {
            // Without this the height snaps to whole rows and does not follow the field.
            IntegralHeight = false;
        }

        public WidgetListbox Widget { get; set; }
    }
}

using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFillCustomized
{
    /// <summary>
    /// Editor placed over a drop-down list field.
    /// </summary>
    public class CustomCombobox : ComboBox
    {
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFillCustomized
{
    /// <summary>
    /// Editor placed over a check box field; the box sits in the middle of the field.
    /// </summary>
    public class CustomCheckbox : CheckBox
    {
        public CustomCheckbox()
        {
            CheckAlign = ContentAlignment.MiddleCenter;
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFillCustomized
{
    /// <summary>
    /// Editor placed over one button of a radio group; the button sits in the middle of the field.
    /// </summary>
    public class CustomRadiobox : RadioButton
    {
        public CustomRadiobox()
        {
            CheckAlign = ContentAlignment.MiddleCenter;
        }
    }
}

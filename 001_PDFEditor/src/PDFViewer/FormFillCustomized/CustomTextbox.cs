using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFillCustomized
{
    /// <summary>
    /// Editor placed over a text field. It is always a multiline TextBox, since only those take
    /// the field's height; RealMultiline tells whether the field itself holds several lines.
    /// </summary>
    public class CustomTextbox : TextBox
    {
        public CustomTextbox()
        {
            Multiline = true;
            RealMultiline = false;
        }

        public bool RealMultiline
        {
            get { return AcceptsReturn; }
            set
            {
                AcceptsReturn = value;
                WordWrap = value;
            }
        }
    }
}

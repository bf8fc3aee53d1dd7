/*
 * Holds the state of a checkbox or radio button widget: a checked flag and a Windows Forms
 * horizontal text alignment. It converts that alignment to and from the PDF library's field text
 * alignment, and in both directions any value outside Center, Left and Right becomes Left.
 */
using O2S.Components.PDF4NET.Forms; 

namespace PDFEditor.PDFViewer.FormFields
{
    public class WidgetCheckbox : Widget
    {
      

        private System.Windows.Forms.HorizontalAlignment _TextAlign;
        /// <summary>
        /// Defaults to false, so a new widget starts unchecked.
        /// </summary>
        private bool _checked;

        public WidgetCheckbox()
        {

        }

        // Summary:
        //     gets/sets widget if widget is checked in case of checkbox and radiobutton
        public bool Checked
        {
            get
            {
                return this._checked;
            }
            set
            {
                this._checked = value;
            }
        }

   
        public System.Windows.Forms.HorizontalAlignment TextAlign
        {
            get
            {
                return _TextAlign;
            }
            set
            {
                _TextAlign = value;
            }
        }

        /// <summary>
        /// Center, Left and Right map one to one; any other alignment value, such as one made by a
        /// cast, returns Left.
        /// </summary>
        public PDFFieldTextAlign GetPDFTextAlign()
        {
            switch (_TextAlign)
            {
                case System.Windows.Forms.HorizontalAlignment.Center:
                    return PDFFieldTextAlign.Center;

                case System.Windows.Forms.HorizontalAlignment.Left:
                    return PDFFieldTextAlign.Left;
                case System.Windows.Forms.HorizontalAlignment.Right:
                    return PDFFieldTextAlign.Right;

            }
            return PDFFieldTextAlign.Left;
        }

        /// <summary>
        /// Center, Left and Right map across directly; every other PDF alignment member falls back
        /// to Left.
        /// </summary>
        public void SetPDFTextAlign(PDFFieldTextAlign pDFTextAlign)
        {
            switch (pDFTextAlign)
            {
                   
                case PDFFieldTextAlign.Center:
                    _TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    break;
                case PDFFieldTextAlign.Left:
                    _TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                    break;
                case PDFFieldTextAlign.Right:
                    _TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                    break;
                default :
                   _TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
                   break;

            }
        }


    }
}

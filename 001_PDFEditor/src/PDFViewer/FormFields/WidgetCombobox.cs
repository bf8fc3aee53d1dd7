/*
 * Holds a combo box widget's text alignment as a StringAlignment. It converts that value to
 * WinForms and PDF4NET alignments and sets it from a PDF alignment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using O2S.Components.PDF4NET.Forms;
using O2S.Components.PDF4NET;

namespace PDFEditor.PDFViewer.FormFields
{
    public class WidgetCombobox : Widget
    {
        /// <summary>
        /// Starts as StringAlignment.Near, the enum's zero value, so the widget is left aligned
        /// until SetPDFTextAlign is called.
        /// </summary>
        private StringAlignment _TextAlign;

        public WidgetCombobox()
        {
        }

        #region Tag
        /// <summary>
        /// Read-only. It maps Near to Left, Center to Center and Far to Right, and any other value
        /// to Left.
        /// </summary>
        public HorizontalAlignment TextAlign
        {
            get
            {
                switch (_TextAlign)
                {
                    case StringAlignment.Center:
                        return HorizontalAlignment.Center;

                    case StringAlignment.Far:
                        return HorizontalAlignment.Right;

                    case StringAlignment.Near:
                        return HorizontalAlignment.Left;
                    default:
                        return HorizontalAlignment.Left;
                }

            }
        }
        #region "Convert"

        /// <summary>
        /// The reverse of SetPDFTextAlign for Left, Center and Right, so those three are unchanged
        /// by a round trip.
        /// </summary>
        public PDFFieldTextAlign GetPDFTextAlign()
        {
            switch (_TextAlign)
            {
                case StringAlignment.Center:
                    return PDFFieldTextAlign.Center;
                case StringAlignment.Near:
                    return PDFFieldTextAlign.Left;
                case StringAlignment.Far:
                    return PDFFieldTextAlign.Right;
                default:
                    return PDFFieldTextAlign.Left;
            }
        }

        /// <summary>
        /// A PDF alignment other than Center, Left or Right is stored as Near and reads back as
        /// Left.
        /// </summary>
        public void SetPDFTextAlign(PDFFieldTextAlign pDFTextAlign)
        {
            switch (pDFTextAlign)
            {
                case PDFFieldTextAlign.Center:
                    _TextAlign = StringAlignment.Center;
                    break;
                case PDFFieldTextAlign.Left:
                    _TextAlign = StringAlignment.Near;
                    break;
                case PDFFieldTextAlign.Right:
                    _TextAlign = StringAlignment.Far;
                    break;
                default:
                    _TextAlign = StringAlignment.Near;
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Returns the stored value so it can be used directly as a StringFormat alignment when
        /// drawing.
        /// </summary>
        public StringAlignment GetStringAlignment()
        {
            return _TextAlign;
        }
        #endregion
    }
}

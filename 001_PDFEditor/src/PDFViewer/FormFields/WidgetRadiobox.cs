/*
 * Holds the per-widget state of a radio button: a public Checked flag and a horizontal text
 * alignment that converts to and from the PDF library's text alignment.
 */
using O2S.Components.PDF4NET.Forms;
using PDFEditor.PDFViewer.MainView;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.FormFields
{
    public class WidgetRadiobox : Widget
    {
        private HorizontalAlignment _TextAlign;
        public HorizontalAlignment TextAlign
        {
            get { return _TextAlign; }
            set { _TextAlign = value; }
        }

        /// <summary>
        /// It is set from the PDF on read and by FieldRadiobox when the selection changes, and
        /// drawing picks the radio image from it.
        /// </summary>
        public bool Checked;

        public WidgetRadiobox() : base()
        {
        }

        /// <summary>
        /// Center, Left and Right map one to one; any other value falls back to Left.
        /// </summary>
        public PDFFieldTextAlign GetPDFTextAlign()
        {
            switch (this._TextAlign)
            {
                case HorizontalAlignment.Center:
                    return PDFFieldTextAlign.Center;

                case HorizontalAlignment.Left:
                    return PDFFieldTextAlign.Left;

                case HorizontalAlignment.Right:
                    return PDFFieldTextAlign.Right;

                default:
                    return PDFFieldTextAlign.Left;
            }
        }

        /// <summary>
        /// This is the reverse mapping, which also falls back to Left for any value outside the
        /// three handled.
        /// </summary>
        public void SetPDFTextAlign(PDFFieldTextAlign pDFTextAlign)
        {
            switch (pDFTextAlign)
            {
                case PDFFieldTextAlign.Center:
                    this._TextAlign = HorizontalAlignment.Center;
                    return;

                case PDFFieldTextAlign.Left:
                    this._TextAlign = HorizontalAlignment.Left;
                    return;

                case PDFFieldTextAlign.Right:
                    this._TextAlign = HorizontalAlignment.Right;
                    return;

                default:
                    this._TextAlign = HorizontalAlignment.Left;
                    return;
            }
        }
    }
}

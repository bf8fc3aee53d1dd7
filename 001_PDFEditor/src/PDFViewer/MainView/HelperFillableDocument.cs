using System;
using System.Drawing;
using System.Windows.Forms;
using PDFEditor.PDFViewer.FormFields;
using PDFEditor.PDFViewer.ImageOverlay;
using PDFEditor.PDFViewer.TextOverlay;

namespace PDFEditor.PDFViewer.MainView
{
    /// <summary>
    /// Static helpers that open and close the editor of a field in a page view: the control placed
    /// over the clicked widget while the user fills it in or moves it.
    /// </summary>
    public class HelperFillableDocument
    {
        /// <summary>
        /// Looks for a field under the point and, when one is found, creates its editor and hooks
        /// the view's handlers to it. The caller adds the editor to the view.
        /// </summary>
        public static bool TryActivateControl(IPdfView view, ILayoutTemplate layout, ref Control fieldControl, Point point,
            EventHandler checkedChanged, EventHandler watermarkModified, EventHandler watermarkStateModified,
            EventHandler signatureModified, EventHandler leave, out Widget widget)
        {
            // Outside fill mode the layout lets only watermarks, signatures and text overlays be
            // hit; it also raises the clicked field above the others.
            if (!layout.IsClickFieldPlaceHolder(point, view.ZoomLevel, view.FillMode, out widget))
                return false;

            fieldControl = widget.RootField.GetWinFormsControl(widget);

            if (fieldControl is CheckBox)
                ((CheckBox)fieldControl).CheckedChanged += checkedChanged;
            else if (fieldControl is RadioButton)
                ((RadioButton)fieldControl).CheckedChanged += checkedChanged;

            var imageOverlay = fieldControl as ImageOverlay.ImageOverlay;
            if (imageOverlay != null)
            {
                if (widget.RootField.FieldType == EFieldType.Watermark)
                    imageOverlay.Modified += watermarkModified;
                else
                    imageOverlay.Modified += signatureModified;
                imageOverlay.StateModified += watermarkStateModified;
            }

            fieldControl.Leave += leave;
            return true;
        }

        /// <summary>
        /// Takes the editor's value into its field and hands it to the reader, which marks the
        /// document as changed, then removes the editor from the view.
        /// </summary>
        public static void CloseWidget(IPdfView view, Widget w, Control fieldControl, EventHandler checkedChanged)
        {
            object value = w.RootField.GetWinFormsControlValue(fieldControl);
            // The form fields return the value without keeping it, and the undo record compares
            // the field's value with the one at activation.
            w.RootField.Value = value;

            var reader = view.GetImageReader();
            switch (w.RootField.FieldType)
            {
                case EFieldType.Watermark:
                    reader.UpdateWatermark((ImageOverlayValue)value);
                    break;
                case EFieldType.Signature:
                    reader.UpdateSignature(w.PageNumber, (ImageOverlayValue)value);
                    break;
                case EFieldType.TextOverlay:
                    reader.UpdateTextOverlay(w.PageNumber, (TextOverlayValue)value);
                    break;
                default:
                    reader.UpdateFieldValue(w.PageNumber, w.RootField.Name, w.Index, value);
                    break;
            }

            if (fieldControl is CheckBox)
                ((CheckBox)fieldControl).CheckedChanged -= checkedChanged;
            else if (fieldControl is RadioButton)
                ((RadioButton)fieldControl).CheckedChanged -= checkedChanged;

            view.AsControl.Controls.Remove(fieldControl);
        }

        /// <summary>
        /// Where a new overlay goes in a set view: centred in the visible part of the highlighted
        /// page, unzoomed and relative to the page, as the flow view does it.
        /// </summary>
        public static Point GetNextAvailableLocation(IPdfView view, ILayoutTemplate layout, double zoomLevel, Size controlSize, out bool isPageVisible)
        {
            // The set view is as large as its pages and scrolls inside its parent, so the part on
            // screen is the parent's client area seen from the view's origin.
            Control parent = view.AsControl.Parent;
            Rectangle visibleArea = new Rectangle(-view.AsControl.Left, -view.AsControl.Top, parent.ClientSize.Width, parent.ClientSize.Height);
            return PdfViewFlow.GetNextAvailableLocation(layout, view.GetImageReader(), layout.GetHoveredPageNumber(), zoomLevel, visibleArea, controlSize, out isPageVisible);
        }
    }
}

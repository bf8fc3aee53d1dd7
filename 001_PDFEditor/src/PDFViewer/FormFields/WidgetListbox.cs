namespace PDFEditor.PDFViewer.FormFields
{
    /// <summary>
    /// A list box field's widget: the alignment of a combo box, and the first row shown.
    /// </summary>
    public class WidgetListbox : WidgetCombobox
    {
        public int TopIndex { get; set; }
    }
}

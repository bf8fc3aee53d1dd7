namespace PDFEditor.PDFViewer.FormFields
{
    /// <summary>
    /// A text field's widget; its text alignment is kept as for a combo box.
    /// </summary>
    public class WidgetTextbox : WidgetCombobox
    {
    }
}

namespace PDFEditor.MainWindowControl
{
    /// <summary>
    /// Result of one showing of the print dialog.
    /// </summary>
    public enum EPrintDialogStatus
    {
        Successfull, ValidationError, Canceled
    }
}

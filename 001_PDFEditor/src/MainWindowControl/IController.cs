namespace PDFEditor.MainWindowControl
{
    /// <summary>
    /// What the main window asks of every controller: refresh from the active view, keep its
    /// state in the view, and say whether closing must wait.
    /// </summary>
    public interface IController
    {
        void UpdateUI();
        void SaveState();
        bool CheckIsBussy();
    }
}

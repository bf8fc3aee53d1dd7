namespace PDFEditor.FileTypeAssoc
{
    /// <summary>
    /// Events passed to SHChangeNotify.
    /// </summary>
    public enum HChangeNotifyEventID
    {
        SHCNE_ASSOCCHANGED = 0x08000000
    }

    /// <summary>
    /// Flags passed to SHChangeNotify, telling how the item arguments are given.
    /// </summary>
    public enum HChangeNotifyFlags
    {
        SHCNF_IDLIST = 0x0000
    }
}

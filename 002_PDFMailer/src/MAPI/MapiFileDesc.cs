using System;
using System.Runtime.InteropServices;

namespace PDFMailer.MAPI
{
    /// <summary>
    /// Simple MAPI's MapiFileDesc: one attachment of a MapiMessage.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class MapiFileDesc
    {
        public int reserved;
        public int flags;
        public int position;
        public string path;
        public string name;
        public IntPtr type;
    }
}

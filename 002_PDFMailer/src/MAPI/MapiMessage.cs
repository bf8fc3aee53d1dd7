using System;
using System.Runtime.InteropServices;

namespace PDFMailer.MAPI
{
    /// <summary>
    /// Simple MAPI's MapiMessage; a class, so that passing it by value hands MAPISendMail a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class MapiMessage
    {
        public int reserved;
        public string subject;
        public string noteText;
        public string messageType;
        public string dateReceived;
        public string conversationID;
        public int flags;
        public IntPtr originator;
        public int recipCount;
        public IntPtr recips;
        public int fileCount;
        public IntPtr files;
    }
}

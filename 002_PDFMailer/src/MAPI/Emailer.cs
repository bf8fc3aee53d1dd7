/*
 * Hands one file to the system's Simple MAPI mail client as the attachment of a new message. The
 * public SendMail adds the logon-prompt and send-dialog flags and calls the private overload. That
 * overload marshals one file descriptor into unmanaged memory, calls MAPISendMail, and then has
 * Cleanup release that memory before returning the MAPI status code.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace PDFMailer.MAPI
{
    public class Emailer
    {
        const int MAPI_LOGON_UI = 0x00000001;
        const int MAPI_DIALOG = 0x00000008;


        [DllImport("MAPI32.DLL")]
        static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);


        /// <summary>
        /// Returns the raw MAPI status, where 0 is OK and 1 is a user abort, as mapped in
        /// GetErrorDescription.
        /// </summary>
        public int SendMail(string attachement)
        {
            return SendMail(attachement, MAPI_LOGON_UI | MAPI_DIALOG);
        }

        private int SendMail(string attachement, int how)
        {
            int returnValue = 0;
            MapiMessage message = new MapiMessage();
            int fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
            // The block holds exactly one descriptor, which matches fileCount = 1, and Cleanup
            // frees it.
            IntPtr filesPointer = Marshal.AllocHGlobal(fileDescSize);
            message.files = filesPointer;
            message.fileCount = 1;

            MapiFileDesc file = new MapiFileDesc();
            file.position = -1;
            // The display name is the bare file name, so C:\out\report.pdf is named report.pdf,
            // while path keeps the full location to read from.
            file.name = Path.GetFileName(attachement);
            file.path = attachement;

            // false is passed because the block is freshly allocated and holds no earlier
            // structure to destroy.
            Marshal.StructureToPtr(file, filesPointer, false);

            // A zero session handle lets MAPI log on by itself, prompting if needed because of
            // MAPI_LOGON_UI, and a zero UI parameter gives the dialog no parent window.
            returnValue = MAPISendMail(new IntPtr(0), new IntPtr(0), message, how, 0);

            GetErrorDescription(returnValue);

            Cleanup(ref message);

            return returnValue;
        }


        private void Cleanup(ref MapiMessage msg)
        {
            int fileDescSize;
            IntPtr ptr = IntPtr.Zero;

            if (msg.files != IntPtr.Zero)
            {
                fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
                ptr = msg.files;

                // Each descriptor's marshaled fields are destroyed, stepping by the struct size,
                // before the block itself is freed.
                for (int i = 0; i < msg.fileCount; i++)
                {
                    Marshal.DestroyStructure(ptr, typeof(MapiFileDesc));
                    ptr = IntPtr.Add(ptr, fileDescSize);
                }

                Marshal.FreeHGlobal(msg.files);
            }
        }

        private string GetErrorDescription(int errorCode)
        {
            switch (errorCode)
            {
                case 0: { return "OK"; }
                case 1: { return "User abort"; }
                case 2: { return "General MAPI failure"; }
                case 3: { return "Login failure"; }
                case 4: { return "Disk full"; }
                case 5: { return "Insufficient memory"; }
                case 6: { return "Access denied"; }
                case 7: { return "ULONG 7"; }
                case 8: { return "Too many sessions"; }
                case 9: { return "Too many files were specified"; }
                case 10: { return "Too many recipients were specified"; }
                case 11: { return "A specified attachment was not found"; }
                case 12: { return "Attachment open failure"; }
                case 13: { return "Attachment write failure"; }
                case 14: { return "Unknown recipient"; }
                case 15: { return "Bad recipient type"; }
                case 16: { return "No messages"; }
                case 17: { return "Invalid message"; }
                case 18: { return "Text too large"; }
                case 19: { return "Invalid session"; }
                case 20: { return "Type not supported"; }
                case 21: { return "A recipient was specified ambiguously"; }
                case 22: { return "Message in use"; }
                case 23: { return "Network failure"; }
                case 24: { return "Invalid edit fields"; }
                case 25: { return "Invalid recipients"; }
                case 26: { return "Not supported"; }
                // Codes past 26 fall through here, so 30 yields "ULONG 30".
                default: { return string.Format("ULONG {0}", errorCode); }
            }
        }

    }
}

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.TextOverlay
{
    /// <summary>
    /// Wraps the Win32 caret for one control. The caret is made on that control's window handle, so
    /// position, show and hide all refer to that window.
    /// </summary>
    public class Win32CaretManager : IDisposable
    {
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool CreateCaret(IntPtr hWnd, IntPtr hBmp, int w, int h);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetCaretPos(int x, int y);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ShowCaret(IntPtr hWnd);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool DestroyCaret();
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool HideCaret(IntPtr hWnd);

        const int DEFAULT_HEIGHT = 10;
        private bool _caretCreated;
        private Control _control;

        public Win32CaretManager(Control control)
        {
            _caretCreated = false;
            _control = control;
        }

        public bool Create(int caretHeight)
        {
            if (_caretCreated)
            {
                // A thread owns only one caret, so the existing one is destroyed before a new
                // shape is made.
                DestroyCaret();
            }

            if (_control == null)
            {
                return false;
            }

            // A null bitmap gives a solid caret, here 1 pixel wide. Reading Handle creates the
            // control's window handle if it does not exist yet.
            _caretCreated = CreateCaret(_control.Handle, IntPtr.Zero, 1, caretHeight);
            return _caretCreated;
        }

        public bool SetPos(int x, int y)
        {
            if (!_caretCreated)
            {
                return false;
            }

            // Coordinates are in the client area of the control the caret was created on.
            return SetCaretPos(x, y);
        }

        public bool Show()
        {
            if (!_caretCreated)
            {
                // Creates a caret of the default height on demand, so Show works before Create.
                // SetPos does not do this and returns false instead.
                _caretCreated = Create(DEFAULT_HEIGHT);
            }

            if (!_caretCreated)
            {
                return false;
            }

            // Win32 counts hides, so each HideCaret needs a matching ShowCaret before the caret is
            // visible again.
            return ShowCaret(_control.Handle);
        }

        public bool Hide()
        {
            if (!_caretCreated)
            {
                _caretCreated = Create(DEFAULT_HEIGHT);
            }

            if (!_caretCreated)
            {
                return false;
            }

            return HideCaret(_control.Handle);
        }

        public bool Destroy()
        {
            if (!_caretCreated)
            {
                return false;
            }

            bool destroyed = DestroyCaret();
            // The flag stays set if DestroyCaret fails, so a later Destroy can try again.
            _caretCreated = !destroyed;
            return destroyed;
        }

        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Win32CaretManager()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (_control != null)
                {
                    _control.Dispose();
                    _control = null;
                }
            }

            if (_caretCreated)
            {
                DestroyCaret();
            }
        }
        #endregion
    }
}

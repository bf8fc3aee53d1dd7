/*
 * Drives a one-pixel-wide text caret for a single control, through the user32 caret calls on
 * Windows and elsewhere through a black Panel added to the control whose visibility a timer
 * toggles. The private methods named after the user32 functions choose the path. The public
 * Create, SetPos, Show, Hide and Destroy guard them with _caretCreated: SetPos and Destroy fail
 * until a caret exists, while Show and Hide first create one 10 px high. Create replaces any
 * earlier caret, and Dispose disposes the constructor's control as well as the caret.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PDFEditor.PDFViewer.TextOverlay
{
    public class Win32CaretManager : IDisposable
    {
        [DllImport("user32.dll", EntryPoint = "CreateCaret", SetLastError = true)]
        static extern bool User32CreateCaret(IntPtr hWnd, IntPtr hBmp, int w, int h);
        [DllImport("user32.dll", EntryPoint = "SetCaretPos", SetLastError = true)]
        static extern bool User32SetCaretPos(int x, int y);
        [DllImport("user32.dll", EntryPoint = "ShowCaret", SetLastError = true)]
        static extern bool User32ShowCaret(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "DestroyCaret", SetLastError = true)]
        static extern bool User32DestroyCaret();
        [DllImport("user32.dll", EntryPoint = "HideCaret", SetLastError = true)]
        static extern bool User32HideCaret(IntPtr hWnd);

        /// <summary>
        /// Height used when Show or Hide has to create the caret on its own.
        /// </summary>
        const int DEFAULT_HEIGHT = 10;
        /// <summary>
        /// True between a successful create and a successful destroy; each public method checks it
        /// before calling the platform functions.
        /// </summary>
        private bool _caretCreated;
        private Control _control;

        /// <summary>
        /// user32 exists only on Windows. Elsewhere the caret is a thin line drawn in the control,
        /// blinking on a timer; the methods below stand for the user32 calls of the same name.
        /// </summary>
        private static readonly bool HasUser32 = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private Panel _drawnCaret;
        private Timer _blinkTimer;

        private bool CreateCaret(IntPtr hWnd, IntPtr hBmp, int w, int h)
        {
            if (HasUser32)
                return User32CreateCaret(hWnd, hBmp, w, h);
            // Like the Win32 caret, it starts hidden and replaces the previous one.
            DestroyDrawnCaret();
            // Height is clamped to at least 1 px so a zero height still gives a line; the panel
            // stays hidden until ShowCaret.
            _drawnCaret = new Panel { BackColor = Color.Black, Size = new Size(w, Math.Max(h, 1)), Visible = false };
            // Blinking follows the system caret blink time but is never faster than every 100 ms.
            _blinkTimer = new Timer { Interval = Math.Max(SystemInformation.CaretBlinkTime, 100) };
            // Each tick flips visibility, giving the on/off blink.
            _blinkTimer.Tick += (sender, e) => _drawnCaret.Visible = !_drawnCaret.Visible;
            _control.Controls.Add(_drawnCaret);
            return true;
        }

        private bool SetCaretPos(int x, int y)
        {
            if (HasUser32)
                return User32SetCaretPos(x, y);
            _drawnCaret.Location = new Point(x, y);
            return true;
        }

        private bool ShowCaret(IntPtr hWnd)
        {
            if (HasUser32)
                return User32ShowCaret(hWnd);
            _drawnCaret.Visible = true;
            // The caret becomes visible at once and then blinks, so it appears without waiting a
            // full interval.
            _blinkTimer.Start();
            return true;
        }

        private bool HideCaret(IntPtr hWnd)
        {
            if (HasUser32)
                return User32HideCaret(hWnd);
            // The timer is stopped before hiding so the blink does not turn the caret back on.
            _blinkTimer.Stop();
            _drawnCaret.Visible = false;
            return true;
        }

        private bool DestroyCaret()
        {
            if (HasUser32)
                return User32DestroyCaret();
            DestroyDrawnCaret();
            return true;
        }

        private void DestroyDrawnCaret()
        {
            if (_drawnCaret == null)
                return;
            _blinkTimer.Dispose();
            // Disposing a child control also takes it out of its parent.
            _drawnCaret.Dispose();
            _blinkTimer = null;
            _drawnCaret = null;
        }

        public Win32CaretManager(Control control)
        {
            _caretCreated = false;
            _control = control;
        }

        /// <summary>
        /// Returns false without creating when there is no control; an existing caret is destroyed
        /// first, and the width is always 1 px.
        /// </summary>
        public bool Create(int caretHeight)
        {
            if (_caretCreated)
            {
                DestroyCaret();
            }

            if (_control == null)
            {
                return false;
            }

            _caretCreated = CreateCaret(_control.Handle, IntPtr.Zero, 1, caretHeight);
            return _caretCreated;
        }

        public bool SetPos(int x, int y)
        {
            if (!_caretCreated)
            {
                return false;
            }

            // Coordinates are in the control's client area, which both SetCaretPos and the Panel's
            // Location use.
            return SetCaretPos(x, y);
        }

        public bool Show()
        {
            if (!_caretCreated)
            {
                // Creates a default caret on demand so Show works before any explicit Create.
                _caretCreated = Create(DEFAULT_HEIGHT);
            }

            if (!_caretCreated)
            {
                return false;
            }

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

            // A failed destroy leaves the caret marked as created, so a later Destroy or Dispose
            // tries again.
            bool destroyed = DestroyCaret();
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

                // The control is owned here: disposing the manager disposes it too.
                if (_control != null)
                {
                    _control.Dispose();
                    _control = null;
                }
            }

            // The drawn caret is a control, which the finalizer's thread must not touch.
            if (_caretCreated && (disposing || HasUser32))
            {
                DestroyCaret();
            }
        }
        #endregion
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>The editor started through its own Program.Main, in the test process, under Xvfb.</summary>
    static class Editor
    {
        /// <summary>
        /// Runs Program.Main on its own UI thread, asks <paramref name="ready"/> on that thread until
        /// it holds (its asserts fail the test), then closes the window. The set-as-default prompt
        /// that a first start shows is answered No.
        /// </summary>
        public static void Run(string[] args, Func<Form, bool> ready)
        {
            Form before = Program.Form;
            Exception failure = null;
            Thread ui = new Thread(() =>
            {
                try { Program.Main(args); }
                catch (Exception e) { failure = e; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                DateTime deadline = DateTime.Now.AddSeconds(60);
                while (true)
                {
                    Assert.Null(failure);
                    Form window = Program.Form;
                    Func<bool> poll = () =>
                    {
                        foreach (FrmSetAsDefault prompt in Application.OpenForms.OfType<FrmSetAsDefault>().ToList())
                            prompt.DialogResult = DialogResult.No;
                        return ready(window);
                    };
                    if (window != null && window != before && window.Visible && (bool)window.Invoke(poll))
                        break;
                    Assert.True(DateTime.Now < deadline, "The editor did not reach the expected state.");
                    Thread.Sleep(200);
                }
            }
            finally
            {
                if (Program.Form != before && ui.IsAlive)
                    Program.Form.BeginInvoke((Action)Program.Form.Close);
                Assert.True(ui.Join(30000), "The editor did not close.");
            }
            Assert.Null(failure);
        }

        public static T Field<T>(Form window, string name)
        {
            return (T)window.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        public static int DarkPixels(Control control)
        {
            Rectangle onScreen = control.RectangleToScreen(control.ClientRectangle);
            using (Bitmap bitmap = new Bitmap(onScreen.Width, onScreen.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(onScreen.Location, Point.Empty, onScreen.Size);
                int dark = 0;
                for (int y = 0; y < bitmap.Height; y += 2)
                    for (int x = 0; x < bitmap.Width; x += 2)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.1f)
                            dark += 4;
                return dark;
            }
        }
    }
}

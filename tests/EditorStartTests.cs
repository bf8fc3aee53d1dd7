using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>The editor started through its own Program.Main, in this process, under Xvfb.</summary>
    public class EditorStartTests
    {
        [Fact]
        public void StartedWithATwoPagePdfItShowsOneTabOnPageOneOfTwoWithThePageRendered()
        {
            string pdf = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + " two pages.pdf");
            File.WriteAllBytes(pdf, TwoPagePdf());
            try
            {
                RunEditor(new[] { pdf }, window =>
                {
                    TabControl tabs = Field<TabControl>(window, "tabControlPages");
                    if (tabs.TabCount != 1 || Field<TextBox>(window, "txtPageNumber").Text != "1 of 2")
                        return false;
                    Assert.Equal(Path.GetFileName(pdf), tabs.TabPages[0].Text.Trim());
                    // The first page is black all over and the second white, so a view that shows
                    // black has drawn the first page.
                    Control view = tabs.TabPages[0].Controls["scrollablePdfView"];
                    return DarkPixels(view) > view.Width * view.Height / 10;
                });
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void StartedWithNoFileItShowsNoTabAndTheEditingButtonsAreDisabled()
        {
            RunEditor(new string[0], window =>
            {
                Assert.Equal(0, Field<TabControl>(window, "tabControlPages").TabCount);
                foreach (string button in new[] { "btnSaveAs", "btnPrint", "btnTextOverlay", "btnInsertImage", "btnInsertWatermark", "btnDeleteSignature", "btnFontBold", "btnUndo" })
                    Assert.False(Field<RibbonItem>(window, button).Enabled, button);
                Assert.True(Field<RibbonItem>(window, "btnOpenFile").Enabled);
                return true;
            });
        }

        /// <summary>
        /// Runs Program.Main on its own UI thread, asks <paramref name="ready"/> on that thread until
        /// it holds (its asserts fail the test), then closes the window. The set-as-default prompt
        /// that a first start shows is answered No.
        /// </summary>
        static void RunEditor(string[] args, Func<Form, bool> ready)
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

        static T Field<T>(Form window, string name)
        {
            return (T)window.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        static int DarkPixels(Control control)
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

        /// <summary>A PDF of two 300 x 400 pt pages, the first filled black, the second empty.</summary>
        static byte[] TwoPagePdf()
        {
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 5 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 4 0 R >>",
                "<< /Length 20 >>\nstream\n0 g 0 0 300 400 re f\nendstream",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] /Contents 6 0 R >>",
                "<< /Length 0 >>\nstream\n\nendstream",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}

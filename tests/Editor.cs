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
        /// Runs Program.Main on its own UI thread and polls each step on that thread until it holds
        /// (a step's asserts fail the test), one after the other, then closes the window, answering
        /// No to a prompt to save. The set-as-default prompt that a first start shows is answered No.
        /// A step that opens a modal dialog must do it through <see cref="Later"/>.
        /// </summary>
        public static void Run(string[] args, params Func<Form, bool>[] steps)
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
                for (int i = 0; i < steps.Length; i++)
                {
                    if (steps[i] == Quits)
                    {
                        Assert.True(ui.Join(60000), "The editor did not quit.");
                        break;
                    }
                    DateTime deadline = DateTime.Now.AddSeconds(60);
                    while (true)
                    {
                        Assert.Null(failure);
                        Form window = Program.Form;
                        Func<bool> poll = () =>
                        {
                            AnswerStartPrompt();
                            return steps[i](window);
                        };
                        if (window != null && window != before && window.IsHandleCreated && window.Visible && (bool)window.Invoke(poll))
                            break;
                        Assert.True(DateTime.Now < deadline, "The editor did not reach the state of step " + (i + 1) + ".");
                        Thread.Sleep(200);
                    }
                }
            }
            finally
            {
                Form window = Program.Form;
                if (window != before && ui.IsAlive)
                {
                    for (int i = 0; i < 50 && !(window.IsHandleCreated && (bool)window.Invoke((Func<bool>)Idle)); i++)
                        Thread.Sleep(200);
                    window.BeginInvoke((Action)window.Close);
                    for (int i = 0; i < 150 && !ui.Join(200); i++)
                    {
                        try { window.BeginInvoke((Action)(() => { AnswerStartPrompt(); AnswerMessageBox("No"); })); }
                        catch (InvalidOperationException) { }
                    }
                }
                Assert.False(ui.IsAlive, "The editor did not close.");
            }
            Assert.Null(failure);
        }

        static void AnswerStartPrompt()
        {
            if (StartPromptLeftToTest)
                return;
            foreach (FrmSetAsDefault prompt in Application.OpenForms.OfType<FrmSetAsDefault>().ToList())
                prompt.DialogResult = DialogResult.No;
        }

        /// <summary>
        /// Runs the action from a timer tick after the step that calls it returns, as a user's click
        /// comes from an input event, so that a modal dialog it opens does not hold the step: under
        /// Mono a modal dialog shown inside a BeginInvoke callback never ends its loop.
        /// </summary>
        public static bool Later(Action action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 1 };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                action();
            };
            timer.Start();
            return true;
        }

        /// <summary>
        /// Whether the UI thread runs in the window's own message loop, with no dialog's loop and no
        /// DoEvents under it: under Mono a close handled in there loses its quit message.
        /// </summary>
        public static bool Idle()
        {
            string stack = Environment.StackTrace;
            return !stack.Contains(".ShowDialog") && !stack.Contains("Application.DoEvents");
        }

        /// <summary>Clicks the button of an open message box, as a user would; false while none is open.</summary>
        public static bool AnswerMessageBox(string button)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                foreach (Button choice in box.Controls.OfType<Button>())
                    if (choice.Text.Replace("&", "") == button)
                    {
                        choice.PerformClick();
                        return true;
                    }
            return false;
        }

        /// <summary>Types the path into an open file dialog and clicks Open or Save, or Cancel for no path, as a user would; false while none is open.</summary>
        public static bool AnswerFileDialog(string path)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm").ToList())
            {
                object dialog = Private(form, "owner");
                if (dialog is FileDialog)
                {
                    ((ComboBox)Private(dialog, "fileNameComboBox")).Text = path;
                    ((Button)Private(dialog, path == null ? "cancelButton" : "openSaveButton")).PerformClick();
                    return true;
                }
            }
            return false;
        }

        public static T Field<T>(Form window, string name)
        {
            return (T)Private(window, name);
        }

        public static object Private(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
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

        /// <summary>Raises a control's protected On... method, as the toolkit does for a user's key, click, scroll or drop.</summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>The document view of the selected tab.</summary>
        public static Control View(Form window)
        {
            return Field<TabControl>(window, "tabControlPages").SelectedTab.Controls["scrollablePdfView"];
        }

        /// <summary>Set while a test answers the set-as-default prompt itself.</summary>
        public static bool StartPromptLeftToTest;

        /// <summary>Picks the printer and the pages in an open print dialog and clicks OK, as a user would; false while none is open.</summary>
        public static bool AnswerPrintDialog(string printer, int from, int to)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm").ToList())
            {
                object dialog = Private(form, "owner");
                if (dialog is PrintDialog)
                {
                    ((ComboBox)Private(dialog, "printer_combo")).SelectedItem = printer;
                    ((RadioButton)Private(dialog, "radio_pages")).Checked = true;
                    ((TextBox)Private(dialog, "txtFrom")).Text = from.ToString();
                    ((TextBox)Private(dialog, "txtTo")).Text = to.ToString();
                    ((Button)Private(dialog, "accept_button")).PerformClick();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Types keys (SendKeys syntax) into the window's focused control through Mono's keyboard
        /// driver, one key after the other as a user's keys arrive. SendKeys itself sends to the
        /// active window, and Xvfb without a window manager has none.
        /// </summary>
        public static void Type(Form window, string keys)
        {
            BindingFlags hidden = BindingFlags.Static | BindingFlags.NonPublic;
            MethodInfo parse = typeof(SendKeys).GetMethod("Parse", hidden);
            System.Collections.Queue queue = (System.Collections.Queue)typeof(SendKeys).GetField("keys", hidden).GetValue(null);
            MethodInfo send = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("SendInput", hidden);
            foreach (System.Text.RegularExpressions.Match key in System.Text.RegularExpressions.Regex.Matches(keys, @"[+^%]*(\{[^}]+\}|.)"))
            {
                parse.Invoke(null, new object[] { key.Value });
                send.Invoke(null, new object[] { window.Handle, queue });
                queue.Clear();
                Application.DoEvents();
            }
        }

        /// <summary>The last step of a run in which the editor quits by itself: it holds once Program.Main has returned.</summary>
        public static readonly Func<Form, bool> Quits = window => false;

        /// <summary>
        /// Mono's WindowsFormsSynchronizationContext posts through one control made on the first UI
        /// thread of the process, so in a later run an async completion (such as a download's) would
        /// go to a thread that has ended. Called on the UI thread, it makes that control there anew.
        /// </summary>
        public static void PostToThisThread()
        {
            Control control = new Control();
            control.CreateControl();
            typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, control);
        }
    }
}

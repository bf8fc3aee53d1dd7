using System;
using System.Windows.Forms;
using PDFEditor.Startup;

namespace PDFEditor
{
    public static class Program
    {
        /// <summary>
        /// The main window, or null while it is not created yet.
        /// </summary>
        public static MainWindow Form { get; private set; }

        /// <summary>
        /// Arguments starting with "/u:" (such as /u:manual-check) are commands, the others files to
        /// open. Both are queued in TimerStarter, which hands them to the window once it is shown.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            foreach (string arg in args)
            {
                if (arg.StartsWith("/u:", StringComparison.OrdinalIgnoreCase))
                    TimerStarter.Command = arg;
                else
                    TimerStarter.AddFileToOpen(arg);
            }

            Form = new MainWindow();
            Form.Shown += (sender, e) => TimerStarter.Enable();
            Application.Run(Form);
        }
    }
}

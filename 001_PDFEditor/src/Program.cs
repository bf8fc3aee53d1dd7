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
        /// A launch with files or a command hands them to the editor already running, if any, and
        /// ends; otherwise it opens the window and takes those of later launches.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length > 0 && SingleInstance.TransferParameters(args) == EParametersTransferStatus.Transferred)
                return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            QueueArguments(args);

            Form = new MainWindow();
            SingleInstance instance = new SingleInstance();
            instance.ArgumentsReceived += (sender, e) =>
            {
                QueueArguments(e.Args);
                TimerStarter.Enable();
            };
            instance.Listen();
            // Also when the window is gone but the process is not yet, later launches must not be
            // handed to it.
            Form.Disposed += (sender, e) => instance.Dispose();
            Form.Shown += (sender, e) => TimerStarter.Enable();
            Application.Run(Form);
        }

        /// <summary>
        /// Arguments starting with "/u:" (such as /u:manual-check) are commands, the others files to
        /// open. Both are queued in TimerStarter, which hands them to the window once it is shown.
        /// </summary>
        private static void QueueArguments(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith("/u:", StringComparison.OrdinalIgnoreCase))
                    TimerStarter.Command = arg;
                else
                    TimerStarter.AddFileToOpen(arg);
            }
        }
    }
}

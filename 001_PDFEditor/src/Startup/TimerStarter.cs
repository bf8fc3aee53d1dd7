/*
 * Queues file names and holds one pending command, both handed to the main form on its UI thread
 * by a 300 ms timer. Each tick runs on a thread-pool thread under _lock. If the form is idle, a
 * tick opens the next queued file. Once the queue is empty, the tick stops the timer and runs any
 * pending command. Callers enqueue files or set Command, then call Enable. The timer turns itself
 * off when it finds nothing queued.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace PDFEditor.Startup
{
    public class TimerStarter
    {
        /// <summary>
        /// Holds only one pending command; a second assignment before the timer runs it replaces
        /// the first.
        /// </summary>
        private static string _command;
        private static Queue<string> _filesToOpen = new Queue<string>();

        /// <summary>
        /// Set while a dequeued file is being handed to the form; a tick that sees it set dequeues
        /// nothing.
        /// </summary>
        private static bool _openingNewFile = false;

        private static readonly int WAIT_MILISECONDS = 300;

        /// <summary>
        /// Elapsed fires off the UI thread, so every form access below goes through Invoke.
        /// </summary>
        private static System.Timers.Timer _timer = new System.Timers.Timer(WAIT_MILISECONDS);

        private static object _lock = new object();
        private static object _lock2 = new object();

        static TimerStarter()
        {
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
        }

        public static void Enable()
        {
            _timer.Enabled = true;
        }

        public static string Command
        {
            set { _command = value; }
        }
        /// <summary>
        /// Locked because the timer thread reads and dequeues the same queue.
        /// </summary>
        public static void AddFileToOpen(string filename)
        {
            lock(_lock)
            { 
                _filesToOpen.Enqueue(filename);
            }
        }

        public static bool HasFilesToOpen()
        {
            lock (_lock)
            {
                return _filesToOpen.Count > 0;
            }
        }


        /// <summary>
        /// Invoke blocks the timer thread until the form has restored, opened and activated, so
        /// files reach the form one at a time.
        /// </summary>
        private static void OpenFile(string fileName)
        {
            if (Program.Form == null) return;
            Action<string> c = (argument) =>
                {
                    if (Program.Form.WindowState == FormWindowState.Minimized)
                    {
                        Program.Form.WindowState = Program.Form.PreviousWindowsState;
                    }
                    Program.Form.OpenFile(argument);
                    Program.Form.Activate();
                };
            Program.Form.Invoke(c, fileName);
        }

        private static void ExecuteCommand()
        {
            // The command is copied and cleared before the UI call, so the form gets the value as
            // it was at this moment.
            string commandNow = _command;
            _command = string.Empty;
            if (Program.Form == null) return;
            Action<string> c = (argument) =>
                {
                    if (Program.Form.WindowState == FormWindowState.Minimized)
                    {
                        Program.Form.WindowState = Program.Form.PreviousWindowsState;
                    }
                    Program.Form.ExecuteSpecialCommand(argument);
                    Program.Form.Activate();
                };
            Program.Form.Invoke(c, commandNow);
        }

        /// <summary>
        /// Files always go before the command. With queue [a, b] and a command set, tick 1 opens a,
        /// tick 2 opens b, and tick 3 disables the timer and runs the command.
        /// </summary>
        private static void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock(_lock)
            {

                if (_filesToOpen.Count == 0)
                {
                    _timer.Enabled = false;
                    if (!string.IsNullOrEmpty(_command))
                    {
                        ExecuteCommand();
                        _command = string.Empty;
                    }
                    return;
                }
                // With no form yet, the queue is kept and the timer keeps running, so a later tick
                // retries.
                if (Program.Form == null) return;


                // A form still loading an earlier file makes this tick a no-op; the file waits for
                // a later tick.
                bool busyOpeningFile = IsFormBusyOpeningAFile();
                if (!busyOpeningFile && !_openingNewFile)
                {
                    _openingNewFile = true;
                    string fileToOpen = _filesToOpen.Dequeue();
                    Application.DoEvents();

                    OpenFile(fileToOpen);
                    _openingNewFile = false;
                }
            }
        }

        /// <summary>
        /// Reads the busy flag on the UI thread and gives false when there is no form.
        /// </summary>
        private static bool IsFormBusyOpeningAFile()
        {
            if (Program.Form == null) return false;
            Func<bool> f = () => Program.Form.IsBusyOpeningAFile;
            return (bool)Program.Form.Invoke(f);
        }
    }
}

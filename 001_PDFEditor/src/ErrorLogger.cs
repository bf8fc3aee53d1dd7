using System;
using System.IO;

namespace PDFEditor
{
    /// <summary>
    /// Appends the exceptions that the editor catches to a log file in the user's application-data
    /// folder. Logging never throws, so it is safe inside any catch block.
    /// </summary>
    public class ErrorLogger
    {
        private static readonly ErrorLogger _instance = new ErrorLogger();
        private readonly object _lock = new object();
        private readonly string _logFile;

        private ErrorLogger()
        {
            _logFile = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "PDFEditor",
                "errors.log");
        }

        public static ErrorLogger Instance
        {
            get { return _instance; }
        }

        public void LogException(Exception exception)
        {
            try
            {
                // Pages are read on several threads, so one write at a time.
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_logFile));
                    File.AppendAllText(_logFile, DateTime.Now.ToString("u") + " " + exception + Environment.NewLine);
                }
            }
            catch
            {
                // The log is a help, not a duty: a failed write is dropped.
            }
        }
    }
}

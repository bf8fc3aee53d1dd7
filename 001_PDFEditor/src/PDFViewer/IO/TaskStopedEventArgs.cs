/*
 * Carries no data; it only signals that a task has stopped.
 */
using System;

namespace PDFEditor.PDFViewer.IO
{
    public class TaskStopedEventArgs:EventArgs
    {
        public TaskStopedEventArgs()
        {
        }
    }
}

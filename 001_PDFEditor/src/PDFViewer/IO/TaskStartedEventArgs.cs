/*
 * Carries no data; it only signals that a task has started.
 */
using System;

namespace PDFEditor.PDFViewer.IO
{
    public class TaskStartedEventArgs:EventArgs
    {
        public TaskStartedEventArgs()
        {
        }
    }
}

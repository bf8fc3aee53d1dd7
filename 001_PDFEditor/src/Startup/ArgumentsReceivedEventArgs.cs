/*
 * Carries an array of argument strings to event handlers.
 */
using System;

namespace PDFEditor.Startup
{
    public class ArgumentsReceivedEventArgs : EventArgs
    {
        public string[] Args
        {
            get;
            set;
        }

        public ArgumentsReceivedEventArgs(string[] Args)
        {
            this.Args = Args;
        }
    }

    
}

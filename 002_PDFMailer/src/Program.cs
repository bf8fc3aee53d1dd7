using System;
using System.Linq;
using System.Windows.Forms;
using PDFMailer.MAPI;


namespace PDFMailer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Without exactly one argument the program exits without opening any mail.
            if (args.Count() != 1) { return; }
            Emailer mailer = new Emailer();
            mailer.SendMail(args[0]);
        }
    }
}

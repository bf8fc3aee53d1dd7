using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace PDFEditor.Startup
{
    /// <summary>
    /// Hands the start parameters of a later launch to the editor that the user already runs, over
    /// a named pipe: the running editor listens on it, a later launch writes its parameters, one a
    /// line, and ends. (A named Mutex would not tell the two apart: Mono does not share it between
    /// processes.)
    /// </summary>
    public class SingleInstance : IDisposable
    {
        private static readonly string PIPE_NAME = "PDFEditor." + Environment.UserName;
        private static readonly int CONNECT_TIMEOUT_MILISECONDS = 200;

        private Thread _listener;
        private volatile bool _stopped;

        /// <summary>
        /// Raised on the listening thread with the parameters of a later launch.
        /// </summary>
        public event EventHandler<ArgumentsReceivedEventArgs> ArgumentsReceived;

        /// <summary>
        /// File names are made full against this launch's folder, since the running editor has its
        /// own; a command such as /u:manual-check is rooted and stays as it is.
        /// </summary>
        public static EParametersTransferStatus TransferParameters(string[] args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.Out))
                {
                    client.Connect(CONNECT_TIMEOUT_MILISECONDS);
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        foreach (string arg in args)
                            writer.WriteLine(Path.Combine(Environment.CurrentDirectory, arg));
                    }
                }
                return EParametersTransferStatus.Transferred;
            }
            catch (UnauthorizedAccessException)
            {
                return EParametersTransferStatus.UnauthorizedUser;
            }
            catch (Exception)
            {
                // No editor runs (the connection timed out), or it could not take the parameters.
                return EParametersTransferStatus.OtherError;
            }
        }

        /// <summary>
        /// Listens until disposed. Where the pipe cannot be made (another editor of the user holds
        /// it), this editor just does not listen.
        /// </summary>
        public void Listen()
        {
            _listener = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (NamedPipeServerStream server = new NamedPipeServerStream(PIPE_NAME, PipeDirection.In))
                        {
                            server.WaitForConnection();
                            if (_stopped)
                                return;
                            List<string> args = new List<string>();
                            StreamReader reader = new StreamReader(server);
                            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                                args.Add(line);
                            if (ArgumentsReceived != null)
                                ArgumentsReceived(this, new ArgumentsReceivedEventArgs(args.ToArray()));
                        }
                    }
                }
                catch (Exception e)
                {
                    ErrorLogger.Instance.LogException(e);
                }
            }) { IsBackground = true, Name = "Parameters of later launches" };
            _listener.Start();
        }

        /// <summary>
        /// Stops listening: the listener, waiting for a launch, is woken by an empty one of our own.
        /// </summary>
        public void Dispose()
        {
            if (_stopped)
                return;
            _stopped = true;
            TransferParameters(new string[0]);
            _listener.Join();
        }
    }
}

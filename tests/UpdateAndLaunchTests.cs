/*
 * Runs the editor's update check against a local fake server, and tests a second editor launch.
 * UpdateServer installs itself as the process-wide default web proxy, so requests keep their real
 * addresses but reach a loopback listener. HTTPS goes through a CONNECT tunnel with a freshly made
 * certificate added to the user's trust store. Setup compiles a tiny installer whose only effect
 * is writing 9.1 to a file, so that file proves a download was started. RunManualCheck first
 * postpones one offer through UpdatesManager, then starts the editor with the manual-check switch
 * and accepts the dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using PDFEditor.Check4Update;
using Xunit;

namespace PDFEditor.Tests
{
    /// <summary>The check for updates with its download and launch, and a second launch handing its file to the running editor.</summary>
    public class UpdateAndLaunchTests
    {
        /// <summary>
        /// The reply offers version 9.1 with a download, notes shown in the dialog, and 3 reminder
        /// days.
        /// </summary>
        const string NewVersion = "{\"last_version\":\"9.1\",\"download_url\":\"http://updates.example/dl/setup.exe\",\"release_notes\":\"Faster pages\",\"reminder_days\":3}";

        static string OnePagePdf()
        {
            return TestPdf.Write(Path.GetRandomFileName() + ".pdf",
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>");
        }

        /// <summary>
        /// The update server, on this machine: the editor reaches it as its web proxy, so the check
        /// keeps its own address. It answers the check with the reply and any other address with the
        /// download, or 404 without one. An https address comes through a CONNECT tunnel and is
        /// answered over TLS with a certificate for updates.example that this run's user trusts.
        /// </summary>
        sealed class UpdateServer : IDisposable
        {
            /// <summary>
            /// Made once per process and shared by every server instance, because creating it runs
            /// openssl.
            /// </summary>
            static readonly X509Certificate2 Certificate = TrustedCertificate();
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, which is read back from
            /// LocalEndpoint.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// The proxy that was in place before this server; Dispose restores it.
            /// </summary>
            readonly IWebProxy _proxy = WebRequest.DefaultWebProxy;
            /// <summary>
            /// Every address asked for, in arrival order, as full URLs; the tests read the first
            /// and last.
            /// </summary>
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

            public UpdateServer(string reply, byte[] download = null)
            {
                _listener.Start();
                // One background thread answers clients one at a time. Stop in Dispose makes
                // AcceptTcpClient throw, which ends the loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                            using (TcpClient client = _listener.AcceptTcpClient())
                            {
                                try { Answer(client.GetStream(), reply, download); }
                                catch (Exception) { } // the client gave up
                            }
                    }
                    catch (Exception) { } // closed
                }) { IsBackground = true }.Start();
                // Set only after the listener has started, so every WebRequest made from now on in
                // this process goes to it.
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
            }

            void Answer(Stream stream, string reply, byte[] download)
            {
                // Through a proxy, the request line carries the absolute URL, so its second word
                // is the full address.
                string[] request = Head(stream).Split(' ');
                string address = request[1];
                if (request[0] == "CONNECT")
                {
                    Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                    SslStream tls = new SslStream(stream);
                    tls.AuthenticateAsServer(Certificate);
                    stream = tls;
                    address = "https://" + address.Replace(":443", "") + Head(stream).Split(' ')[1];
                }
                Requests.Enqueue(address);
                // Only /app/update.html gets the reply; any other path gets the download. A null
                // download becomes a 404 with an empty body.
                byte[] body = new Uri(address).AbsolutePath == "/app/update.html" ? Encoding.UTF8.GetBytes(reply) : download;
                // Connection: close, together with closing the stream, ends each exchange after
                // one response.
                Write(stream, (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: " + (body == null ? 0 : body.Length) + "\r\nConnection: close\r\n\r\n");
                if (body != null)
                    stream.Write(body, 0, body.Length);
                stream.Close();
            }

            static string Head(Stream stream)
            {
                var head = new StringBuilder();
                // Reads one byte at a time so nothing past the header's blank line is consumed. A
                // closed stream throws, and the caller's catch swallows it.
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        throw new EndOfStreamException();
                    head.Append((char)b);
                }
                return head.ToString();
            }

            static void Write(Stream stream, string text)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// A new certificate for updates.example and for nothing else, made with openssl and added
            /// to the Mono trust store of this run's user, whose HOME test.sh makes for the run alone.
            /// </summary>
            static X509Certificate2 TrustedCertificate()
            {
                string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(dir);
                try
                {
                    // A self-signed certificate valid for one day, marked as not a CA, naming only
                    // the update host.
                    Run(dir, "openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=updates.example -addext subjectAltName=DNS:updates.example -addext basicConstraints=critical,CA:FALSE -keyout key.pem -out cert.pem");
                    // Packs the key and certificate into a PKCS#12 file with an empty password,
                    // which is loaded below with the same empty password.
                    Run(dir, "openssl", "pkcs12 -export -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -in cert.pem -inkey key.pem -out cert.pfx");
                    // cert-sync --user adds the certificate to the current user's runtime trust
                    // store, so TLS clients in this process accept it.
                    Run(dir, "cert-sync", "--user cert.pem");
                    return new X509Certificate2(Path.Combine(dir, "cert.pfx"), "");
                }
                finally
                {
                    // The folder and key files are removed once the certificate is loaded into
                    // memory.
                    Directory.Delete(dir, true);
                }
            }

            static void Run(string dir, string command, string arguments)
            {
                var info = new ProcessStartInfo(command, arguments) { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process process = Process.Start(info))
                {
                    // Standard output is drained before waiting, so a full output pipe cannot
                    // stall the child.
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // A non-zero exit fails the test and shows the tool's error output.
                    Assert.True(process.ExitCode == 0, command + ": " + process.StandardError.ReadToEnd());
                }
            }

            public void Dispose()
            {
                // The earlier proxy is restored before the listener stops, so later requests no
                // longer reach this port.
                WebRequest.DefaultWebProxy = _proxy;
                _listener.Stop();
            }
        }

        /// <summary>The new version's installer, which notes in the file given that it ran.</summary>
        static string Setup(string installed)
        {
            // Compiles an executable that writes 9.1 to installed. The editor runs it after
            // downloading, and that file is how the tests see the launch.
            string setup = installed + ".exe";
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = setup },
                "class Setup { static void Main() { System.IO.File.WriteAllText(@\"" + installed + "\", \"9.1\"); } }");
            Assert.Empty(compiled.Errors);
            return setup;
        }

        static void AssertInstalled(string installed)
        {
            // Waits up to 100 tries of 100 ms, 10 s in all, for the installer to write its file.
            for (int i = 0; i < 100 && !File.Exists(installed); i++)
                Thread.Sleep(100);
            Assert.Equal("9.1", File.ReadAllText(installed));
        }

        /// <summary>
        /// Starts the editor with /u:manual-check against a server that offers the new version with
        /// the download given, clicks Update now, then runs the steps. A check at an earlier start
        /// was postponed, so that the check at this start asks nothing.
        /// </summary>
        static void RunManualCheck(byte[] download, params Func<Form, bool>[] steps)
        {
            // The first server answers a direct check before the editor starts. Its callback
            // copies the reminder days and returns false, which postpones the offer.
            using (new UpdateServer(NewVersion))
                new UpdatesManager().CheckForUpdates((string url, string version, string notes, int days, out int reminderDays) =>
                {
                    reminderDays = days;
                    return false;
                }, true);
            // The second server also serves the download for the editor's own run.
            using (new UpdateServer(NewVersion, download))
                Editor.Run(new[] { "/u:manual-check" }, new Func<Form, bool>[] { window =>
                {
                    FrmNewVersionFound2 dialog = Application.OpenForms.OfType<FrmNewVersionFound2>().SingleOrDefault();
                    if (dialog == null)
                        return false;
                    Editor.PostToThisThread();
                    // Clicking OK accepts the offer; the steps passed in follow.
                    Editor.Field<Button>(dialog, "btnOk").PerformClick();
                    return true;
                } }.Concat(steps).ToArray());
        }

        [Fact]
        public void CheckForUpdatesDownloadsTheNewVersionRunsItAndQuits()
        {
            string pdf = OnePagePdf();
            string installed = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string setup = Setup(installed);
            Func<Form, bool> click = FileJobsTests.ClickWhenOpen("btnCheckForUpdates");
            UpdateServer server = null;
            try
            {
                Editor.Run(new[] { pdf },
                    window =>
                    {
                        // Returns false until click reports that the button was clicked.
                        if (!click(window))
                            return false;
                        Editor.PostToThisThread();
                        // Up only now, before the click comes: the check at start went unanswered.
                        server = new UpdateServer(NewVersion, File.ReadAllBytes(setup));
                        return true;
                    },
                    window =>
                    {
                        FrmNewVersionFound2 dialog = Application.OpenForms.OfType<FrmNewVersionFound2>().SingleOrDefault();
                        if (dialog == null)
                            return false;
                        // The notes come from release_notes in the reply.
                        Assert.Equal("Faster pages", Editor.Field<TextBox>(dialog, "txtNotes").Text);
                        Editor.Field<Button>(dialog, "btnOk").PerformClick();
                        return true;
                    },
                    Editor.Quits);
                // The check went over HTTPS with version 1.0 and the manual flag, and the download
                // was fetched last over plain HTTP.
                Assert.StartsWith("https://updates.example/app/update.html?ver=1.0&check=manual&", server.Requests.First());
                Assert.Equal("http://updates.example/dl/setup.exe", server.Requests.Last());
                AssertInstalled(installed);
            }
            finally
            {
                if (server != null)
                    server.Dispose();
                File.Delete(pdf);
                File.Delete(setup);
                File.Delete(installed);
            }
        }

        [Fact]
        public void TheManualCheckCommandDownloadsTheNewVersionRunsItAndQuits()
        {
            string installed = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string setup = Setup(installed);
            try
            {
                // Editor.Quits as the only extra step expects the editor to exit after starting
                // the installer.
                RunManualCheck(File.ReadAllBytes(setup), Editor.Quits);
                AssertInstalled(installed);
            }
            finally
            {
                File.Delete(setup);
                File.Delete(installed);
            }
        }

        [Fact]
        public void AFailedDownloadStartsNothing()
        {
            // The editor's error log in application data, removed first so that only this run's
            // entries count.
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFEditor", "errors.log");
            File.Delete(log);
            // A null download makes the server answer 404. The steps wait for the failure text in
            // the label, then for the editor to go idle.
            RunManualCheck(null,
                window => Editor.Field<Label>(window, "lblDownloadProgress").Text.StartsWith("Update download FAILED!"),
                window => Editor.Idle());
            // A start of the empty download fails, and the editor logs it.
            Assert.False(File.Exists(log) && File.ReadAllText(log).Contains("Process.Start"));
        }

        /// <summary>
        /// The editor is 1.0 (1.0.0.0): a server that names that release with more parts offers
        /// nothing, and an offer without reminder days is postponed for 3 days.
        /// </summary>
        [Theory]
        [InlineData("{\"last_version\":\"1.0.0\"}", true, 0)]
        [InlineData("{\"last_version\":\"9.1\",\"download_url\":\"http://updates.example/dl/setup.exe\"}", false, 3)]
        public void ACheckOffersOnlyANewerReleaseWithThreeReminderDaysUnlessTheServerSaysOtherwise(string reply, bool upToDate, int reminderDaysOffered)
        {
            // Stays 0 when the callback is never called.
            int offered = 0;
            using (new UpdateServer(reply))
            {
                // CheckForUpdates returns true when nothing newer is offered. 1.0.0 counts as the
                // same release as 1.0, so it makes no offer. The 9.1 reply has no reminder_days,
                // so its offer carries 3.
                Assert.Equal(upToDate, new UpdatesManager().CheckForUpdates((string url, string version, string notes, int days, out int reminderDays) =>
                {
                    offered = reminderDays = days;
                    return false;
                }, true));
            }
            Assert.Equal(reminderDaysOffered, offered);
        }

        /// <summary>
        /// With no UpdateServer the default proxy is left unchanged, the request fails, and
        /// CheckForUpdates lets the WebException through.
        /// </summary>
        [Fact]
        public void ACheckThatReachesNoServerFailsWithTheNetworkError()
        {
            // No update server: the check goes to the closed port of the test runs.
            Assert.Throws<WebException>(() => new UpdatesManager().CheckForUpdates((string url, string version, string notes, int days, out int reminderDays) =>
            {
                reminderDays = days;
                return false;
            }, true));
        }

        [Fact]
        public void ASecondLaunchWithAFileHandsItToTheRunningEditorAndEnds()
        {
            // The file is later passed by name only, relative to the second process's working
            // folder.
            string pdf = OnePagePdf();
            Process second = null;
            try
            {
                Editor.Run(new string[0],
                    window =>
                    {
                        // As a user types it in a shell in the file's folder.
                        second = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin.Dir, "PDFEditor.exe") + "\" " + Path.GetFileName(pdf))
                        {
                            UseShellExecute = false,
                            WorkingDirectory = Path.GetDirectoryName(pdf),
                        });
                        // Process.Start returns at once; the next step polls for the outcome.
                        return true;
                    },
                    window =>
                    {
                        TabControl tabs = Editor.Field<TabControl>(window, "tabControlPages");
                        // Waits until the running editor has one tab and the second process has
                        // exited.
                        if (tabs.TabCount != 1 || !second.HasExited)
                            return false;
                        // The tab's Name is the full path, so the relative name was resolved
                        // before it was handed over.
                        Assert.Equal(pdf, tabs.SelectedTab.Name);
                        // Exit code 0: the second launch ended normally after handing its file to
                        // the running editor.
                        Assert.Equal(0, second.ExitCode);
                        return true;
                    });
            }
            finally
            {
                // Kills the second process if the test stopped while it was still running.
                if (second != null && !second.HasExited)
                    second.Kill();
                File.Delete(pdf);
            }
        }
    }
}

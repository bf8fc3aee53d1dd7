/*
 * Checks for newer application versions, offers them in a dialog, downloads the chosen installer
 * to the temp folder, then runs it and quits the application. A check starts on the main window's
 * Load, on the ribbon button, or through ExecuteSpecialCommand. Each check creates an
 * UpdatesManager and hands it DownloadUpdateCallback. On Yes, that callback starts an asynchronous
 * FileDownloader. Its events go either to the window handlers (label progress, delayed clearing,
 * an exit that waits for modal dialogs) or, when ShowInTasksBar is set, to the Isolated handlers.
 * _downloadingUpdate and _downloadedFile are shared between the callback and the completion
 * handlers, and CheckIsBussy reads the flag to keep the application open during a download.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.ComponentModel;
using PDFEditor.Check4Update;

namespace PDFEditor.MainWindowControl
{
    public class UpdatesController : ControllerBase
    {
        #region Fields

        private const string FILE_DIALOG_SAVEUPDATE_TITLE = "Save Update";
        private const string FILE_DIALOG_SAVEUPDATE_FILTER = "All files|*.*";

        private const string FILE_DIALOG_DOWNLOADINPROGRESS_TITLE = "{0}";
        private const string FILE_DIALOG_DOWNLOADINPROGRESS_MESSAGE = "A newer version of the application is currently downloading!"
                                                                    + "{0}Please wait for the download to complete before closing the application!";

        /// <summary>
        /// When true, the new-version dialog shows in the taskbar, downloads use the Isolated
        /// handlers (no progress label, immediate exit), and ExecuteCheckForUpdatesAuto waits for
        /// the download to end. DownloadUpdateCallback reads it when choosing handlers, so it must
        /// be set before a check starts.
        /// </summary>
        public bool ShowInTasksBar = false;
        private Label lblDownloadProgress;
        private MainWindow mainWindow;
        private MyRibbonButton btnCheckForUpdates;
        private FileDownloader _fileDownloader;
        /// <summary>
        /// True from the moment DownloadUpdateCallback starts a download until either completion
        /// handler runs, whatever the outcome; CheckIsBussy and the wait loop in
        /// ExecuteCheckForUpdatesAuto read it.
        /// </summary>
        private bool _downloadingUpdate;
        /// <summary>
        /// Full temp path of the installer being downloaded, set before the download starts and
        /// launched by the completion handlers on success.
        /// </summary>
        private string _downloadedFile;

        /// <summary>
        /// Milliseconds the final download status stays in the label before a background thread
        /// clears it.
        /// </summary>
        private const int WAIT_BEFORE_CLEAR_DOWNLOAD_COMPLETE_NOTIFICATION = 3000; // 3seconds

        #endregion

        #region Constructors

        public UpdatesController(MainWindow mainWindow, MyRibbonButton btnCheckForUpdates, Label lblDownloadProgress)
        {
            // With a null window the controller keeps no references and hooks no events, so none
            // of its handlers ever run.
            if (mainWindow == null)
                return;
            this.mainWindow = mainWindow;
            this.btnCheckForUpdates = btnCheckForUpdates;
            this.lblDownloadProgress = lblDownloadProgress;

            this.btnCheckForUpdates.Click += new EventHandler(btnCheckForUpdates_Click);
            this.mainWindow.Load += new EventHandler(mainWindow_Load);

            // This first downloader is wired to the window handlers; DownloadUpdateCallback
            // replaces it with a fresh instance for every download.
            this._fileDownloader = new FileDownloader();
            this._fileDownloader.DownloadFileCompleted += new AsyncCompletedEventHandler(_fileDownloader_DownloadFileCompleted);
            this._fileDownloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_fileDownloader_DownloadProgressChanged);
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Runs a check as soon as the window loads, passing false like the auto check; failures
        /// are only logged, so no message box appears at startup.
        /// </summary>
        void mainWindow_Load(object sender, EventArgs e)
        {
            try
            {
                UpdatesManager updatesManager = new UpdatesManager();
                updatesManager.CheckForUpdates(DownloadUpdateCallback, false);
            }
            catch (Exception exc)
            {
                ErrorLogger.Instance.LogException(exc);
            }
        }

        void _fileDownloader_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            string downloadProgress = string.Empty;
            // For a ProgressPercentage of 42 the label reads "Update downloaded 42% ...".
            downloadProgress = string.Format("Update downloaded {0}% ...", e.ProgressPercentage);
            lblDownloadProgress.Text = downloadProgress;
            // Update only paints the label: a DoEvents here would run the completion inside it, and
            // Mono's DoEvents drops the quit message that its Application.Exit posts.
            lblDownloadProgress.Update();
        }

        /// <summary>
        /// Ends a download started in window mode. It clears the busy flag first so CheckIsBussy no
        /// longer blocks closing, shows the outcome, and schedules the label to clear. On success
        /// it also runs the installer and arranges the exit. An error takes precedence over
        /// Cancelled when both are set.
        /// </summary>
        void _fileDownloader_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            _downloadingUpdate = false;
            string downloadProgress = string.Empty;
            if (e.Error != null)
            {
                downloadProgress = string.Format("Update download FAILED! {0}", e.Error.Message);
            }
            else if (e.Cancelled)
            {
                downloadProgress = string.Format("Update download CANCELED!");
            }
            else
            {
                downloadProgress = string.Format("Update download completed!");
            }

            lblDownloadProgress.Text = downloadProgress;
            // Pumps messages so the final status is painted before the launch and exit steps
            // below.
            Application.DoEvents();

            // Wait a few seconds after update complete and clear the notification text
            new Thread(new ThreadStart
             (
                delegate
                {
                    // The wait runs on its own thread so the UI thread stays free; the label is
                    // then cleared through Invoke because it belongs to the UI thread.
                    Thread.Sleep(WAIT_BEFORE_CLEAR_DOWNLOAD_COMPLETE_NOTIFICATION);
                    if (mainWindow.InvokeRequired)
                    {
                        ClearDownloadCompleteNotificationCallback d = new ClearDownloadCompleteNotificationCallback(ClearDownloadCompleteNotification);
                        try
                        {
                            // Invoke can throw once the window is gone, as after the exit below;
                            // that case is ignored.
                            mainWindow.Invoke(d);
                        }
                        catch
                        {
                            //silent
                        }
                    }
                    else
                    {
                        ClearDownloadCompleteNotification();
                    }
                }
             )) {Name = "Clear download complete notification" }.Start();

            // A failed or cancelled download stops here, leaving its message in the label until
            // the thread clears it.
            if (e.Error != null || e.Cancelled)
                return;

            // Launch downloaded file
            Application.DoEvents();
            try
            {
                // Starts the downloaded .exe; if starting it fails, the error is logged and the
                // application keeps running.
                Process.Start(_downloadedFile);
                // Under Mono an Application.Exit inside a dialog's loop (such as the set-as-default
                // prompt's at a first start) loses its quit: the dialogs close, and the exit waits
                // for the window's own loop.
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                    if (form.Modal)
                        form.Close();
                // The modal forms are closed over a copy of OpenForms, because closing changes
                // that collection. The exit itself is deferred to Idle, so it runs from the
                // window's loop once every modal dialog has ended.
                Application.Idle += ExitWhenNoDialog;
            }
            catch (Exception exception)
            {
                ErrorLogger.Instance.LogException(exception);
            }
        }

        /// <summary>
        /// Exits from the window's own loop: a dialog stays modal until its loop has ended.
        /// </summary>
        private void ExitWhenNoDialog(object sender, EventArgs e)
        {
            // Idle fires repeatedly, so while any modal form is still open this returns and tries
            // again on a later Idle.
            foreach (Form form in Application.OpenForms)
                if (form.Modal)
                    return;
            // Unhooks before exiting so the exit runs only once even if Idle fires again.
            Application.Idle -= ExitWhenNoDialog;
            Application.Exit();
        }

        /// <summary>
        /// Manual check: passes true and treats a true result as "no newer version", showing a
        /// confirmation; any exception is logged and reported in a message box.
        /// </summary>
        void btnCheckForUpdates_Click(object sender, EventArgs e)
        {
            try
            {
                UpdatesManager updatesManager = new UpdatesManager();
                if (updatesManager.CheckForUpdates(DownloadUpdateCallback, true))
                {
                    // If there is no newer version available, show the window displaying that we have the newesr version
                    MessageBox.Show(mainWindow, "You have the latest version!", "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch(Exception exc)
            {
                ErrorLogger.Instance.LogException(exc);

                MessageBox.Show(mainWindow, "Failed to check for new versions!", "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Matching ignores case, so "/U:Auto-Check" runs the auto check; unknown commands do
        /// nothing, and a null command throws at ToLowerInvariant.
        /// </summary>
        public void ExecuteSpecialCommand(string command)
        {
            switch (command.ToLowerInvariant())
            {
                case "/u:manual-check": ExecuteCheckForUpdatesManual(); break;
                case "/u:auto-check": ExecuteCheckForUpdatesAuto(); break;
            }
        }        

        /// <summary>
        /// Same steps as the ribbon button handler, callable without a click.
        /// </summary>
        public void ExecuteCheckForUpdatesManual()
        {
            try
            {
                UpdatesManager updatesManager = new UpdatesManager();
                if (updatesManager.CheckForUpdates(DownloadUpdateCallback, true))
                {
                    // If there is no newer version available, show the window displaying that we have the newesr version
                    MessageBox.Show(mainWindow, "You have the latest version!", "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception exc)
            {
                ErrorLogger.Instance.LogException(exc);

                MessageBox.Show(mainWindow, "Failed to check for new versions!", "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Passes false and shows no box when up to date. When ShowInTasksBar is set and the result
        /// is false, it blocks until _downloadingUpdate is cleared, so a taskbar-mode caller
        /// returns only after the download ends. If no download was started the flag is already
        /// false and the loop exits at once.
        /// </summary>
        public void ExecuteCheckForUpdatesAuto()
        {
            try
            {
                UpdatesManager updatesManager = new UpdatesManager();
                if (updatesManager.CheckForUpdates(DownloadUpdateCallback, false) == false && ShowInTasksBar)
                {
                	while (_downloadingUpdate)
	                {
	                    // DoEvents keeps messages flowing while waiting; the 100 ms sleep keeps
	                    // the loop from spinning.
	                    Application.DoEvents();
	                    Thread.Sleep(100);
	                }
				}
            }
            catch (Exception exc)
            {
                ErrorLogger.Instance.LogException(exc);
            }
        }

        /// <summary>
        /// Callback for UpdatesManager: shows the new-version dialog modally over the main window
        /// and returns true only when a download has been started. reminderDays starts at
        /// defaultReminderDays and takes the dialog's ReminderDays on every path that reads the
        /// dialog's result, including No and closing the dialog.
        /// </summary>
        private bool DownloadUpdateCallback(string url, string version, string notes, int defaultReminderDays, out int reminderDays)
        {
            reminderDays = defaultReminderDays;
            FrmNewVersionFound2 frmNewVersion = new FrmNewVersionFound2(url, version, notes, defaultReminderDays);
            frmNewVersion.ShowInTaskbar = ShowInTasksBar;

            DialogResult reminderDialogResult = frmNewVersion.ShowDialog(this.mainWindow);

            if (reminderDialogResult == DialogResult.Yes)
            {
                // Generate a temporary local filename
                string localFileName = Guid.NewGuid().ToString() + ".exe";
                // A GUID file name keeps each download from clashing with earlier ones in the temp
                // folder.
                localFileName = Path.Combine(Path.GetTempPath(), localFileName);

                // This sits before the try, so a malformed url throws to the caller's catch
                // instead of showing the download-failed message.
                Uri uri = new Uri(url);

                try
                {
                    reminderDays = frmNewVersion.ReminderDays;

                    // Flag and path are set before the download starts, so the completion handlers
                    // and CheckIsBussy see them however soon the download ends.
                    _downloadingUpdate = true;
                    _downloadedFile = localFileName;

                    // Each download gets a fresh downloader, with the old one's handlers removed
                    // so a completion is not handled twice. Removing a new delegate works because
                    // delegates compare equal by target and method. Window mode gets the label
                    // handlers, taskbar mode the Isolated ones.
                    if (!ShowInTasksBar)
                    {
                        if (_fileDownloader != null)
                        {
                            _fileDownloader.DownloadFileCompleted -= new AsyncCompletedEventHandler(_fileDownloader_DownloadFileCompleted);
                            _fileDownloader.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(_fileDownloader_DownloadProgressChanged);
                        }
                        _fileDownloader = new FileDownloader();
                        _fileDownloader.DownloadFileCompleted += new AsyncCompletedEventHandler(_fileDownloader_DownloadFileCompleted);
                        _fileDownloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_fileDownloader_DownloadProgressChanged);
                    }
                    else
                    {
                        if (_fileDownloader != null)
                        {
                            _fileDownloader.DownloadFileCompleted -= new AsyncCompletedEventHandler(_fileDownloader_DownloadFileCompletedIsolated);
                        }
                        _fileDownloader = new FileDownloader();
                        _fileDownloader.DownloadFileCompleted += new AsyncCompletedEventHandler(_fileDownloader_DownloadFileCompletedIsolated);
                        _fileDownloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(_fileDownloader_DownloadProgressChangedIsolated);
                    }

                    // Starts the download asynchronously; the method returns true at once and the
                    // result arrives later through the handlers.
                    _fileDownloader.DownloadFileAsync(url, _downloadedFile); ;

                    return true;
                }
                catch (Exception exc)
                {
                    // Logged, reported to the user, and the callback returns false.
                    ErrorLogger.Instance.LogException(exc);

                    MessageBox.Show(mainWindow, "Failed to download new version!", "Download Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else if (reminderDialogResult == DialogResult.No)
            {
                // No keeps the reminder days chosen in the dialog and declines the update.
                reminderDays = frmNewVersion.ReminderDays;
                return false;
            }
            else
            {
                // Any other result, such as closing the dialog, is treated like No.
                reminderDays = frmNewVersion.ReminderDays;
                return false; // Default to no
            }

        }


        /// <summary>
        /// Matches ClearDownloadCompleteNotification so it can be passed to Invoke from the timer
        /// thread.
        /// </summary>
        private delegate void ClearDownloadCompleteNotificationCallback();
        
        private void ClearDownloadCompleteNotification()
        {
            lblDownloadProgress.Text = string.Empty;
        }

        #endregion

        #region IController Members

        /// <summary>
        /// Updates have no UI state to refresh and nothing to persist.
        /// </summary>
        public override void UpdateUI()
        {
        }

        public override void SaveState()
        {
        }

        /// <summary>
        /// Called to ask whether closing must wait: while a download runs it shows the wait message
        /// (Environment.NewLine fills its {0}) and returns true, otherwise false.
        /// </summary>
        public override bool CheckIsBussy()
        {
            //Warn if download is still in progress
            if (_downloadingUpdate)
            {
                string msg = string.Format(FILE_DIALOG_DOWNLOADINPROGRESS_MESSAGE, Environment.NewLine);
                MessageBox.Show(mainWindow, msg, string.Format(FILE_DIALOG_DOWNLOADINPROGRESS_TITLE, "Example PDF Editor"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return true;
            }
            return false;
        }

        #endregion

        #region Download Methods

        /// <summary>
        /// Taskbar-mode completion: no label changes. It clears the flag and returns silently on
        /// error or cancellation. On success it starts the installer and calls Application.Exit
        /// directly, without the modal-dialog handling of the window path.
        /// </summary>
        private void _fileDownloader_DownloadFileCompletedIsolated(object sender, AsyncCompletedEventArgs e)
        {
            _downloadingUpdate = false;
            if (e.Error != null)
            {
                return;
            }
            else if (e.Cancelled)
            {
                return;
            }

            // Launch downloaded file
            if (!string.IsNullOrEmpty(_downloadedFile))
            {
                try
                {
                    Process.Start(_downloadedFile);
                    Application.Exit();
                }
                catch (Exception exception)
                {
                    ErrorLogger.Instance.LogException(exception);
                }
            }
        }

        /// <summary>
        /// Taskbar mode shows no progress.
        /// </summary>
        private void _fileDownloader_DownloadProgressChangedIsolated(object sender, DownloadProgressChangedEventArgs e)
        {

        }

        #endregion
    }
}

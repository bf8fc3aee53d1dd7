/*
 * Decides when to ask the update server for a newer release and when to prompt the user about it.
 * CheckForUpdates reads the stored state and queries WebUpdatesChecker at most once per 24 hours
 * unless the check is manual. It compares versions with IsServerVersionNewer and passes a newer
 * release to the caller's DownloadUpdateCallback through NotifyNewVersion, which stamps the
 * reminder state. It returns true only when the server has nothing newer than the installed
 * assembly, and false otherwise, including when the check is skipped.
 */
using System;
using PDFEditor.Properties;

namespace PDFEditor.Check4Update    
{
    public class UpdatesManager
    {


        private const int UPDATE_CHECK_MIN_HOURS = 24;

        /// <summary>
        /// The callback shows the offer. It receives the server's default reminder days and
        /// returns, through reminderDays, the interval that becomes the stored ReminderDays.
        /// </summary>
        public delegate bool DownloadUpdateCallback(string url, string version, 
            string notes, int defaultReminderDays, out int reminderDays);

        public UpdatesManager()
        {
        }

        public bool CheckForUpdates(DownloadUpdateCallback callback, bool manual)
        {
            var installDateUnixTS = UrlParameter.GetInstallDateUnixTS();
            var firstInstallDateUnixTS = UrlParameter.GetFirstInstallDateUnixTS();
            var parameterKT = UrlParameter.GetParameterKT();
            string currentInstalledVersion;
            string lastVersionWasRead;

            currentInstalledVersion = AssemblyDetails.GetApplicationVersion();

            DateTime now = DateTime.Now;

            var model = UpdatesDataIO.ReadDataModel();

            UpdatesDataIO.WriteDataModel(model);


            // Example: last check at 09:00 yesterday and now 10:00 today gives 25 hours, so the
            // server is queried; at 08:00 today it would not be, unless manual.
            if (model.LastCheckForUpdates.AddHours(UPDATE_CHECK_MIN_HOURS) < now || manual)
            {
                lastVersionWasRead = model.LastVersionFound;

                // !manual becomes check=auto in the request. Exceptions from the server check are
                // not caught here and leave CheckForUpdates.
                var response = WebUpdatesChecker.Check(currentInstalledVersion, !manual, 
                    installDateUnixTS, firstInstallDateUnixTS,parameterKT);

                // Against the installed version in full (1.0.0.0): the server may name a release
                // with more parts than the two sent to it, and 1.0.0 is no newer than 1.0.
                if (!IsServerVersionNewer(typeof(UpdatesManager).Assembly.GetName().Version.ToString(), response.LastVersion))
                {
                    model.LastCheckForUpdates = now;
                    model.UpdateFound = false;
                    model.LastVersionFound = response.LastVersion.ToLowerInvariant();
                    UpdatesDataIO.WriteDataModel(model);
                    return true; // no updates
                }

                // according to the current installed version there's an update, now verify if it was the last explicitly reminded to user
                // (because the user autocheck was taken so that the balloon was not visualized)
                if (!IsServerVersionNewer(lastVersionWasRead, response.LastVersion))
                {
                    //check if it expired the reminder days
                    if ((model.LastRemindedDate.AddDays(model.ReminderDays) < now && model.UpdateFound)  || manual)
                    {
                        // Same release as already stored: prompt again only when a pending
                        // update's reminder period has run out, or on a manual check. E.g.
                        // reminded on the 1st with ReminderDays 3 means prompting again after the
                        // 4th.
                        NotifyNewVersion(callback, now, model, response);
                    }
                }
                else
                {
                    // Reached only when both versions parse and the server's is newer than the
                    // stored one. An unparsable stored version takes the reminder path instead.
                    NotifyNewVersion(callback, now, model, response);
                }
            }
            else
            {
                // check reminder
                if (model.LastRemindedDate.AddDays(model.ReminderDays) < now && model.UpdateFound)
                {
                    // Inside the 24-hour window, the server is still queried when a pending
                    // update's reminder has expired, so the prompt carries the server's download
                    // details.
                    var response = WebUpdatesChecker.Check(currentInstalledVersion, !manual,
                    installDateUnixTS, firstInstallDateUnixTS,parameterKT);
                    NotifyNewVersion(callback, now, model, response);
                }
            }

            // Persists the ReminderDays chosen in the callback, which NotifyNewVersion assigns
            // after its own save.
            UpdatesDataIO.WriteDataModel(model);
            return false;

        }

        





        private static void NotifyNewVersion(DownloadUpdateCallback callback, DateTime now, 
            UpdatesDataModel model, CheckUpdateWebResponse response)
        {
            model.LastCheckForUpdates = now;
            model.UpdateFound = true;
            model.LastVersionFound = response.LastVersion.ToLowerInvariant();
            model.LastRemindedDate = now;
            // Saved before the callback, so the new timestamps persist even if the callback
            // throws.
            UpdatesDataIO.WriteDataModel(model);
            int reminderDays;
            var download = callback.Invoke(response.DownloadUrl, response.LastVersion, 
                                response.ReleaseNotes, response.ReminderDays, out reminderDays);
            if (download)
            {
                model.ReminderDays = reminderDays;
            }
            else
            {
                model.ReminderDays = reminderDays;
            }
        }

        /// <summary>
        /// True only when both strings parse as System.Version and the server's is greater. Any
        /// parse failure, including null, yields false. Parts are compared in order, e.g. 1.2.10 is
        /// newer than 1.2.9.
        /// </summary>
        private static bool IsServerVersionNewer(string localVersion, string serverVersion)
        {
            Version versionLocal;

            if (Version.TryParse(localVersion, out versionLocal))
            {
                Version versionServer;
                if (Version.TryParse(serverVersion, out versionServer))
                {
                    return versionServer.CompareTo(versionLocal) > 0;
                }
            }

            return false;
        }

    }
}

/*
 * Queries the update server over HTTP and turns its JSON reply into a CheckUpdateWebResponse.
 * Check builds the request URL with CreateRequest and fetches it with MakeRequest. Failures are
 * logged and then rethrown to the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;

namespace PDFEditor.Check4Update
{
    public class WebUpdatesChecker
    {
        /// <summary>
        /// CreateRequest fills {3} with parameterKT and {4} with firstInstallDateUnixTS, an order
        /// that differs from its parameter order.
        /// </summary>
        private const string URL_CHECK_4_UPDATES = "https://updates.example/app/update.html?" + 
            "ver={0}&check={1}&InstallDate={2}&kt={3}&FirstInstallDate={4}";

        public static CheckUpdateWebResponse Check(
            string currentVersion, bool automaticCheck, 
            string installDateUnixTS, string firstInstallDateUnixTS, string parameterKT)
        {
            try
            {
                var requestUrl = CreateRequest(currentVersion, automaticCheck, 
                    installDateUnixTS, firstInstallDateUnixTS, parameterKT);

                return MakeRequest(requestUrl);
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.LogException(e);
                throw;
            }
        }

        private static string CreateRequest(
            string currentVersion, bool automaticCheck, 
            string installDateUnixTS, string firstInstallDateUnixTS, string parameterKT)
        {
            // E.g. version 2.1 on an automatic check gives ver=2.1&check=auto, followed by the
            // install date, kt and first install date values inserted as given.
            return string.Format(URL_CHECK_4_UPDATES, 
                currentVersion, 
                automaticCheck ? "auto" : "manual",
                installDateUnixTS,
                parameterKT,
                firstInstallDateUnixTS
                );
        }

        private static CheckUpdateWebResponse MakeRequest(string requestUrl)
        {
            try
            {
                var request = WebRequest.Create(requestUrl) as HttpWebRequest;
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    // GetResponse already throws a WebException on error statuses. This check also
                    // rejects other non-200 replies that get through.
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new Exception(String.Format(
                        "Server error (HTTP {0}: {1}).", response.StatusCode, response.StatusDescription));

                    var serializer = new DataContractJsonSerializer(typeof(CheckUpdateWebResponse));
                    // Fields absent from the JSON stay null, while ReminderDays keeps its default
                    // of 3. The stream is read before the using block disposes the response.
                    return serializer.ReadObject(response.GetResponseStream()) as CheckUpdateWebResponse;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.Instance.LogException(e);
                throw;
            }
        }

    }
}

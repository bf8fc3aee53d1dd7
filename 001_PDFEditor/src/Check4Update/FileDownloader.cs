/*
 * Downloads a file from a URL to a local path. The static DownloadFile blocks until the file is
 * written. An instance started with DownloadFileAsync raises its own DownloadProgressChanged and
 * DownloadFileCompleted events, relaying the WebClient's events with this object as the sender.
 */
using System;
using System.Net;
using System.ComponentModel;

namespace PDFEditor.Check4Update
{
    public class FileDownloader
    {
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public event AsyncCompletedEventHandler DownloadFileCompleted;

        public static void DownloadFile(string url, string destination)
        {
            using (WebClient wc = new WebClient()){
                wc.DownloadFile(url, destination);
            }
        }

        public void DownloadFileAsync(string url, string destination)
        {
            using (WebClient wc = new WebClient()){
                wc.DownloadProgressChanged += 
                    new DownloadProgressChangedEventHandler(Client_DownloadProgressChanged);
                wc.DownloadFileCompleted += 
                    new AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                // Returns at once; progress and completion arrive later through the two handlers
                // attached above.
                wc.DownloadFileAsync(new Uri(url), destination);
            }
        }
       
        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The event is null when nobody has subscribed, and this check keeps the relay from
            // throwing then.
            if (DownloadFileCompleted != null)
            {
                DownloadFileCompleted(this, e);
            }
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this, e);
            }
        }
    }

}

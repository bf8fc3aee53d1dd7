/*
 * Holds the update server's JSON reply: the newest version, where to download it, its release
 * notes and how many days to wait before reminding the user again.
 */
using System.Runtime.Serialization;

namespace PDFEditor.Check4Update
{
    [DataContract]
    public class CheckUpdateWebResponse
    {
        [DataMember(Name = "last_version")]
        public string LastVersion { get; set; }

        [DataMember(Name = "download_url")]
        public string DownloadUrl { get; set; }

        [DataMember(Name = "release_notes")]
        public string ReleaseNotes { get; set; }

        [DataMember(Name = "reminder_days")]
        public int ReminderDays
        {
            get { return _reminderDays; }
            set { _reminderDays = value; }
        }
        /// <summary>
        /// The default of 3 covers objects built in code, and SetDefaults restores it for
        /// deserialized ones, so a reply without the field still yields 3.
        /// </summary>
        private int _reminderDays = 3;

        /// <summary>
        /// The serializer runs no field initialisers, so a reply without reminder_days gets the 3 here.
        /// </summary>
        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            _reminderDays = 3;
        }

    }
}

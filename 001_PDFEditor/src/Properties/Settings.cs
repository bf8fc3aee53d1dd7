using System.Configuration;

namespace PDFEditor.Properties
{
    /// <summary>
    /// The user's settings, kept between runs in the user's configuration file.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Mono's settings provider writes every setting that was not changed as empty, which then
        /// reads back as "" or the default; so each one is set again before saving.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        /// <summary>
        /// Whether to ask at start-up to become the default PDF application.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CheckDefault
        {
            get { return (bool)this["CheckDefault"]; }
            set { this["CheckDefault"] = value; }
        }

        /// <summary>
        /// Ticks of the last check for updates.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public long LastCheckForUpdates
        {
            get { return (long)this["LastCheckForUpdates"]; }
            set { this["LastCheckForUpdates"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public int ReminderDays
        {
            get { return (int)this["ReminderDays"]; }
            set { this["ReminderDays"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UpdateFound
        {
            get { return (bool)this["UpdateFound"]; }
            set { this["UpdateFound"] = value; }
        }

        /// <summary>
        /// Starts as a version that any release is newer than, since it is parsed as a version.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.0")]
        public string LastVersionFound
        {
            get { return (string)this["LastVersionFound"]; }
            set { this["LastVersionFound"] = value; }
        }

        /// <summary>
        /// Ticks of the last reminder about a found update.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public long LastRemindedDate
        {
            get { return (long)this["LastRemindedDate"]; }
            set { this["LastRemindedDate"] = value; }
        }
    }
}

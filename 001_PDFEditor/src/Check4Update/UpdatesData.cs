/*
 * Keeps the update-check state in the application settings. UpdatesDataModel holds the values in
 * memory, and UpdatesDataIO copies them to and from Settings.Default. Both dates are stored as
 * tick counts and rebuilt with new DateTime(ticks).
 */
using System;
using PDFEditor.Properties;

namespace PDFEditor.Check4Update    
{
    public class UpdatesDataModel
    {
        public DateTime LastCheckForUpdates { get; set;}
        public bool UpdateFound { get; set; }
        public int ReminderDays { get; set; }
        public string LastVersionFound { get; set; }
        public DateTime LastRemindedDate { get; set; }
    }



    public class UpdatesDataIO
    {
        public static UpdatesDataModel ReadDataModel()
        {
            // Reload drops in-memory setting values, so the model reflects what was last saved.
            Settings.Default.Reload();
            return new UpdatesDataModel
                {
                    LastCheckForUpdates = new DateTime(Settings.Default.LastCheckForUpdates),
                    ReminderDays = Settings.Default.ReminderDays,
                    UpdateFound = Settings.Default.UpdateFound,
                    LastVersionFound = Settings.Default.LastVersionFound,
                    LastRemindedDate = new DateTime(Settings.Default.LastRemindedDate)
                };
        }

        public static void WriteDataModel(UpdatesDataModel model)
        {
            
            // Ticks round-trip exactly through ReadDataModel. A stored 0 reads back as
            // DateTime.MinValue, which is always more than 24 hours in the past.
            Settings.Default.LastCheckForUpdates = model.LastCheckForUpdates.Ticks;
            Settings.Default.ReminderDays = model.ReminderDays;
            Settings.Default.UpdateFound = model.UpdateFound;
            Settings.Default.LastVersionFound = model.LastVersionFound;
            Settings.Default.LastRemindedDate = model.LastRemindedDate.Ticks;
            // Without Save the values stay in memory only, and the next Reload would discard them.
            Settings.Default.Save();
        }


    }
}

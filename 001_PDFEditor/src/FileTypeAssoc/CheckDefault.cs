/*
 * At startup, unless the CheckDefault setting is off, checks the .pdf registration; if it is
 * missing, asks the user through FrmSetAsDefault and associates on Yes.
 */
using System.Windows.Forms;
using PDFEditor.FileTypeAssoc;
using PDFEditor.Properties;


namespace PDFEditor.FileTypeAssoc
{
    public class CheckDefault
    {
        public static void EnsureCheckAtStartup(Form parent)
        {
            // Reload picks up values saved by another run before the flag is read.
            Settings.Default.Reload();
            bool checkAtStartup = Settings.Default.CheckDefault;

            if (checkAtStartup == false)
            {
                // Skip check
                return;
            }

            bool isRegDefaultSuccess = AssociatePdfExtension.IsAssociated();

            if (isRegDefaultSuccess == false)
            {
                FrmSetAsDefault lStartForm = new FrmSetAsDefault();
                // Preset to true, so unless the dialog clears it, the check is turned off for
                // later starts, since the setting stores its inverse.
                lStartForm.SkipCheckAtStartup = true;
                DialogResult lResult = lStartForm.ShowDialog(parent);
                if (lResult == DialogResult.Yes)
                {
                    AssociatePdfExtension.Associate();
                }

                //settings/preferences
                Settings.Default.CheckDefault = !lStartForm.SkipCheckAtStartup;
                lStartForm.Dispose();
                Settings.Default.Save();
            }
        }
    }
}

/*
 * Registers the running executable as the per-user handler for .pdf files under HKEY_CURRENT_USER
 * and checks whether that registration is in effect. Associate drives the flow: TryAssociate
 * writes the ProgID class keys and the .pdf mapping through SetDefaultApplication and clears the
 * Explorer Application override. On Windows 8 and later it then opens the shell's Open With
 * dialog; on earlier versions it moves this executable to the front of the OpenWithList MRU. It
 * finishes by broadcasting an association change. IsAssociated then re-reads the command, icon,
 * UserChoice and Application values, and any failed check brings up a warning. When deleting
 * UserChoice is refused, a helper tool is run elevated and the UserChoice, OpenWithProgids and
 * OpenWithList values are rewritten.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PDFEditor.FileTypeAssoc
{
    public class AssociatePdfExtension
    {
        /// <summary>
        /// Called after registry writes so Explorer picks up the changed file associations; both
        /// item pointers are zero because SHCNE_ASSOCCHANGED carries no items.
        /// </summary>
        [DllImport("Shell32.dll")]
        public static extern void SHChangeNotify( HChangeNotifyEventID wEventId,  HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Used as the class key name under Software\Classes, as the default value of the .pdf key,
        /// and as the Progid that UserChoice must hold for IsUseChoiceSetOk to pass.
        /// </summary>
        static readonly string PROGID = "FreePDFEditor.219584f9-7932-41a4-a99b-57a5482b8720";
        static readonly string DEFAULT_VALUE_NAME = "";
        /// <summary>
        /// Quotes both the executable path and the shell's %1 placeholder, so paths and file names
        /// containing spaces arrive as single arguments.
        /// </summary>
        static readonly string COMMAND_VALUE_FORMAT = "\"{0}\" \"%1\"";
        static readonly string ICON = "icon.ico";

        /// <summary>
        /// The command string is both written by SetDefaultApplication and compared by
        /// IsCommandSetOk, so the two stay in step. For an assembly at C:\App\Editor.exe the result
        /// is "C:\App\Editor.exe" "%1", quotes included.
        /// </summary>
        static string GetExpectedCommandString()
        {
            string fullPath = Assembly.GetExecutingAssembly().Location;

            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string quotedDir = Path.Combine(fullPath, baseDirectory);
            quotedDir = fullPath;

            return string.Format(COMMAND_VALUE_FORMAT, quotedDir);
        }

        /// <summary>
        /// Points to icon.ico in the application base directory, wrapped in quotes; like the
        /// command string, it is shared by the writer and the checker.
        /// </summary>
        static string GetExpectedIconString()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string iconFileName = Path.Combine(baseDirectory, ICON);
            if (iconFileName != null)
            {
                iconFileName = string.Format("\"{0}\"", iconFileName);
            }

            return iconFileName;
        }

        /// <summary>
        /// The four checks run in order, and the first one to fail returns false without reading
        /// any further keys.
        /// </summary>
        public static bool IsAssociated()
        {
            if (!IsCommandSetOk())
            {
                return false;
            }

            if (!IsIconSetOk())
            {
                return false;
            }

            if (!IsUseChoiceSetOk())
            {
                return false;
            }

            // The Explorer Application override must be absent, empty, or equal to this assembly's
            // name, compared case-insensitively.
            string fileName = AssemblyDetails.AssemblyName;
            if (!IsApplicationKey(fileName))
            {
                return false;
            }

            return true;
        }

        private static bool IsCommandSetOk()
        {
            // The per-user classes, where SetDefaultApplication writes: Windows shows them in
            // HKEY_CLASSES_ROOT as well, Mono's registry does not.
            RegistryKey currentUser = Registry.CurrentUser;
            // Each level is opened read-only and checked for null, so a missing key anywhere along
            // Software\Classes\<ProgID>\Shell\Open\Command yields false rather than an exception.
            RegistryKey progKey = currentUser.OpenSubKey(@"Software\Classes\" + PROGID, false);
            if (progKey == null)
            {
                return false;
            }

            // Windows registry key names are case-insensitive, so Shell, Open and Command find the
            // lowercase shell\open\command path that SetDefaultApplication writes.
            progKey = progKey.OpenSubKey("Shell", false);
            if (progKey == null)
            {
                return false;
            }

            progKey = progKey.OpenSubKey("Open", false);
            if (progKey == null)
            {
                return false;
            }

            progKey = progKey.OpenSubKey("Command", false);
            if (progKey == null)
            {
                return false;
            }

            object val = progKey.GetValue(DEFAULT_VALUE_NAME);
            if (val == null)
            {
                return false;
            }

            // A default value of a non-string kind, such as a DWORD, fails the check.
            if (!(val is string))
            {
                return false;
            }

            // The comparison ignores case, so c:\app\editor.exe stored in the registry still
            // matches C:\App\Editor.exe.
            if (((string)val).ToLowerInvariant() != GetExpectedCommandString().ToLowerInvariant())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same pattern as IsCommandSetOk, but reads the DefaultIcon default value and
        /// compares it with GetExpectedIconString.
        /// </summary>
        private static bool IsIconSetOk()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey progKey = currentUser.OpenSubKey(@"Software\Classes\" + PROGID, false);
            progKey = progKey.OpenSubKey("DefaultIcon", false);
            if (progKey == null)
            {
                return false;
            }

            object val = progKey.GetValue(DEFAULT_VALUE_NAME);
            if (val == null)
            {
                return false;
            }

            if (!(val is string))
            {
                return false;
            }

            if (((string)val).ToLowerInvariant() != GetExpectedIconString().ToLowerInvariant())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\UserChoice one
        /// level at a time; if any level is missing, there is no per-user choice for .pdf and the
        /// result is false.
        /// </summary>
        private static bool IsUseChoiceSetOk()
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey userChoiceKey = currentUser.OpenSubKey("Software", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey("Microsoft", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey("Windows", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey("CurrentVersion", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey("Explorer", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey("FileExts", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey(".pdf", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            userChoiceKey = userChoiceKey.OpenSubKey("UserChoice", false);
            if (userChoiceKey == null)
            {
                return false;
            }

            // Because "" is passed as the default, a missing Progid comes back as an empty string;
            // it then fails the comparison with PROGID below rather than the null check.
            object val = userChoiceKey.GetValue("Progid", "", RegistryValueOptions.None);
            if (val == null)
            {
                return false;
            }

            if (!(val is string))
            {
                return false;
            }

            // Unlike the command and icon checks, this comparison is case-sensitive.
            if ((string)val != PROGID)
            {
                return false;
            }

            // On Windows 8 or later, a Hash value is demanded only when MustHaveHash says the
            // OpenWithList MRU needs one; on older versions the Progid match alone is enough.
            if (IsWindows8OrNewer())
            {
                if (MustHaveHash(AssemblyDetails.AssemblyName))
                {
                    val = userChoiceKey.GetValue("Hash", "", RegistryValueOptions.None);
                    if (val == null)
                    {
                        return false;
                    }

                    if (!(val is string))
                    {
                        return false;
                    }

                    // With "" as the default, a missing Hash value reaches this check as an empty
                    // string and fails.
                    if (string.IsNullOrEmpty((string)val))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Success is judged only by re-reading the registry afterwards, because TryAssociate
        /// reports nothing; the warning appears whenever IsAssociated is still false, whichever
        /// step fell short.
        /// </summary>
        public static void Associate()
        {
            TryAssociate();
            if (!IsAssociated())
            {
                string message = "The application failed to set itself as the default PDF viewer. You may have better success trying again while running it using the \"run as administrator\" option.";
                MessageBox.Show(message, "Set as default", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The order matters. The class keys and .pdf mapping are written first, and the
        /// Application override is removed next so IsApplicationKey can pass. The per-user choice
        /// is refreshed after that, and the shell is notified last so it sees every change.
        /// </summary>
        private static void TryAssociate()
        {
            try
            {
                string exeName = AssemblyDetails.AssemblyName;
                string exeFilePath = AssemblyDetails.AssemblyDirectory;
                string tempPath = Path.GetTempPath();
                // This path names .pdf inside the temp folder and is handed to the Open With
                // dialog on Windows 8 and later.
                string tempPDFPath = Path.Combine(tempPath, ".pdf");

                // The int result of SetDefaultApplication is not inspected here; failures show up
                // later through IsAssociated.
                SetDefaultApplication(exeFilePath, exeName);
                SetApplicationKey();
                if (IsWindows8OrNewer())
                {
                    // ShowOpenWithDialog blocks until rundll32 exits, so the notification below
                    // runs only after the user closes the dialog.
                    ShowOpenWithDialog(tempPDFPath);
                }
                else
                {
                    // On earlier versions, the MRU order is rewritten directly instead of asking
                    // the user.
                    UpdateMRU(exeName);
                }
                SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false when the OpenWithList key is missing or its MRU is empty. A single MRU
        /// entry needs no hash only if that entry is this executable; more than one entry always
        /// requires a hash.
        /// </summary>
        private static bool MustHaveHash(string exeName)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            string openWithList = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithList";
            RegistryKey openWithListKey = currentUser.OpenSubKey(openWithList, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
            // A missing OpenWithList key means no hash is required.
            if (openWithListKey == null)
            {
                return false;
            }
            // Value names are read up front so the loop below can find the one entry that MRUList
            // names.
            string[] valueNames = openWithListKey.GetValueNames();

            string mruList = string.Empty;
            string hash = string.Empty;
            mruList = openWithListKey.GetValue("MRUList") as string;
            if (string.IsNullOrEmpty(mruList))
            {
                return false;
            }

            // MRUList holds one character per entry, so a length above one means several handlers
            // are listed; for "ab" the method returns true without looking at the entries.
            if (mruList.Length > 1)
            {
                return true;
            }

            // With a single-letter MRUList such as "a", the loop looks for the value named "a",
            // ignoring case; if no value has that name, the loop ends and the method returns true.
            foreach (string valueName in valueNames)
            {
                if (!string.IsNullOrEmpty(valueName))
                {
                    if (valueName.ToLowerInvariant() == mruList.ToLowerInvariant())
                    {
                        string itemKey = openWithListKey.GetValue(valueName) as string;
                        // Only the entry that MRUList names is looked at; the method returns on it.
                        return itemKey.ToLowerInvariant() != exeName.ToLowerInvariant();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the OpenWithList value whose data equals exeName, ignoring case, and reports
        /// whether that value's name starts MRUList. For MRUList "ba" with b holding the executable
        /// name, the result is true; when no entry holds the name, the result is false.
        /// </summary>
        private static bool IsFirstMRU(string exeName)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            string openWithList = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithList";
            RegistryKey openWithListKey = currentUser.OpenSubKey(openWithList, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
            string[] valueNames = openWithListKey.GetValueNames();

            string mruList = string.Empty;
            string hash = string.Empty;
            mruList = openWithListKey.GetValue("MRUList") as string;
            foreach (string valueName in valueNames)
            {
                if (!string.IsNullOrEmpty(valueName))
                {
                    // The MRUList value sits among the value names and is skipped, so only handler
                    // entries are compared.
                    if (valueName.ToLowerInvariant() != "MRUList".ToLowerInvariant())
                    {
                        string itemKey = openWithListKey.GetValue(valueName) as string;
                        if (itemKey.ToLowerInvariant() == exeName.ToLowerInvariant())
                        {
                            hash = valueName;
                            return mruList.StartsWith(hash);
                        }
                    }
                }
            }

            return false;
        }

        private static bool IsApplicationKey(string exeName)
        {
            RegistryKey ProgramsRoot = Registry.CurrentUser;
            string pdfProgramKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf";
            RegistryKey pdfProgramKey = ProgramsRoot.OpenSubKey(pdfProgramKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
            string myName = pdfProgramKey.GetValue("Application", "", RegistryValueOptions.None) as string;
            // A missing or empty Application value means no override exists, which counts as
            // associated; SetApplicationKey produces that state by deleting the value.
            if (string.IsNullOrEmpty(myName))
            {
                return true;
            }

            if (myName.ToLowerInvariant() == exeName.ToLowerInvariant())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes the Application value under the .pdf FileExts key. Passing false makes a missing
        /// value a no-op, and any other exception is swallowed so TryAssociate carries on.
        /// </summary>
        private static void SetApplicationKey()
        {
            try
            {
                RegistryKey ProgramsRoot = Registry.CurrentUser;
                string pdfProgramKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf";
                RegistryKey pdfProgramKey = ProgramsRoot.OpenSubKey(pdfProgramKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                pdfProgramKey.DeleteValue("Application", false);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Rebuilds MRUList with this executable's entry name first, followed by the other entry
        /// names in the order GetValueNames returns them. For values a=Other.exe, b=&lt;exeName&gt;
        /// and c=Viewer.exe, the new MRUList is "bac". If no entry holds exeName, hash stays empty
        /// and the list holds only the other names.
        /// </summary>
        private static void UpdateMRU(string exeName)
        {
            try
            {
                RegistryKey ProgramsRoot = Registry.CurrentUser;
                string openWithList = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithList";
                RegistryKey openWithListKey = ProgramsRoot.OpenSubKey(openWithList, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
                string[] valueNames = openWithListKey.GetValueNames();

                string mruList = string.Empty;
                string hash = string.Empty;
                foreach (string valueName in valueNames)
                {
                    if (!string.IsNullOrEmpty(valueName))
                    {
                        if (valueName.ToLowerInvariant() != "MRUList".ToLowerInvariant())
                        {
                            string itemKey = openWithListKey.GetValue(valueName) as string;
                            if (itemKey.ToLowerInvariant() == exeName.ToLowerInvariant())
                            {
                                hash = valueName;
                            }
                            else
                            {
                                // Names are concatenated as they are, so MRUList stays one
                                // character per entry only while the entry names are single
                                // letters.
                                mruList += valueName;
                            }
                        }
                    }
                }

                mruList = hash + mruList;
                openWithListKey.SetValue("MRUList", mruList, RegistryValueKind.String);
                SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Writes the per-user class registration: the .pdf default value and Content Type, then
        /// the ProgID key with its description, content type, DefaultIcon and shell\open\command.
        /// Returns -1 at the first write whose key cannot be opened or created, and otherwise 0,
        /// even if the UserChoice steps below fail.
        /// </summary>
        public static int SetDefaultApplication(string strAppPath, string strExeName, bool isRetry = false)
        {
            RegistryKey RegHive = Registry.CurrentUser;

            /* Set .PDF extension to open by our specific executable */
            string strPDFCommand = Path.Combine(strAppPath,strExeName);

            if (SetRegValue(RegHive, @"Software\Classes\.pdf", "", PROGID) == false)
            {
                return -1;
            }

            if (SetRegValue(RegHive, @"Software\Classes\.pdf", "Content Type", "application/pdf") == false)
            {
                return -1;
            }

            string progPath = @"Software\Classes\" + PROGID;
            if (SetRegValue(RegHive,progPath, "", "DL PDF Editor") == false)
            {
                return -1;
            }

            if (SetRegValue(RegHive, progPath + @"\Content Type", "", "application/pdf") == false)
            {
                return -1;
            }

            if (SetRegValue(RegHive, progPath + @"\DefaultIcon", "", GetExpectedIconString()) == false)
            {
                return -1;
            }

            if (SetRegValue(RegHive, progPath +  @"\shell\open\command", "", GetExpectedCommandString()) == false)
            {
                return -1;
            }

            string subKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf";
            try
            {
                // UserChoice is removed before Progid is written, so the value lands in a key that
                // SetRegValue creates afresh rather than in the existing one.
                DeleteSubKey(RegHive, subKey, "UserChoice");
            }
            catch (UnauthorizedAccessException) {
                // Only access-denied failures lead to ResetPDFRegistration, and passing isRetry as
                // true skips even that; other exceptions are ignored.
                if (isRetry == false)
                    ResetPDFRegistration(strAppPath, strExeName);
            }
            catch (System.Security.SecurityException)
            {
                if (isRetry == false)
                    ResetPDFRegistration(strAppPath, strExeName);
            }
            catch(Exception)
            {
                
            }

            try
            {
                subKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\UserChoice";
                // This runs whether or not the delete succeeded; a failure here is swallowed and
                // does not change the return value.
                SetRegValue(RegHive, subKey, "Progid", PROGID);
            }
            catch (Exception)
            {

            }

            return 0;
        }

        /// <summary>
        /// Starts setAsDefault.exe from the assembly directory with the runas verb, which requests
        /// elevation and requires UseShellExecute, and waits for it to exit before rewriting the
        /// per-user keys. Each of the three writes is attempted on its own, so one failing does not
        /// stop the others.
        /// </summary>
        private static void ResetPDFRegistration(string strAppPath, string strExeName)
        {
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
            string setDefaultTool = Path.Combine(AssemblyDetails.AssemblyDirectory, "setAsDefault.exe");
            info.FileName = setDefaultTool;
            info.Arguments = "/S";
            info.UseShellExecute = true;
            info.Verb = "runas";
            // An exception from Process.Start, such as a declined elevation prompt, propagates out
            // of SetDefaultApplication and is swallowed by TryAssociate.
            System.Diagnostics.Process p = System.Diagnostics.Process.Start(info);

            p.WaitForExit();

            RegistryKey RegHive = Registry.CurrentUser;

            string subKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\UserChoice";
            try
            {
                SetRegValue(RegHive, subKey, "Progid", PROGID);
            }
            catch (Exception)
            {

            }

            subKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithProgids";
            try
            {
                // Adds a zero-length value named after the ProgID under OpenWithProgids, which
                // lists this class among the .pdf handlers.
                SetRegValue_NONE(RegHive, subKey, PROGID);
            }
            catch (Exception)
            {

            }

            subKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithList";
            try
            {
                // Writes the entry "a", holding the executable name, into OpenWithList.
                SetRegValue(RegHive, subKey, "a", strExeName);
            }
            catch (Exception)
            {

            }
        }

        public static bool SetRegValue_NONE(RegistryKey hKey, string strRegPath, string strRegEntry)
        {
            RegistryKey RegKey;
            RegKey = hKey.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
            if (RegKey == null)
            {
                string account = Environment.UserDomainName + "\\" + Environment.UserName;
                System.Security.AccessControl.RegistrySecurity rs = new System.Security.AccessControl.RegistrySecurity();
                System.Security.AccessControl.RegistryAccessRule rule = new System.Security.AccessControl.RegistryAccessRule(account, System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                rs.AddAccessRule(rule);
                RegKey = hKey.CreateSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryOptions.None, rs);

                if (RegKey == null)
                {
                    return false;
                }
            }
            // RegistryValueKind.None stores the bytes without a type, so the value's name carries
            // all the information.
            RegKey.SetValue(strRegEntry, new byte[0], RegistryValueKind.None);
            return true;
        }

        /// <summary>
        /// Opens the key for writing, or creates it, then sets a string value. The empty entry name
        /// sets the key's default value.
        /// </summary>
        public static bool SetRegValue(RegistryKey hKey, string strRegPath, string strRegEntry, string strRegValue)
        {
            RegistryKey RegKey;
            // Full-control access is requested when opening; if it is denied, the exception
            // reaches the caller, and callers that must continue wrap these calls in try blocks.
            RegKey = hKey.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
            if (RegKey == null)
            {
                // The key inherits the user's full control from HKEY_CURRENT_USER; Mono cannot map
                // an account name for an explicit rule.
                RegKey = hKey.CreateSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (RegKey == null)
                {
                    return false;
                }
            }
            RegKey.SetValue(strRegEntry, strRegValue, RegistryValueKind.String);
            return true;
        }

        /// <summary>
        /// Returns true whenever it does not throw; a missing parent key or missing subkey is
        /// skipped silently. Access errors from OpenSubKey or DeleteSubKey propagate, and
        /// SetDefaultApplication uses them to decide whether to run ResetPDFRegistration.
        /// </summary>
        public static bool DeleteSubKey(RegistryKey hKey, string strRegPath, string subKeyName)
        {
            RegistryKey RegKey;
            RegKey = hKey.OpenSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl); ;
            if (RegKey != null)
            {
                RegKey.DeleteSubKey(subKeyName, false);
            }
            return true;
        }

        /// <summary>
        /// Runs rundll32 on shell32.dll's OpenAs_RunDLL entry with the given path appended
        /// unquoted, and waits for the process to exit.
        /// </summary>
        public static void ShowOpenWithDialog(string path)
        {
            string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);

            string rundll = Path.Combine(systemFolder, "shell32.dll");

            string args = rundll + ",OpenAs_RunDLL " + path;

            System.Diagnostics.Process proc = System.Diagnostics.Process.Start("rundll32.exe", args);
            proc.WaitForExit();
        }

        /// <summary>
        /// Windows 8 reports NT version 6.2, so 6.1 gives false while 6.2, 6.3 and 10.0 give true;
        /// any non-NT platform gives false.
        /// </summary>
        public static bool IsWindows8OrNewer()
        {
            OperatingSystem os = Environment.OSVersion;
            return ((os.Platform == PlatformID.Win32NT) && ((os.Version.Major > 6) || ((os.Version.Major == 6) && (os.Version.Minor >= 2))));
        }
    }
}

/*
 * Wraps the Windows registry for an installer: it looks up installed products under the Uninstall
 * keys, manages a product's UserPref values under HKCU and HKLM, and edits values under the
 * WindowsUpdate UX Settings and Windows Error Reporting LocalDumps keys. Most read paths follow
 * one pattern: a ReadAndCreate… method calls a Read… method, and if that throws for any reason it
 * writes a default through the matching Write… method and returns the default as a string.
 * Failures are reported by appending lines to m_mainWindow.ProgressString and, in many paths,
 * through modal WPF MessageBox dialogs. The class also writes a one-entry guid.xml file beside the
 * install path and reads it back.
 */
using System;
using System.Linq;
using System.Management;
using System.Xml;
using System.Windows;
using Microsoft.Win32;

namespace NavigateProInstallerExe
{
    /// <summary>
    /// Holds the MainWindow passed in at construction; it has no other state besides a fixed HKLM
    /// base key and two UserPref path constants.
    /// </summary>
    class RegistryManager
    {
        /// <summary>
        /// Used to append progress and error text to ProgressString and, in
        /// FetchGuidSerialFromXmlFile, to read the install path; the constructor does not check it
        /// for null.
        /// </summary>
        private MainWindow m_mainWindow;
        /// <summary>
        /// Registry.LocalMachine in the process's default view; only the Uninstall lookups use it,
        /// and only when is32BitSubkey is false.
        /// </summary>
        private Microsoft.Win32.RegistryKey m_baseRegistryKey;

        /// <summary>
        /// Source UserPref path for CopyUserPrefFromNavigate1ToNavigatePro and
        /// IsNavigate_1_RegistryPathExist; this class opens it only under HKCU.
        /// </summary>
        private const string m_navigate_1_UserPrefRegistryPath    = "SOFTWARE\\ValvaRen\\Navigate\\UserPref";
        /// <summary>
        /// Main UserPref path. The ReadRegistry/WriteRegistry overloads use it under HKCU or HKLM,
        /// and the LocalMachineSetting methods use it under HKLM.
        /// </summary>
        private const string m_navigateProUserPrefRegistryPath    = "SOFTWARE\\ValvaRen\\NavigatePro\\UserPref";

        public RegistryManager(MainWindow mainWindow)
        {
            m_mainWindow = mainWindow;
            m_baseRegistryKey = Registry.LocalMachine;
        }
        
        /// <summary>
        /// Returns false when DeleteSubKeyTree throws, for example when the key is absent or access
        /// is denied, so callers cannot tell those cases apart.
        /// </summary>
        public bool DeleteRootFolder(bool isLocalMachine)
        {
            bool isDeleteSuccessful = true;
            try
            {
                // The two hives are cleared at different depths: under HKCU the whole vendor
                // folder goes, with every product beneath it, while under HKLM only the product
                // subtree is removed.
                if(isLocalMachine == false)
                    Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\ValvaRen\\");
                else
                    Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\ValvaRen\\NavigatePro\\");
            }
            catch (Exception)
            {
                isDeleteSuccessful = false;
            }

            return isDeleteSuccessful;
        }

        /// <summary>
        /// Returns the UninstallString (not a separate product code) of the first Uninstall entry
        /// whose DisplayName equals nameToSearch exactly, or "" when none matches. The Uninstall
        /// key must exist, because subkeyRoot is enumerated without a null check.
        /// </summary>
        public string GetInstallProductCode(String nameToSearch, bool is32BitSubkey)
        {
            string strResult = "";
            string uninstallRegistryPath;
            // With is32BitSubkey false on a 64-bit OS, the Wow6432Node path is read through
            // m_baseRegistryKey. With it true, the plain path is read through an explicit 64-bit
            // view of HKLM, whatever the process bitness.
            if (is32BitSubkey == false)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    uninstallRegistryPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                }
                else
                {
                    uninstallRegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                }
            }
            else
            {
                uninstallRegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            }


            Microsoft.Win32.RegistryKey subkeyRoot;
            // The root and each entry must be opened through the same base key and view chosen
            // here, otherwise the names from GetSubKeyNames would be looked up in another tree.
            if (is32BitSubkey == false)
            {
                subkeyRoot = m_baseRegistryKey.OpenSubKey(uninstallRegistryPath);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(uninstallRegistryPath);
            } 

            foreach (string name in subkeyRoot.GetSubKeyNames())
            {

                Microsoft.Win32.RegistryKey subkey;
                if (is32BitSubkey == false)
                {
                    subkey = m_baseRegistryKey.OpenSubKey(uninstallRegistryPath + "\\" + name);
                }
                else
                {
                    subkey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(uninstallRegistryPath + "\\" + name);
                } 

                // The "as string" cast yields null for a missing or non-string DisplayName, and
                // null never equals a non-null nameToSearch, so such entries are skipped.
                String displayName = subkey.GetValue("DisplayName") as string;

                if (displayName == nameToSearch)
                {
                    strResult = (string)subkey.GetValue("UninstallString");
                    break;
                }
            }

            return strResult;
        }

        /// <summary>
        /// Scans the same Uninstall tree as GetInstallProductCode and returns the DisplayVersion of
        /// the first matching entry, or "" when none matches. It also sets productCode from that
        /// entry's UninstallString. The scan stops at the first DisplayName match, even when no
        /// product code can be taken from it.
        /// </summary>
        public string GetVersion(String nameToSearch, bool is32BitSubkey, string productCodeSearchStr, bool searchSubString, ref string productCode)
        {
            string strVersionResult = "";
            // productCode is reset before the search, so the caller never sees a value left over
            // from an earlier call.
            productCode = "";
            string uninstallRegistryPath;
            if (is32BitSubkey == false)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    uninstallRegistryPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                }
                else
                {
                    uninstallRegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                }
            }
            else
            {
                uninstallRegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            }

            Microsoft.Win32.RegistryKey subkeyRoot;
            if (is32BitSubkey == false)
            {
                subkeyRoot = m_baseRegistryKey.OpenSubKey(uninstallRegistryPath);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(uninstallRegistryPath);
            }

            foreach (string name in subkeyRoot.GetSubKeyNames())
            {

                Microsoft.Win32.RegistryKey subkey;
                if (is32BitSubkey == false)
                {
                    subkey = m_baseRegistryKey.OpenSubKey(uninstallRegistryPath + "\\" + name);
                }
                else
                {
                    subkey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(uninstallRegistryPath + "\\" + name);
                }

                String displayName = subkey.GetValue("DisplayName") as string;
                bool found = false;
                // Entries with a null or empty DisplayName never match, so an empty nameToSearch
                // in substring mode does not match every entry.
                if (displayName != null && displayName.Length > 0)
                {
                    if (searchSubString == false)
                    {
                        found = displayName == nameToSearch ? true : false;
                    }
                    else
                    {
                        // string.Contains is an ordinal, case-sensitive test, so "Pro" matches
                        // "Navigator Pro 2" but not "navigator pro".
                        found = displayName.Contains(nameToSearch);
                    }
                }
                if (found == true)
                {
                    strVersionResult = (string)subkey.GetValue("DisplayVersion");

                    //get product code
                    bool hasProductCodeSearchStr;
                    string UninstallString = (string)subkey.GetValue("UninstallString");
                    // A missing UninstallString, or one without productCodeSearchStr, leaves
                    // productCode as "" but still ends the scan.
                    if (UninstallString != null && UninstallString.Contains(productCodeSearchStr))
                    {
                        hasProductCodeSearchStr = true;
                    }
                    else
                    {
                        hasProductCodeSearchStr = false;
                    }
                    if (hasProductCodeSearchStr == true)
                    {
                        // Worked example: for the UninstallString "MsiExec.exe /X{ABC-123}" and
                        // the search text "/X", LastIndexOf gives 12 and pFrom becomes 14, the
                        // index of '{'.
                        int pFrom = UninstallString.LastIndexOf(productCodeSearchStr) + productCodeSearchStr.Length;
                        // pTo is a length, not an index. In the example the first '}' is at 22, so
                        // 22 - 14 + 1 = 9 and Substring(14, 9) gives "{ABC-123}", braces included.
                        // IndexOf finds the first '}' in the whole string, not the first one after
                        // pFrom.
                        int pTo = UninstallString.IndexOf("}") - pFrom + 1;
                        productCode = UninstallString.Substring(pFrom, pTo);

                        break;
                    }
                    else
                    {
                        productCode = "";
                        break;
                    }
                }
            }

            return strVersionResult;
        }

        /// <summary>
        /// Compares two dotted version strings and maps the sign of the result to an
        /// InstallationState from the point of view of the first argument. new Version throws on
        /// null or badly formatted text, and nothing here catches it.
        /// </summary>
        public MainWindow.InstallationState CompareVersion(string version1Str, string version2Str)
        {
            MainWindow.InstallationState compareResult = MainWindow.InstallationState.APPLICATION_UNKNOWN_STATE;
            // Omitted parts count as undefined, which orders below zero: "2.1" compares older than
            // "2.1.0", so those two are not reported as up to date.
            Version firstVersion = new Version(version1Str);
            Version secondVersion = new Version(version2Str);

            int comparisonResult = firstVersion.CompareTo(secondVersion);

            // Example: "2.1.0" against "2.0.5" gives a positive result, so the first version is
            // reported as the newer one.
            if (comparisonResult > 0) //the first is newer
            {
                compareResult = MainWindow.InstallationState.APPLICATION_INSTALLED_IS_NEWER_VERSION;
            }
            else if (comparisonResult < 0) 
            {
                 compareResult=MainWindow.InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION;
            }
            else //UP to DATE
            {
                compareResult = MainWindow.InstallationState.APPLICATION_INSTALLED_IS_UP_TO_DATE_VERSION;
            }

            return compareResult;
        }

         /// <summary>
         /// Only HKCU is checked; a UserPref key that exists only under HKLM still returns false.
         /// </summary>
         public Boolean IsNavigateProRegistryPathExist()
        {
            bool bRet = false;
            Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey subkeyUserPref = subkeyRoot.OpenSubKey(m_navigateProUserPrefRegistryPath);

            if (subkeyUserPref != null)
            {
                bRet = true;
            }

            return bRet;
        }


         /// <summary>
         /// Same test as IsNavigateProRegistryPathExist, against the older product's UserPref path
         /// in HKCU.
         /// </summary>
         public Boolean IsNavigate_1_RegistryPathExist()
         {
             bool bRet = false;
             Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;

             Microsoft.Win32.RegistryKey subkeyUserPref = subkeyRoot.OpenSubKey(m_navigate_1_UserPrefRegistryPath);

             if (subkeyUserPref != null)
             {
                 bRet = true;
             }

             return bRet;
         }

         /// <summary>
         /// Deletion is gated on the UserPref child, so a product folder that exists under HKCU
         /// without UserPref is left in place.
         /// </summary>
         public void DeleteNavigateProRegistryFolder()
        {
            if (IsNavigateProRegistryPathExist() == true)
            {
                // This deletes the whole product folder, including UserPref and any sibling keys.
                Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\ValvaRen\\NavigatePro\\");
            }
        }

        /// <summary>
        /// Copies every value, but no subkeys, from the older UserPref key under HKCU into the
        /// newer one, keeping each value's registry kind. Returns false when the source key is
        /// missing, or when a copy throws, after showing an error dialog. Values already in the
        /// destination are overwritten when names clash, and values found only in the destination
        /// are kept.
        /// </summary>
        public bool CopyUserPrefFromNavigate1ToNavigatePro()
        {
            bool bRes = true;
            Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;

            Microsoft.Win32.RegistryKey navigate1_UserPrefKey = subkeyRoot.OpenSubKey(m_navigate_1_UserPrefRegistryPath);
            if (navigate1_UserPrefKey != null)
            {
                // The destination is opened writable because SetValue needs write access. Failures
                // from this call or from CreateSubKey fall outside the try and reach the caller.
                Microsoft.Win32.RegistryKey navigatePro_UserPrefKey = subkeyRoot.OpenSubKey(m_navigateProUserPrefRegistryPath, true);

                if (navigatePro_UserPrefKey == null)
                {
                    // Both OpenSubKey above and CreateSubKey open the key writable.
                    navigatePro_UserPrefKey = subkeyRoot.CreateSubKey(m_navigateProUserPrefRegistryPath);
                }
                try
                {
                    // If one value fails, the loop stops there, and values copied before it stay
                    // written.
                    foreach(string regkey in navigate1_UserPrefKey.GetValueNames())
                    {
                        object objValue = navigate1_UserPrefKey.GetValue(regkey);
                        // Passing GetValueKind keeps DWORD, binary and multi-string values in
                        // their original type instead of letting SetValue infer it from the boxed
                        // object.
                        navigatePro_UserPrefKey.SetValue(regkey, objValue, navigate1_UserPrefKey.GetValueKind(regkey));
                    }
                }
                catch (Exception err)
                {
                    bRes = false;
                    MessageBox.Show("Failed to copy User Pref from Navigate 1 to Navigate Pro, details: \n\n" + err.Message, "Error: fail in Copying registry user preferences", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                bRes = false;
            }

            return bRes;
        }

        /// <summary>
        /// Reads a member from the HKCU UserPref key. On any exception, including the key being
        /// absent or the value being missing (ToString on a null value throws), it writes
        /// defaultValue and returns it as text, e.g. 5 becomes "5".
        /// </summary>
        public string ReadAndCreateRegistryMemberIntType(string nameRegistryMember, int defaultValue)
        {
            string ret = "";
            try
            {
                ret = ReadRegistry(nameRegistryMember);
            }
            catch (Exception )
            {
                // WriteRegistry here binds to the two-argument overload, which writes to HKCU; a
                // boxed int is stored by SetValue as a DWORD. An exception from this write reaches
                // the caller.
                ret = defaultValue.ToString();
                WriteRegistry(nameRegistryMember, defaultValue);
            }
            return ret;
        }

        /// <summary>
        /// Two-argument calls bind to this overload rather than the one below, because C# prefers
        /// the candidate that does not need an optional parameter filled in. That makes this the
        /// HKCU-only path.
        /// </summary>
        public string ReadAndCreateRegistryMemberStrType(string nameRegistryMember, string defaultValue)
        {
            string ret = "";
            try
            {
                ret = ReadRegistry(nameRegistryMember);
            }
            catch (Exception )
            {
                ret = defaultValue;
                WriteRegistry(nameRegistryMember, defaultValue);
            }
            return ret;
        }


        /// <summary>
        /// Runs only when the bool is passed explicitly; with true, both the read and the fallback
        /// write go to HKLM in the OS-native view.
        /// </summary>
        public string ReadAndCreateRegistryMemberStrType(string nameRegistryMember, string defaultValue,bool isUsingLocalMachine = false)
        {
            string ret = "";
            try
            {
                ret = ReadRegistry(nameRegistryMember, isUsingLocalMachine);
            }
            catch(Exception)
            {
                ret = defaultValue;
                WriteRegistry(nameRegistryMember, defaultValue, isUsingLocalMachine);
            }
            return ret;
        }
        /// <summary>
        /// Reads from HKCU only. A missing UserPref key logs to ProgressString and throws. A
        /// missing value makes GetValue return null, so ToString throws a NullReferenceException,
        /// which the ReadAndCreate callers treat as "absent".
        /// </summary>
        public string ReadRegistry(string key)
        {

            string strRegValue = "";
           
            Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey subkeyUserPref = subkeyRoot.OpenSubKey(m_navigateProUserPrefRegistryPath);
            if (subkeyUserPref != null)
            {
                strRegValue = subkeyUserPref.GetValue(key).ToString();
            }
            else
            {
                
                string progressMissingKey = "Error In Reading Registry Key: " + key + " in folder: " + m_navigateProUserPrefRegistryPath;
                // The progress line is written before the throw, so the log shows the miss even
                // when a caller catches the exception and writes a default.
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                throw new Exception("Registry is missing ValvaRen\\NavigatePro\\UserPref");
            }
            

            return strRegValue;
        }

        /// <summary>
        /// A missing value throws a plain Exception instead of failing on null. Nothing is logged
        /// to ProgressString in either failure case.
        /// </summary>
        public string ReadRegistry(string key,bool isUsingLocalMachine = false)
        {

            string strRegValue = "";

            Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;
            // HKLM is opened in the view that matches the OS bitness, so a 32-bit process on a
            // 64-bit OS still reads the 64-bit tree rather than the Wow6432Node one.
            if (isUsingLocalMachine == true)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }
            }
            Microsoft.Win32.RegistryKey subkeyUserPref = subkeyRoot.OpenSubKey(m_navigateProUserPrefRegistryPath);
            if (subkeyUserPref != null)
            {
                object objValue = subkeyUserPref.GetValue(key);
                if (objValue != null)
                {
                    strRegValue = objValue.ToString();
                }
                else
                {
                    throw new Exception("Registry folder ValvaRen\\Navigate\\UserPref is missing attribute: " + key);
                }
            }
            else
            {

                throw new Exception("Registry is missing ValvaRen\\Navigate\\UserPref");
            }


            return strRegValue;
        }

        /// <summary>
        /// CreateSubKey opens the HKCU UserPref key for writing and creates any missing part of the
        /// path, so the write does not depend on an earlier install step.
        /// </summary>
        public void WriteRegistry(string key, object value)
        {
            Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;

            Microsoft.Win32.RegistryKey subkeyUserpref = subkeyRoot.CreateSubKey(m_navigateProUserPrefRegistryPath);

            subkeyUserpref.SetValue(key, value);
        }

        /// <summary>
        /// Shares the hive and view choice with ReadRegistry(string, bool), so a value written with
        /// a given flag can be read back with the same flag.
        /// </summary>
        public void WriteRegistry(string key, object value, bool isUsingLocalMachine = false)
        {
            Microsoft.Win32.RegistryKey subkeyRoot = Microsoft.Win32.Registry.CurrentUser;
            if (isUsingLocalMachine == true)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                }
                else
                {
                    subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                }
            }

            Microsoft.Win32.RegistryKey subkeyUserpref = subkeyRoot.CreateSubKey(m_navigateProUserPrefRegistryPath);

            subkeyUserpref.SetValue(key, value);
        }

        /// <summary>
        /// Read-or-default for the WindowsUpdate UX Settings key in HKLM. Any failure in the read,
        /// even one that has already shown a dialog, leads to writing defaultValue (a DWORD) and
        /// returning it as a string.
        /// </summary>
        public string ReadAndCreateRegistryMemberIntTypeFromUxSetting(string nameRegistryMember, int defaultValue,bool isReportErorEnable)
        {
            string ret = "";
            try
            {
                ret = ReadRegistrFromUxSetting(nameRegistryMember, isReportErorEnable);
            }
            catch (Exception )
            {
                ret = defaultValue.ToString();
                // The fallback write uses CreateSubKey, so it creates the Settings key when the
                // read failed because the key was missing.
                WriteRegistryToUxSetting(nameRegistryMember, defaultValue,isReportErorEnable);
            }
            return ret;
        }

        /// <summary>
        /// String counterpart of ReadAndCreateRegistryMemberIntTypeFromUxSetting; the default is
        /// stored as a REG_SZ value.
        /// </summary>
        public string ReadAndCreateRegistryMemberStrTypeToUxSetting(string nameRegistryMember, string defaultValue,bool isReportErorEnable)
        {
            string ret = "";
            try
            {
                ret = ReadRegistrFromUxSetting(nameRegistryMember, isReportErorEnable);
            }
            catch (Exception)
            {
                ret = defaultValue;
                WriteRegistryToUxSetting(nameRegistryMember,defaultValue, isReportErorEnable);
            }
            return ret;
        }

        /// <summary>
        /// Returns the named value under HKLM\SOFTWARE\Microsoft\WindowsUpdate\UX\Settings in the
        /// OS-native view as a string, and throws when the key or the value is missing. A missing
        /// value shows a dialog only when isReportErorEnable is true, but a missing key always
        /// shows one.
        /// </summary>
        public string ReadRegistrFromUxSetting(string key,bool isReportErorEnable)
        {
            string strRegValue = "";

            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }

            string folderUxSetting = "SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings";
            Microsoft.Win32.RegistryKey subkeyUxSetting = null;
            try
            {
                // An exception here is reported but not rethrown. subkeyUxSetting stays null, so
                // the else branch then shows a second dialog and throws.
                subkeyUxSetting = subkeyRoot.OpenSubKey(folderUxSetting);
            }
            catch (Exception err)
            {
                string progressMissingKey = "Error In Reading Registry Key: " + key + " in missing folder: " + folderUxSetting;
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                string errStr = "Error In Reading Registry Key: " + folderUxSetting;
                MessageBox.Show(err.Message + "\n\nRegistry is missing Window WindowsUpdate UX Settings folder (WindowsUpdate). " + @"\UX\Settings" + "\n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // A missing value makes ToString on null throw inside this try; the catch logs it,
            // optionally shows a dialog, and rethrows as a plain Exception.
            if (subkeyUxSetting != null)
            {
                try
                {
                    strRegValue = subkeyUxSetting.GetValue(key).ToString();
                }
                catch (Exception err)
                {
                    string progressMissingKey = "Error In Reading Registry Key: " + key + " in folder: " + folderUxSetting;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    if (isReportErorEnable == true)
                    {
                        string errStr = "Error In Reading Registry Key: " + key;
                        MessageBox.Show(err.Message + "\n\nRegistry is missing " + key + " in the folder: WindowsUpdate" + @"\UX\Settings" + "\n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    
                    throw new Exception("Error In Reading Registry Key: " + key + " in HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings");
                }
            }
            else
            {
                
                // This branch ignores isReportErorEnable, so a missing Settings key always shows a
                // dialog before throwing.
                string progressMissingKey = "Error In Reading Registry Key: " + key + " in missing folder: " + folderUxSetting;
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                string errStr = "Error In Reading Registry Key" + key;
                MessageBox.Show("Registry is missing Window WindowsUpdate UX Settings, not found the folder: WindowsUpdate" + @"\UX\Settings" + "\n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                throw new Exception("Registry missing folder: HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings");
            }

            return strRegValue;
        }

        /// <summary>
        /// Creates or opens the UX Settings key in the OS-native HKLM view and sets the value. A
        /// failed SetValue is logged, and optionally shown, but not rethrown, so the caller
        /// continues as if the write succeeded.
        /// </summary>
        public void WriteRegistryToUxSetting(string key, object value, bool isReportErorEnable)
        {

            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }
            string folderUxSetting = "SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings";

            // CreateSubKey needs write access to HKLM; if it throws, the exception goes straight
            // to the caller, skipping the handling below.
            Microsoft.Win32.RegistryKey subkeyUxSetting = subkeyRoot.CreateSubKey(folderUxSetting);

            if (subkeyUxSetting != null)
            {
                try
                {
                    // The value kind is inferred from the boxed object: an int becomes a DWORD and
                    // a string becomes a REG_SZ value.
                    subkeyUxSetting.SetValue(key, value);
                }
                catch (Exception)
                {
                    string progressMissingKey = "Error In Writing Registry Key: " + key + "in folder: " + folderUxSetting;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    // When reporting is enabled, the error title is appended to ProgressString as
                    // well, so the log gets two lines for one failure.
                    if (isReportErorEnable == true)
                    {
                        string errStr = "Error In Writing Registry Key" + key;
                        m_mainWindow.ProgressString += errStr + "\n\n";
                        MessageBox.Show("Registry is missing " + key + " in WindowsUpdate UX Settings folder (WindowsUpdate" + @"\UX\Settings"+") \n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            else
            {
                
                string progressMissingKey = "Error In Writing Registry Key: " + key + "in missing folder: " + folderUxSetting;
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                string errStr = "Error In Writing Registry Key" + key;
                MessageBox.Show("Registry is missing Window WindowsUpdate UX Settings folder (WindowsUpdate" + @"\UX\Settings" + "). \n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                throw new Exception("Missing Registry: HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\WindowsUpdate\\UX\\Settings");

            }
        }

        /// <summary>
        /// Reads a value from the per-executable LocalDumps key under Windows Error Reporting in
        /// HKLM. Every failure path throws. Unlike the UX Settings reader, logging to
        /// ProgressString for a failed open or a missing key happens only when isReportErorEnable
        /// is true.
        /// </summary>
        public string ReadRegistrFromWindowErrorReportSetting(string key, bool isReportErorEnable)
        {
            string strRegValue = "";

            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }

            string folderLocalDumps = "SOFTWARE\\Microsoft\\Windows\\Windows Error Reporting\\LocalDumps\\NavigateSFB_GUI.exe";
            Microsoft.Win32.RegistryKey subkeyLocalDumps = null;
            try
            {
                // OpenSubKey returns null when the key does not exist; the catch below handles
                // only exceptions such as a denied access.
                subkeyLocalDumps = subkeyRoot.OpenSubKey(folderLocalDumps);
            }
            catch (Exception err)
            {
                // This catch always rethrows, so the null check below is reached only after a
                // successful open.
                if (isReportErorEnable == true)
                {
                    string progressMissingKey = "Error In Reading Registry Key: " + key + " in missing folder: " + folderLocalDumps;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    string errStr = "Error In Reading Registry Key: " + folderLocalDumps;
                    MessageBox.Show(err.Message + "\n\nRegistry is missing Windows Error Reporting folder (Windows Error Reporting" + @"\LocalDumps" + ")\n\n", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                throw new Exception("Error In Reading Registry Key: " + key + " in Computer\\HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\Windows Error Reporting\\LocalDumps");
            }
            if (subkeyLocalDumps != null)
            {
                try
                {
                    // A missing value surfaces as a NullReferenceException from ToString and is
                    // turned into the plain Exception thrown in the catch.
                    strRegValue = subkeyLocalDumps.GetValue(key).ToString();
                }
                catch (Exception err)
                {
                    string progressMissingKey = "Error In Reading Registry Key: " + key + " in folder: " + folderLocalDumps;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    if (isReportErorEnable == true)
                    {
                        string errStr = "Error In Reading Registry Key: " + key;
                        MessageBox.Show(err.Message + "\n\nRegistry is missing " + key + " in the folder: Windows Error Reporting" + @"\LocalDumps" + "\n\n", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    throw new Exception("Error In Reading Registry Key: " + key + " in Computer\\HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\Windows Error Reporting\\LocalDumps");
                }
            }
            else
            {
                // A missing key is silent when reporting is disabled and only throws, which lets
                // callers probe for the key without a dialog.
                if (isReportErorEnable == true)
                {
                    string progressMissingKey = "Error In Reading Registry Key: " + key + " in missing folder: " + folderLocalDumps;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    string errStr = "Error In Reading Registry Key" + key;
                    MessageBox.Show("Registry is missing Windows Error Reporting" + @"\LocalDumps" + ", not found the folder: Windows Error Reporting" + @"\LocalDumps" + "\n\n", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                throw new Exception("Registry missing folder: Computer\\HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\Windows Error Reporting\\LocalDumps");
            }

            return strRegValue;
        }

        /// <summary>
        /// Creates the per-executable LocalDumps key if needed and sets one value in the OS-native
        /// HKLM view. A SetValue failure is swallowed, with logging and a dialog only when
        /// isReportErorEnable is true.
        /// </summary>
        public void WriteRegistryToWIndowErrorReportDumpSetting(string key, object value, bool isReportErorEnable)
        {

            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }
            string folderLocalDumps = "SOFTWARE\\Microsoft\\Windows\\Windows Error Reporting\\LocalDumps\\NavigateSFB_GUI.exe";

            // Creating the full path also creates the intermediate Windows Error Reporting and
            // LocalDumps keys when they are absent.
            Microsoft.Win32.RegistryKey subkeyLocalDumps = subkeyRoot.CreateSubKey(folderLocalDumps);

            if (subkeyLocalDumps != null)
            {
                try
                {
                    subkeyLocalDumps.SetValue(key, value);
                }
                catch (Exception)
                {
                    // In this writer the progress lines are also gated by the flag, so with
                    // reporting off a failed write leaves no trace.
                    if (isReportErorEnable == true)
                    {
                        string progressMissingKey = "Error In Writing Registry Key: " + key + "in folder: " + folderLocalDumps;
                        m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                        string errStr = "Error In Writing Registry Key" + key;
                        m_mainWindow.ProgressString += errStr + "\n\n";
                        MessageBox.Show("Registry is missing " + key + " in Windows Error Reporting folder (Windows Error Reporting" + @"\LocalDumps" + ") \n\n", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            else
            {
                if (isReportErorEnable == true)
                {
                    string progressMissingKey = "Error In Writing Registry Key: " + key + "in missing folder: " + folderLocalDumps;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    string errStr = "Error In Writing Registry Key" + key;
                    MessageBox.Show("Registry is missing Windows Error Reporting" + @"\LocalDumps" + " folder.", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                throw new Exception("Missing Registry: Computer\\HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\Windows Error Reporting\\LocalDumps");

            }
        }
        /// <summary>
        /// Read-or-default for the UserPref key in HKLM. Any failure, a missing value included,
        /// writes defaultValue as a DWORD through WriteRegistryToLocalMachineSetting and returns it
        /// as a string.
        /// </summary>
        public string ReadAndCreateRegistryLocalMachineMemberIntType(string nameRegistryMember, int defaultValue, bool isReportErorEnable)
        {
            string ret = "";
            try
            {
                ret = ReadRegistrFromLocalMachineSetting(nameRegistryMember, isReportErorEnable);
            }
            catch (Exception)
            {
                ret = defaultValue.ToString();
                WriteRegistryToLocalMachineSetting(nameRegistryMember, defaultValue, isReportErorEnable);
            }
            return ret;
        }

        /// <summary>
        /// Reads a UserPref value from HKLM in the OS-native view. A missing key logs, optionally
        /// shows a dialog, and throws. A missing value is not caught here: ToString on null throws
        /// a NullReferenceException straight to the caller.
        /// </summary>
        public string ReadRegistrFromLocalMachineSetting(string key, bool isReportErorEnable)
        {
            string strRegValue = "";
        
            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }

            // Starts as null so that a swallowed exception from OpenSubKey falls into the
            // missing-folder branch below.
            Microsoft.Win32.RegistryKey subkeyUserPref = null;
            try
            {
                // If this throws, the catch logs and optionally shows a dialog without rethrowing;
                // the else branch then logs a second line and throws.
                subkeyUserPref = subkeyRoot.OpenSubKey(m_navigateProUserPrefRegistryPath);
            }
            catch (Exception err)
            {
                string progressMissingKey = "Error In Reading Registry Key: " + key + " in missing folder: " + m_navigateProUserPrefRegistryPath;
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                if (isReportErorEnable == true)
                {
                    string errStr = "Error In Reading Registry Key: " + key;
                    MessageBox.Show(err.Message + "\n\nRegistry is missing folder: " + m_navigateProUserPrefRegistryPath + "\n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            if (subkeyUserPref != null)
            {
                // No try here: a missing value throws from ToString on null, skipping the logging
                // and dialogs done for a missing key.
                strRegValue = subkeyUserPref.GetValue(key).ToString();
            }
            else
            {
                
                string progressMissingKey = "Error In Reading Registry Key: " + key + " in missing folder: " + m_navigateProUserPrefRegistryPath;
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                if (isReportErorEnable == true)
                {
                    string errStr = "ERROR In Reading Registry Key" + key;
                    MessageBox.Show("Registry is missing folder: " + m_navigateProUserPrefRegistryPath + ".\n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                throw new Exception("Missing Registry: HKEY_LOCAL_MACHINE\\SOFTWARE\\ValvaRen\\NavigatePro\\UserPref");

            }

            return strRegValue;
        }

        /// <summary>
        /// Creates or opens the HKLM UserPref key in the OS-native view and sets the value. A
        /// failed SetValue always logs and shows a dialog, whatever isReportErorEnable says, and is
        /// not rethrown.
        /// </summary>
        public void WriteRegistryToLocalMachineSetting(string key, object value, bool isReportErorEnable)
        {
            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }

            // Needs write access to HKLM; an exception from CreateSubKey goes straight to the
            // caller.
            Microsoft.Win32.RegistryKey subkeyUserpref = subkeyRoot.CreateSubKey(m_navigateProUserPrefRegistryPath);


            if (subkeyUserpref != null)
            {
                try
                {
                    subkeyUserpref.SetValue(key, value);
                }
                catch (Exception)
                {
                    // The catch does not rethrow, so
                    // ReadAndCreateRegistryLocalMachineMemberIntType still returns the default
                    // even when storing it failed.
                    string progressMissingKey = "Error In Writing Registry Key: " + key + "into folder: " + m_navigateProUserPrefRegistryPath;
                    m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                    string errStr = "Error In Writing Registry Key" + key;
                    MessageBox.Show("Registry is missing " + key + " in SOFTWARE\\ValvaRen\\NavigatePro\\UserPref.", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            else
            {
                string progressMissingKey = "Error In Wrinting Registry Key: " + key + "in missing folder: " + m_navigateProUserPrefRegistryPath;
                m_mainWindow.ProgressString += progressMissingKey + "\n\n";
                if (isReportErorEnable == true)
                {
                    string errStr = "Error In Writing Registry Key" + m_navigateProUserPrefRegistryPath;
                    MessageBox.Show("Registry is missing folder: " + m_navigateProUserPrefRegistryPath + ". \n\n Installer will quit", errStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                throw new Exception("Missing Registry: HKEY_LOCAL_MACHINE\\SOFTWARE\\ValvaRen\\NavigatePro\\UserPref");

            }
        }

        /// <summary>
        /// Looks up one value under ProfileList\&lt;securityId&gt; in the OS-native HKLM view. It
        /// returns true and sets value only when both the SID key and the value exist; otherwise
        /// value stays "" and false is returned. Each outcome appends an info line to
        /// ProgressString.
        /// </summary>
        public bool ReadProfileList(string key, string securityId, ref string value)
        {
            bool bSuccess = false;
            value = "";
            Microsoft.Win32.RegistryKey subkeyRoot;
            if (Environment.Is64BitOperatingSystem)
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            }
            else
            {
                subkeyRoot = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            }
            // securityId is appended without checks, so an empty string makes this the ProfileList
            // key itself.
            string folderProfileList = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\" + securityId;
            Microsoft.Win32.RegistryKey subkeyProfileList = subkeyRoot.OpenSubKey(folderProfileList);
            
            if (subkeyProfileList != null)
            {
                // GetValue returns null for a missing value, which is why the null check below
                // decides success.
                object objValue=subkeyProfileList.GetValue(key);
                if (objValue != null)
                {
                    value = objValue.ToString();
                    bSuccess = true;
                    // These info lines end without a newline, so the next text appended to
                    // ProgressString continues on the same line.
                    m_mainWindow.ProgressString += "Info: Registry profile list contains the CentralProfile attribute\n for SID:\n" + securityId;

                }
                else
                {
                    bSuccess = false;
                    m_mainWindow.ProgressString += "Info: Registry profile list not have the CentralProfile attribute\n for SID:\n" + securityId;
                }
            }
            else
            {
                bSuccess = false;
                m_mainWindow.ProgressString += "Info: Registry profile list not have SID:\n" + securityId;
            }

            return bSuccess;
        }

        /// <summary>
        /// Loads &lt;install path&gt;\res\guid.xml and returns the text of the first child of the
        /// first Attribute element whose Name attribute equals attrStr. Returns false, leaving guid
        /// unchanged, when no element matches. A file that cannot be loaded or parsed throws
        /// instead of returning false.
        /// </summary>
        public bool FetchGuidSerialFromXmlFile(string attrStr, ref string guid)
        {
            bool bSuccess = false;



            XmlDocument xmlFile = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external resources such as DTDs or
            // external entities while loading.
            xmlFile.XmlResolver = null;
            string path = m_mainWindow.m_navigateProInstallPath + "\\res\\guid.xml";
          
            try
            {
                // The path comes from m_mainWindow.m_navigateProInstallPath, so that field must be
                // set before this call.
                xmlFile.Load(path);
                bSuccess = true;
            }
            catch
            {
                xmlFile = null;
                bSuccess = false;
                // Every load failure, whether the file is missing, unreadable or malformed, is
                // turned into a FileFormatException that carries only the path and drops the
                // original exception.
                throw new System.IO.FileFormatException("Fail in loading " + path);
            }

            if (bSuccess == true)
            {
                bSuccess = false;
                // find all Attribute elements in our xmldoc
                foreach (XmlNode childNode in xmlFile.GetElementsByTagName("Attribute"))
                {
                    // An Attribute element without a Name attribute makes the indexer return null
                    // and throws a NullReferenceException.
                    if (childNode.Attributes["Name"].Value == attrStr)
                    {
                        // For files written by SaveGuidSerialToXmlFile, the first child is the
                        // Value element; an empty Value yields "" and still counts as found.
                        guid = childNode.ChildNodes[0].InnerText;
                        bSuccess = true;
                        break;
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Builds a root element holding UserPref, then an Attribute named GuidSerialNumber that
        /// contains Value and Type children, and saves it to &lt;path&gt;\res\guid.xml, creating
        /// the res folder if needed. A null guid throws before anything is written, while errors
        /// during directory creation or saving are swallowed and give the caller no signal.
        /// </summary>
        public void SaveGuidSerialToXmlFile(string guid, string path)
        {
            string filePath = path + "\\res\\guid.xml";
            XmlDocument xmlFile = new XmlDocument();

            XmlElement navigateProElement = xmlFile.CreateElement("NavigatePro");

            XmlElement userPrefElement = xmlFile.CreateElement("UserPref");



            // The Name attribute set here is what FetchGuidSerialFromXmlFile matches against its
            // attrStr argument.
            XmlElement attributeElement = xmlFile.CreateElement("Attribute");
            XmlAttribute nameAttributeElement = xmlFile.CreateAttribute("Name");
            nameAttributeElement.Value = "GuidSerialNumber";
            attributeElement.Attributes.Append(nameAttributeElement);

            XmlElement valueElement = xmlFile.CreateElement("Value");
            // An empty guid leaves Value without a text node; the element is still written first,
            // so readers that take ChildNodes[0] still find it.
            if (guid.Length > 0)
            {
                valueElement.InnerText = guid;
            }

            attributeElement.AppendChild(valueElement);

            // The Type element records the registry kind by name ("String") in its text and by
            // numeric value (1 for String) in its Value attribute.
            Microsoft.Win32.RegistryValueKind valueKind = Microsoft.Win32.RegistryValueKind.String;


            XmlElement typeElement = xmlFile.CreateElement("Type");
            typeElement.InnerText = valueKind.ToString();
            attributeElement.AppendChild(typeElement);
            XmlAttribute typeValueAttributeElement = xmlFile.CreateAttribute("Value");
            typeValueAttributeElement.Value = ((int)valueKind).ToString();
            typeElement.Attributes.Append(typeValueAttributeElement);

            userPrefElement.AppendChild(attributeElement);

            navigateProElement.AppendChild(userPrefElement);

            xmlFile.AppendChild(navigateProElement);

            
            // The document has no XML declaration, so Save writes only the element tree.
            string dirPath="";

            try
            {
                // GetDirectoryName strips "guid.xml", leaving <path>\res, which is created
                // together with any missing parent folders.
                dirPath = System.IO.Path.GetDirectoryName(filePath);
                if (!System.IO.Directory.Exists(dirPath))
                {
                    System.IO.Directory.CreateDirectory(dirPath);
                }
                    // Save replaces any existing guid.xml, so only one serial entry is ever kept.
                    xmlFile.Save(filePath);
              
            }
            catch (Exception)
            {
            }
        }
    }
}

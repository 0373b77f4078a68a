/*
 * Finds the newest copy of TSDBAP32.DLL in the product's install folder, the 32-bit system folder
 * and the system folder. When the application's startup folder has no copy or an older one, it
 * copies the API DLLs from the winning folder into it. It also reads the installed product version
 * and the station's user login id from the current user's registry, using whichever of two root
 * key names exists first. Only the file version of TSDBAP32.DLL decides the choice; the other two
 * DLLs are copied from the same folder without their versions being checked.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;

namespace lorneDex.TimeslipsAPI
{
    public class TSAPIDLLManager
    {
        #region dll update functions methods
        /// <summary>
        /// Returns null for a missing file, and NewestFileVersion treats null as "no copy here".
        /// </summary>
        private FileVersionInfo GetFileVersionInfo(string path)
        {
            if (File.Exists(path))
            {
                return FileVersionInfo.GetVersionInfo(path);
            }
            else
                return null;
        }

        private FileVersionInfo NewestFileVersion(FileVersionInfo first, FileVersionInfo second)
        {
            

            if (first != null && second != null)
            {
                Version fv = new Version(String.Format("{0}.{1}.{2}.{3}", first.FileMajorPart, first.FileMinorPart, first.FileBuildPart, first.FilePrivatePart));
                Version sv = new Version(String.Format("{0}.{1}.{2}.{3}", second.FileMajorPart, second.FileMinorPart, second.FileBuildPart, second.FilePrivatePart));

                if (fv >= sv)
                {
                    return first;
                }
                else if (sv > fv)
                {
                    return second;
                }
            }
            else
            {
                if (first != null && second == null)
                {
                    return first;
                }
                else if (first == null && second != null)
                {
                    return second;
                }
            }

            return null;
        }

        /// <summary>
        /// The copy overwrites an existing file, and a source file that does not exist is skipped
        /// without an error. Both paths are joined with a backslash, so they are given without a
        /// trailing separator.
        /// </summary>
        private void CopyFile(string fileName, string sourcePath, string destinationPath)
        {
            if (File.Exists(sourcePath+"\\"+fileName))
            {
                File.Copy(sourcePath + "\\" + fileName, destinationPath + "\\" + fileName, true);
            }
        }

        /// <summary>
        /// All three DLLs are taken from one folder so that the copies in the startup folder match
        /// each other.
        /// </summary>
        private void CopyTSDLLs(string sourcePath, string destinationPath)
        {
            CopyFile("TSDBAP32.DLL", sourcePath, destinationPath);
            CopyFile("TSDB0132.DLL", sourcePath, destinationPath);
            CopyFile("TSDLGAPI.DLL", sourcePath, destinationPath);
        }

        /// <summary>
        /// The two branch names are tried in order and the first found is returned, opened
        /// read-only; null means neither exists.
        /// </summary>
        private static RegistryKey GetBaseKey()
        {
            RegistryKey BaseKey = Registry.CurrentUser.OpenSubKey(@"Software\Sage\Timeslips");
            if (BaseKey == null)
            {
                BaseKey = Registry.CurrentUser.OpenSubKey(@"Software\Sage Software\Timeslips");
            }

            return BaseKey;
        }

        /// <summary>
        /// Picks the largest number among subkeys shaped "v" plus two characters. For example,
        /// subkeys v12 and v15 give 15, while v9 and v100 are ignored for their length. Two
        /// characters that are not digits make Convert.ToInt32 throw FormatException. It returns 0
        /// when the registry branch is absent or holds no match.
        /// </summary>
        public static int TimeslipsVersion()
        {
            int ver = 0;
            RegistryKey ts_key = GetBaseKey();
            if (ts_key == null)
            {
                return ver;
            }
            string[] sub_keys = ts_key.GetSubKeyNames();
            foreach (string sub_key in sub_keys)
            {
                if ((sub_key.StartsWith("v") && sub_key.Length == 3))
                {
                    string s_ver = sub_key.Remove(0, 1);
                    if (Convert.ToInt32(s_ver) > ver)
                        ver = Convert.ToInt32(s_ver);
                }
            }
            return ver;
        }

        /// <summary>
        /// With no version found, the subkey looked up is "v0", and any missing key on the path
        /// makes the result 0.
        /// </summary>
        public static int GetUserLoginID()
        {
            RegistryKey ts_key = GetBaseKey();
            string vkey = "v" + TimeslipsVersion().ToString();
            if (ts_key != null && vkey != null)
            {
                RegistryKey v_key = ts_key.OpenSubKey(vkey);
                if (v_key != null)
                {
                    RegistryKey subkey = v_key.OpenSubKey("Station");
                    if (subkey != null)
                    {
                        // A missing value, or one not stored as a DWORD, reads as zero.
                        return (subkey.GetValue("UserLoginID") as int?) ?? 0;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Station is opened writable here, but nothing is written when any key on the path is
        /// missing. An int passed to SetValue is stored as a DWORD, which GetUserLoginID reads back
        /// as an int.
        /// </summary>
        public static void SetUserLoginID(int loginID)
        {
            RegistryKey ts_key = GetBaseKey();
            string vkey = "v" + TimeslipsVersion().ToString();
            if (ts_key != null && vkey != null)
            {
                RegistryKey v_key = ts_key.OpenSubKey(vkey);
                if (v_key != null)
                {
                    RegistryKey subkey = v_key.OpenSubKey("Station",true);
                    if (subkey != null)
                    {
                        subkey.SetValue("UserLoginID", loginID);
                    }
                }
            }
            
        }

        /// <summary>
        /// The registry root is looked up inline rather than through GetBaseKey because the branch
        /// name in dir is needed to build the General key path below.
        /// </summary>
        public void FindMostRecentAPIDLLs()
        {
            String tsInstallPath = "";
            String dir = "Sage";

            RegistryKey BaseKey = Registry.CurrentUser.OpenSubKey(@"Software\Sage\Timeslips");
            if (BaseKey == null)
            {
                dir = "Sage Software";
                BaseKey = Registry.CurrentUser.OpenSubKey(@"Software\Sage Software\Timeslips");
            }

            int version = 0;
            // A machine with neither registry branch has no version, and only the system folders
            // are searched.
            String[] sub_keys = (BaseKey != null) ? BaseKey.GetSubKeyNames() : new String[0];
            foreach (String sub_key in sub_keys)
            {
                if ((sub_key.StartsWith("v") && sub_key.Length == 3))
                {
                    String s_ver = sub_key.Remove(0, 1);
                    if (Convert.ToInt32(s_ver) > version)
                        version = Convert.ToInt32(s_ver);
                }
            }

            if (version > 0)
            {
                // The path is the chosen branch plus \v and the version plus \General, for example
                // ending in \v15\General for version 15.
                String Key = "Software\\"+ dir + "\\Timeslips\\v" + version + "\\General";
                RegistryKey MyKey = Registry.CurrentUser.OpenSubKey(Key);
                // A version subkey with no General subkey gives no install path.
                if (MyKey != null && MyKey.GetValue("InstallPath") != null)
                {
                    tsInstallPath = MyKey.GetValue("InstallPath").ToString();
                }
            }

            String tsCurrentDir = Application.StartupPath;
            String tsCurrentDir_DB = tsCurrentDir + "\\" + "TSDBAP32.DLL";
            FileVersionInfo tsCurrentDir_fileinfo = this.GetFileVersionInfo(tsCurrentDir_DB);

            String syswow64pathvar = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            String tempwow64 = syswow64pathvar + "\\" + "TSDBAP32.DLL";
            FileVersionInfo syswow64pathvar_fileinfo = this.GetFileVersionInfo(tempwow64);

            String syspathvar = Environment.GetFolderPath(Environment.SpecialFolder.System);
            String temp = syspathvar + "\\" + "TSDBAP32.DLL";
            FileVersionInfo syspathvar_fileinfo = this.GetFileVersionInfo(temp);

            // InstallPath is joined without a separator, so the stored value must end in a
            // backslash for the file to be found.
            String tsInstallPath_DB = tsInstallPath + "TSDBAP32.DLL";
            FileVersionInfo tsInstallPath_fileinfo = this.GetFileVersionInfo(tsInstallPath_DB);

            FileVersionInfo newestDLLFileInfo = null;
            String dllPath = "";

            // The three branches give priority on ties to the install folder, then the 32-bit
            // system folder, then the system folder, because NewestFileVersion returns its first
            // argument on equal versions. For example, with install 5.0, 32-bit system 6.0 and
            // system 6.0, the second branch wins. When all three are missing, the first branch
            // matches with a null version.
            if (NewestFileVersion(tsInstallPath_fileinfo, syswow64pathvar_fileinfo) == tsInstallPath_fileinfo &&
                this.NewestFileVersion(tsInstallPath_fileinfo, syspathvar_fileinfo) == tsInstallPath_fileinfo)
            {
                dllPath = tsInstallPath;
                newestDLLFileInfo = tsInstallPath_fileinfo;
            }
            else if (this.NewestFileVersion(syswow64pathvar_fileinfo, tsInstallPath_fileinfo) == syswow64pathvar_fileinfo &&
                this.NewestFileVersion(syswow64pathvar_fileinfo, syspathvar_fileinfo) == syswow64pathvar_fileinfo)
            {
                dllPath = syswow64pathvar;
                newestDLLFileInfo = syswow64pathvar_fileinfo;
            }
            else if (this.NewestFileVersion(syspathvar_fileinfo, tsInstallPath_fileinfo) == syspathvar_fileinfo &&
                this.NewestFileVersion(syspathvar_fileinfo, syswow64pathvar_fileinfo) == syspathvar_fileinfo)
            {
                dllPath = syspathvar;
                newestDLLFileInfo = syspathvar_fileinfo;
            }

            // A copy in the startup folder with the same or a newer version is kept. With no
            // newest version found, NewestFileVersion returns the local copy, so nothing is
            // copied.
            if (tsCurrentDir_fileinfo != null)
            {

                if (this.NewestFileVersion(tsCurrentDir_fileinfo, newestDLLFileInfo) != tsCurrentDir_fileinfo)
                {
                    this.CopyTSDLLs(dllPath, tsCurrentDir);
                }
            }
            else
            {
                // With no local copy, the DLLs are copied whenever any of the three folders has
                // one.
                if (newestDLLFileInfo != null)
                {
                    this.CopyTSDLLs(dllPath, tsCurrentDir);
                }
            }



            
        }
        #endregion
    }
}

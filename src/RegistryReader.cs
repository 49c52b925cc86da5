/*
 * Finds where each InDesign version is installed by following its COM registration in
 * HKEY_LOCAL_MACHINE: the class key InDesign.Application.<suffix> holds a CLSID, and that CLSID's
 * LocalServer32 default value is taken as the executable path. The constructor does all lookups
 * once, using a default-view lookup and an explicit 64-bit-view lookup per version. It then clears
 * x64 results that duplicate the plain CC ones, clears values that are not existing files, and on
 * a 32-bit OS clears the x64 results for 2014 through 2022. Afterwards the fields are only read
 * through the getters, where null means nothing usable was found.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace PreviewIndSetup
{
    /*
     * Registry reader is reading registry of Windows and searching information about installed applications
     */
    class RegistryReader
    {
        /// <summary>
        /// Predefined Win32 handle value for HKEY_LOCAL_MACHINE, for passing as inHive to
        /// GetRegKey64.
        /// </summary>
        public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002L;

        /// <summary>
        /// A version suffix is appended, e.g. CC.2014 gives
        /// SOFTWARE\Classes\InDesign.Application.CC.2014, whose CLSID subkey holds the class id as
        /// its default value.
        /// </summary>
        const string KEY_BASE_APPLICATION = @"SOFTWARE\Classes\InDesign.Application.";
        /// <summary>
        /// CLSID tree under Wow6432Node; GetPathForApp reads it only as its second attempt.
        /// </summary>
        const string KEY_BASE_CLSID_PATH_WOW6432 = @"SOFTWARE\Classes\Wow6432Node\CLSID";
        const string KEY_BASE_CLSID_PATH = @"SOFTWARE\Classes\CLSID";
        const string KEY_INDESIGN_PATH_CURRENT = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\InDesign.exe";
        const string LOCAL_SERVER32 = @"LocalServer32";
        const string CLSID = @"CLSID";
        const string INDESIGN_NAME1 = @"\InDesign.exe";

        /// <summary>
        /// Each field holds the LocalServer32 value found for one version and view, or null. The
        /// x64 fields are filled by GetPathForX64App, the others by GetPathForApp; from 2020 only
        /// x64 lookups are made.
        /// </summary>
        String indCCFolder = null;
        String indCCx64Folder = null;
        String indCC14Folder = null;
        String indCC14x64Folder = null;
        String indCC15Folder = null;
        String indCC15x64Folder = null;
        String indCC17Folder = null;
        String indCC17x64Folder = null;
        String indCC18Folder = null;
        String indCC18x64Folder = null;
        String indCC19Folder = null;
        String indCC19x64Folder = null;
        String indCC20x64Folder = null;
        String indCC21x64Folder = null;
        String indCC22x64Folder = null;
        String indCC23x64Folder = null;

        /// <summary>
        /// Native imports used by GetRegKey64; a return of 0 is ERROR_SUCCESS, anything else a
        /// Win32 error code.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx")]
        private static extern uint RegOpenKeyEx(
            UIntPtr hKey,
            string lpSubKey,
            uint ulOptions,
            int samDesired,
            out UIntPtr phkResult);

        /// <summary>
        /// Win32 access-right bits, combined with bitwise OR into samDesired; WOW64_64Key and
        /// WOW64_32Key pick the 64-bit or 32-bit registry view whatever the process bitness.
        /// </summary>
        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }

        [System.Runtime.InteropServices.DllImport("advapi32.dll")]
        public static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved,
            ref uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);

        [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey")]
        private static extern uint RegCloseKey(UIntPtr hKey);

        /// <summary>
        /// Constructor
        /// </summary>
        public RegistryReader()
        {
            // The plain CC release uses the bare CC suffix, later releases the dotted form, and
            // 2020 onward the bare year.
            indCCFolder = GetPathForApp(Constants.VERSION_CC);
            indCCx64Folder = GetPathForX64App(Constants.VERSION_CC);
            indCC14Folder = GetPathForApp(Constants.VERSION_CC14_DOT);
            indCC14x64Folder = GetPathForX64App(Constants.VERSION_CC14_DOT);
            indCC15Folder = GetPathForApp(Constants.VERSION_CC15_DOT);
            indCC15x64Folder = GetPathForX64App(Constants.VERSION_CC15_DOT);
            indCC17Folder = GetPathForApp(Constants.VERSION_CC17_DOT);
            indCC17x64Folder = GetPathForX64App(Constants.VERSION_CC17_DOT);
            indCC18Folder = GetPathForApp(Constants.VERSION_CC18_DOT);
            indCC18x64Folder = GetPathForX64App(Constants.VERSION_CC18_DOT);
            indCC19Folder = GetPathForApp(Constants.VERSION_CC19_DOT);
            indCC19x64Folder = GetPathForX64App(Constants.VERSION_CC19_DOT);
            indCC20x64Folder = GetPathForX64App(Constants.VERSION_CC20_DOT);
            indCC21x64Folder = GetPathForX64App(Constants.VERSION_CC21_DOT);
            indCC22x64Folder = GetPathForX64App(Constants.VERSION_CC22_DOT);
            indCC23x64Folder = GetPathForX64App(Constants.VERSION_CC23_DOT);

            // Duplicates are compared on the raw lookup strings first; then removeNoExistPaths
            // keeps only values that name an existing file.
            cleanWrongPaths();
            removeNoExistPaths();

            // On a 32-bit OS a Registry64 view is the ordinary view, so these x64 lookups can only
            // repeat what the plain lookups read.
            if (!Environment.Is64BitOperatingSystem && indCC14x64Folder != null)
                indCC14x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC15x64Folder != null)
                indCC15x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC17x64Folder != null)
                indCC17x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC18x64Folder != null)
                indCC18x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC19x64Folder != null)
                indCC19x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC20x64Folder != null)
                indCC20x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC21x64Folder != null)
                indCC21x64Folder = null;

            if (!Environment.Is64BitOperatingSystem && indCC22x64Folder != null)
                indCC22x64Folder = null;
        }

        /// <summary>
        /// Gets path for application with defined version.
        /// </summary>
        /// <param name="versionSuffix">Version suffix of the application class name.</param>
        private String GetPathForApp(String versionSuffix)
        {
            Object valueOfRegistry = null;
            try
            {
                // Registry.LocalMachine follows the view of the running process, so a 32-bit
                // process reads the redirected 32-bit tree here.
                Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine;
                // With suffix CC.2014 this opens the CLSID subkey of InDesign.Application.CC.2014,
                // and its default value becomes the class id for the next path.
                Microsoft.Win32.RegistryKey subKey1 = key1.OpenSubKey(
                    $@"{KEY_BASE_APPLICATION}{ versionSuffix }\\{ CLSID }");
                if (subKey1 != null)
                {
                    valueOfRegistry = getResultfromRegistryKey(subKey1);
                    // The LocalServer32 default value under that class id is the result; it is
                    // null when the key or the value is absent.
                    Microsoft.Win32.RegistryKey subKey2 = key1.OpenSubKey(
                        $@"{KEY_BASE_CLSID_PATH}\\{ (String)valueOfRegistry }\\{ LOCAL_SERVER32 }");
                    valueOfRegistry = getResultfromRegistryKey(subKey2);
                    subKey2?.Close();
                    // Falls back to the Wow6432Node registration when the native one is absent or
                    // has no default value.
                    if (valueOfRegistry == null)
                    {
                        // The class id is read again because valueOfRegistry now holds the null
                        // result of the first attempt.
                        valueOfRegistry = getResultfromRegistryKey(subKey1);
                        Microsoft.Win32.RegistryKey subKey3 = key1.OpenSubKey(
                            $@"{KEY_BASE_CLSID_PATH_WOW6432}\\{(String)valueOfRegistry}\\{ LOCAL_SERVER32 }");
                        valueOfRegistry = getResultfromRegistryKey(subKey3);
                        subKey3?.Close();
                    }
                }
                // When the class key is absent subKey1 is null, so this call throws and the catch
                // returns null; registry exceptions such as denied access end the same way.
                subKey1.Close();
            }
            catch (Exception)
            {
                return null;
            }
            return (String)valueOfRegistry;
        }

        /// <summary>
        /// Same chain as GetPathForApp, but the CLSID tree is read through an explicit 64-bit view
        /// and there is no Wow6432Node attempt; the class key itself is still read in the process's
        /// default view.
        /// </summary>
        private String GetPathForX64App(String versionSuffix)
        {
            Object valueOfRegistry = null;
            try
            {
                Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey subKey1 = key1.OpenSubKey(
                    $@"{ KEY_BASE_APPLICATION }{ versionSuffix }\\{ CLSID }");
                if (subKey1 != null)
                {
                    valueOfRegistry = getResultfromRegistryKey(subKey1);
                    // OpenBaseKey with Registry64 returns the 32-bit view when the OS is 32-bit.
                    Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.RegistryKey.OpenBaseKey(
                        Microsoft.Win32.RegistryHive.LocalMachine,
                        Microsoft.Win32.RegistryView.Registry64);
                    Microsoft.Win32.RegistryKey subKey2 = key2.OpenSubKey(
                        $@"{ KEY_BASE_CLSID_PATH }\\{ (String)valueOfRegistry }\\{ LOCAL_SERVER32 }");
                    valueOfRegistry = getResultfromRegistryKey(subKey2);
                    subKey2?.Close();
                    key2.Close();
                }
                // As in GetPathForApp, an absent class key makes this call throw, and the result
                // is null.
                subKey1.Close();
            }
            catch (Exception)
            {
                return null;
            }
            return (String)valueOfRegistry;
        }

        /// <summary>
        /// Reads one value through the native API with an explicit 32-bit or 64-bit view. Returns
        /// null when the key cannot be opened or the value cannot be read.
        /// </summary>
        public static String GetRegKey64(UIntPtr inHive, String inKeyName, RegSAM in32or64key, String inPropertyName)
        {
            UIntPtr hkey = UIntPtr.Zero;
            try
            {
                // QueryValue is OR-ed with the caller's view flag, e.g. 0x0001 | 0x0100 = 0x0101
                // for the 64-bit view.
                uint lResult = RegOpenKeyEx(inHive, inKeyName, 0, (int)RegSAM.QueryValue | (int)in32or64key, out hkey);
                if (lResult != 0)
                {
                    return null;
                }

                uint valueType = 0;
                // lpcbData passes the buffer size in bytes, and the call overwrites it with the
                // size it actually wrote.
                uint lpcbData = 1024;
                StringBuilder valueData = new StringBuilder(1024);
                // Any nonzero status, such as an absent value or one too large for the buffer,
                // gives null.
                if (RegQueryValueEx(hkey, inPropertyName, 0, ref valueType, valueData, ref lpcbData) != 0)
                    return null;
                return valueData.ToString();
            }
            finally
            {
                // The finally runs on every return, so an opened handle is closed even after a
                // failed query.
                if (hkey != UIntPtr.Zero)
                    RegCloseKey(hkey);
            }
        }

        /// <summary>
        /// Reads the default value of the key named by keyName under HKEY_LOCAL_MACHINE. Returns
        /// null on any exception.
        /// </summary>
        private String GetPathForAppAlternate(String keyName)
        {
            Object valueOfRegistry = null;
            try
            {
                Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey subKey1 = 
                    key1.OpenSubKey($@"{ keyName }\\{ (String)valueOfRegistry }");
                if (subKey1 != null)
                {
                    valueOfRegistry = getResultfromRegistryKey(subKey1);
                }

                // An absent key leaves subKey1 null, so this call throws and the catch returns
                // null.
                subKey1.Close();
            }
            catch (Exception)
            {
                return null;
            }
            return (String)valueOfRegistry;
        }

        /// <summary>
        /// The empty name selects the key's default value, and the result is null when that value
        /// or the key itself is absent.
        /// </summary>
        private object getResultfromRegistryKey(Microsoft.Win32.RegistryKey regKey)
        {
            return regKey?.GetValue(String.Empty);
        }

        /// <summary>
        /// An x64 result for 2014 or 2015 equal to either plain CC result is treated as the same
        /// installation and cleared. Example: if indCCx64Folder and indCC15x64Folder hold the same
        /// string, only indCC15x64Folder becomes null. Two nulls also compare equal, which just
        /// leaves the field null.
        /// </summary>
        private void cleanWrongPaths()
        {
            if (indCCFolder == indCC14x64Folder ||
                indCCx64Folder == indCC14x64Folder)
            {
                indCC14x64Folder = null;
            }
            if (indCCFolder == indCC15x64Folder ||
                indCCx64Folder == indCC15x64Folder)
            {
                indCC15x64Folder = null;
            }
        }

        /// <summary>
        /// File.Exists gives false for a directory, for a value that is not a valid path, such as
        /// one with quotes or arguments, and on any access error, so only a plain path to an
        /// existing file survives.
        /// </summary>
        private void removeNoExistPaths()
        {
            if (indCCFolder != null && !File.Exists(indCCFolder))
                indCCFolder = null;

            if (indCCx64Folder != null && !File.Exists(indCCx64Folder))
                indCCx64Folder = null;

            if (indCC14Folder != null && !File.Exists(indCC14Folder))
                indCC14Folder = null;

            if (indCC14x64Folder != null && !File.Exists(indCC14x64Folder))
                indCC14x64Folder = null;

            if (indCC15Folder != null && !File.Exists(indCC15Folder))
                indCC15Folder = null;

            if (indCC15x64Folder != null && !File.Exists(indCC15x64Folder))
                indCC15x64Folder = null;

            if (indCC17Folder != null && !File.Exists(indCC17Folder))
                indCC17Folder = null;

            if (indCC17x64Folder != null && !File.Exists(indCC17x64Folder))
                indCC17x64Folder = null;

            if (indCC18Folder != null && !File.Exists(indCC18Folder))
                indCC18Folder = null;

            if (indCC18x64Folder != null && !File.Exists(indCC18x64Folder))
                indCC18x64Folder = null;

            if (indCC19Folder != null && !File.Exists(indCC19Folder))
                indCC19Folder = null;

            if (indCC19x64Folder != null && !File.Exists(indCC19x64Folder))
                indCC19x64Folder = null;

            if (indCC20x64Folder != null && !File.Exists(indCC20x64Folder))
                indCC20x64Folder = null;

            if (indCC21x64Folder != null && !File.Exists(indCC21x64Folder))
                indCC21x64Folder = null;

            if (indCC22x64Folder != null && !File.Exists(indCC22x64Folder))
                indCC22x64Folder = null;

            if (indCC23x64Folder != null && !File.Exists(indCC23x64Folder))
                indCC23x64Folder = null;
        }

        /// <summary>
        /// Each getter returns its filtered value. A non-null value names a file, not a folder, and
        /// UnZipPlugin takes its directory. Null means not registered, not an existing file, or
        /// cleared as a duplicate or as x64 on a 32-bit OS.
        /// </summary>
        public String getIndCCFolder()
        {
            return indCCFolder;
        }

        public String getIndCCx64Folder()
        {
            return indCCx64Folder;
        }

        public String getIndCC14Folder()
        {
            return indCC14Folder;
        }

        public String getIndCC14x64Folder()
        {
            return indCC14x64Folder;
        }

        public String getIndCC15Folder()
        {
            return indCC15Folder;
        }

        public String getIndCC15x64Folder()
        {
            return indCC15x64Folder;
        }

        public String getIndCC17Folder()
        {
            return indCC17Folder;
        }

        public String getIndCC17x64Folder()
        {
            return indCC17x64Folder;
        }

        public String getIndCC18Folder()
        {
            return indCC18Folder;
        }

        public String getIndCC18x64Folder()
        {
            return indCC18x64Folder;
        }

        public String getIndCC19Folder()
        {
            return indCC19Folder;
        }

        public String getIndCC19x64Folder()
        {
            return indCC19x64Folder;
        }

        public String getIndCC20x64Folder()
        {
            return indCC20x64Folder;
        }

        public String getIndCC21x64Folder()
        {
            return indCC21x64Folder;
        }

        public String getIndCC22x64Folder()
        {
            return indCC22x64Folder;
        }

        public String getIndCC23x64Folder()
        {
            return indCC23x64Folder;
        }

    }
}

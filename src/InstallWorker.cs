/*
 * Extracts a plugin archive stored as a byte-array resource into the Plug-Ins folder beside an
 * InDesign executable. The constructor builds a RegistryReader at once, so the installed
 * executables are looked up before any extraction. UnZipPlugin expects an executable path such as
 * one from the reader's getters, writes every file entry of the archive under Plug-Ins, and on
 * failure shows a message, sets haveError and returns false. Nothing resets haveError, so once set
 * it stays true for the life of the worker.
 */
using System;
using System.IO;
using System.Windows;
using PreviewIndSetup;
using System.Resources;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace PreviewIndSetup 
{ 
    /*
     * InstallWorker makes all action with coping files.
    */
    class InstallWorker 
    { 
        private RegistryReader regReader = null;
        private bool haveError = false;

        public InstallWorker() 
        { 
            regReader = new RegistryReader();
        }

        public RegistryReader getRegistryReader()
        {
            return regReader;
        }

        public bool getHaveError()
        {
            return haveError;
        }

        /*
         * Unzip the version of plugin from resources to /Plug-Ins/ folder of the
         * InDesign application.
         */
        public bool UnZipPlugin(String pathToPluginsFolder, String versionName)
        {
            // The argument is the executable's path, so its directory plus \Plug-Ins is the
            // target, e.g. C:\Apps\ID\InDesign.exe becomes C:\Apps\ID\Plug-Ins.
            pathToPluginsFolder = Path.GetDirectoryName(pathToPluginsFolder) + @"\Plug-Ins";

            String InstallerNameWithoutExtension = System.Environment.CommandLine;
            InstallerNameWithoutExtension = InstallerNameWithoutExtension.Remove(0, 
                InstallerNameWithoutExtension.IndexOf("\"") + 1);
            InstallerNameWithoutExtension = InstallerNameWithoutExtension.Remove(
                InstallerNameWithoutExtension.LastIndexOf("."));

            InstallerNameWithoutExtension = "PreviewIndSetup";

            // versionName must name a byte-array resource: the stream is built before the try, so
            // a lookup that fails throws to the caller instead of setting haveError.
            ResourceManager rm = new ResourceManager("PreviewIndSetup.Properties.Resources",
                Assembly.GetExecutingAssembly());

            ZipFile z = new ZipFile(
                new MemoryStream((byte[])rm.GetObject(versionName)));
            try
            {
                foreach (ZipEntry zipEntry in z)
                {
                    // Directory entries need no handling, because each file entry creates its own
                    // parent folders below.
                    if (!zipEntry.IsFile)
                    {
                        // Ignore directories
                        continue;
                    }

                    String entryFileName = zipEntry.Name;

                    // 4096 * 100 = 409,600 bytes, the chunk size StreamUtils.Copy moves per read.
                    byte[] buffer = new byte[4096 * 100];
                    Stream zipStream = z.GetInputStream(zipEntry);

                    String fullZipToPath = Path.Combine(
                        pathToPluginsFolder, entryFileName);
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    // An entry stored inside a folder gets that folder created under Plug-Ins
                    // before its file is written.
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            catch (Exception)
            {
                // Files extracted before the failure stay on disk; only the entries after it are
                // skipped.
                haveError = true;
                MessageBox.Show("Can't install " + versionName + " plugin.");
                return false;
            }
            finally
            {
                if (z != null)
                {
                    z.IsStreamOwner = true; // Makes close also shut the underlying stream
                                            // Ensure we release resources
                    z.Close();
                }
            }
            return true;
        }
    } 
}

/*
 * Tests RegistryReader against registry entries written here: each version gets a CLSID value
 * under RegistryReader's application base key, and that class id gets a LocalServer32 default
 * value holding an executable path. Paths point at temp files, since a path whose file is gone
 * reads as null. Every key and file created is recorded so Dispose can remove it after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace PreviewIndSetup.Tests
{
    /// <summary>
    /// Writes class registrations into the (on Mono, file-backed) LocalMachine registry, reads
    /// them back as the program does, and removes them afterwards.
    /// </summary>
    public class RegistryReaderTests : IDisposable
    {
        /// <summary>
        /// The private base key is read by reflection so that test entries land where the reader
        /// looks; if the field is renamed, GetField returns null and the type initializer throws.
        /// </summary>
        static readonly String KEY_BASE_APPLICATION = (String)typeof(RegistryReader)
            .GetField("KEY_BASE_APPLICATION", BindingFlags.NonPublic | BindingFlags.Static)
            .GetValue(null);

        readonly List<String> keys = new List<String>();
        readonly List<String> files = new List<String>();

        String NewFile()
        {
            String path = Path.GetTempFileName();
            files.Add(path);
            return path;
        }

        /// <summary>
        /// Writes the version's CLSID value as a new braced GUID and returns it; a null path leaves
        /// LocalServer32 created but without a default value.
        /// </summary>
        String Register(String version, String path)
        {
            String classId = Guid.NewGuid().ToString("B");
            String appKey = KEY_BASE_APPLICATION + version;
            keys.Add(appKey);
            keys.Add($@"SOFTWARE\Classes\CLSID\{classId}");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(appKey + @"\CLSID"))
                key.SetValue(String.Empty, classId);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey($@"SOFTWARE\Classes\CLSID\{classId}\LocalServer32"))
                if (path != null)
                    key.SetValue(String.Empty, path);
            return classId;
        }

        public void Dispose()
        {
            foreach (String key in keys)
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            foreach (String file in files)
                File.Delete(file);
        }

        [Fact]
        public void FindsRegisteredVersionsWithTheirPaths()
        {
            String ccPath = NewFile(), cc20Path = NewFile();
            Register(Constants.VERSION_CC, ccPath);
            Register(Constants.VERSION_CC20_DOT, cc20Path);

            RegistryReader reader = new InstallWorker().getRegistryReader();

            Assert.Equal(ccPath, reader.getIndCCFolder());
            Assert.Equal(cc20Path, reader.getIndCC20x64Folder());
            // No entry is written for the CC21 version, so its getter is expected to give null.
            Assert.Null(reader.getIndCC21x64Folder());
        }

        [Fact]
        public void PathWhoseFileIsGoneGivesNull()
        {
            // Deleting the temp file leaves a registry path whose file no longer exists.
            String gone = NewFile();
            File.Delete(gone);
            Register(Constants.VERSION_CC14_DOT, gone);
            Register(Constants.VERSION_CC23_DOT, gone);

            RegistryReader reader = new InstallWorker().getRegistryReader();

            Assert.Null(reader.getIndCC14Folder());
            Assert.Null(reader.getIndCC23x64Folder());
        }

        [Fact]
        public void Cc14x64EqualToCcIsDropped()
        {
            String path = NewFile();
            Register(Constants.VERSION_CC, path);
            Register(Constants.VERSION_CC14_DOT, path);

            RegistryReader reader = new InstallWorker().getRegistryReader();

            Assert.Equal(path, reader.getIndCCFolder());
            Assert.Equal(path, reader.getIndCC14Folder());
            Assert.Null(reader.getIndCC14x64Folder());
        }

        [Fact]
        public void NativeKeyWithoutValueFallsBackToWow6432Node()
        {
            String path = NewFile();
            // classId keeps a native LocalServer32 key with no value; noNativeId loses that key
            // below, so both cases must fall back to Wow6432Node.
            String classId = Register(Constants.VERSION_CC15_DOT, null);
            String noNativeId = Register(Constants.VERSION_CC17_DOT, null);
            Registry.LocalMachine.DeleteSubKey($@"SOFTWARE\Classes\CLSID\{noNativeId}\LocalServer32");
            foreach (String id in new[] { classId, noNativeId })
            {
                String wowKey = $@"SOFTWARE\Classes\Wow6432Node\CLSID\{id}";
                // Register records only native keys, so the Wow6432Node keys are added here for
                // cleanup.
                keys.Add(wowKey);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(wowKey + @"\LocalServer32"))
                    key.SetValue(String.Empty, path);
            }

            RegistryReader reader = new InstallWorker().getRegistryReader();

            Assert.Equal(path, reader.getIndCC15Folder());
            Assert.Equal(path, reader.getIndCC17Folder());
        }
    }
}

/*
 * Checks the embedded resources: every version name must name an archive holding at least one file
 * entry, and the embedded SharpZipLib bytes must load as that assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using PreviewIndSetup.Properties;
using Xunit;

namespace PreviewIndSetup.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryVersionHasAPluginArchive()
        {
            String[] versionNames = {
                Constants.VERSION_CC, Constants.VERSION_CC_X64, Constants.VERSION_CC14,
                Constants.VERSION_CC14_X64, Constants.VERSION_CC15, Constants.VERSION_CC15_X64,
                Constants.VERSION_CC17_X64, Constants.VERSION_CC18_X64, Constants.VERSION_CC19_X64,
                Constants.VERSION_CC20_DOT, Constants.VERSION_CC21_DOT, Constants.VERSION_CC22_DOT,
                Constants.VERSION_CC23_DOT };
            foreach (String versionName in versionNames)
            {
                // Each archive is stored under its version name, and the assertion message names
                // the version that fails.
                byte[] archive = (byte[])Resources.ResourceManager.GetObject(versionName);
                Assert.True(archive != null, versionName);
                using (ZipFile zip = new ZipFile(new MemoryStream(archive)))
                    Assert.Contains(zip.Cast<ZipEntry>(), entry => entry.IsFile);
            }
        }

        [Fact]
        public void EmbeddedSharpZipLibLoads()
        {
            // The assembly is loaded from the resource bytes, and its simple name shows it is the
            // expected library.
            Assembly assembly = Assembly.Load(Resources.ICSharpCode_SharpZipLib);

            Assert.Equal("ICSharpCode.SharpZipLib", assembly.GetName().Name);
        }
    }
}

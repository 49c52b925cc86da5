using System.Resources;

namespace PreviewIndSetup.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx, holding only the members that the program calls.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("PreviewIndSetup.Properties.Resources",
                        typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static byte[] ICSharpCode_SharpZipLib
        {
            get
            {
                return (byte[])ResourceManager.GetObject("ICSharpCode_SharpZipLib");
            }
        }
    }
}

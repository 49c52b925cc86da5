/*
 * Serves SharpZipLib from bytes embedded in the resources when the runtime fails to resolve any
 * assembly whose name contains ICSharpCode; other names get null and fail as usual.
 */
using System;
using System.Reflection;
using System.Windows;


namespace PreviewIndSetup
{
    public partial class App : Application
    {
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("ICSharpCode"))
            {
                return Assembly.Load(PreviewIndSetup.Properties.Resources.ICSharpCode_SharpZipLib);
            }
            return null;
        }

        public App()
        {
            // Registered in the constructor, before any SharpZipLib type is first needed.
            AppDomain.CurrentDomain.AssemblyResolve += 
                new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
    }
}

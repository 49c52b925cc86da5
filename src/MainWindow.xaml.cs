/*
 * Lists the versions the registry reports and installs the plug-in into those left checked. The
 * constructor adds one checked box per version that has a path and records that path in
 * versionPaths under the version name, which is also the box's Tag. The click handler maps the
 * checked Tags back to paths and passes each one to the same InstallWorker the constructor
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PreviewIndSetup
{
    /*
     * MainWindow lists the versions found in the registry and installs the plug-in into the
     * checked ones.
     */
    public partial class MainWindow : Window
    {
        private InstallWorker installWorker = null;
        /// <summary>
        /// Executable path of each listed version, by version name.
        /// </summary>
        private Dictionary<String, String> versionPaths = new Dictionary<String, String>();

        public MainWindow()
        {
            InitializeComponent();

            // Clearing deletes log.txt, so the log of each run starts empty.
            Logger.clear();
            installWorker = new InstallWorker();
            RegistryReader regReader = installWorker.getRegistryReader();

            // Call order fixes the order of the boxes and log lines, and any getter that gives
            // null leaves its version out.
            addVersion(Constants.VERSION_CC, regReader.getIndCCFolder());
            addVersion(Constants.VERSION_CC_X64, regReader.getIndCCx64Folder());
            addVersion(Constants.VERSION_CC14, regReader.getIndCC14Folder());
            addVersion(Constants.VERSION_CC14_X64, regReader.getIndCC14x64Folder());
            addVersion(Constants.VERSION_CC15, regReader.getIndCC15Folder());
            addVersion(Constants.VERSION_CC15_X64, regReader.getIndCC15x64Folder());
            addVersion(Constants.VERSION_CC17_X64, regReader.getIndCC17x64Folder());
            addVersion(Constants.VERSION_CC18_X64, regReader.getIndCC18x64Folder());
            addVersion(Constants.VERSION_CC19_X64, regReader.getIndCC19x64Folder());
            addVersion(Constants.VERSION_CC20_DOT, regReader.getIndCC20x64Folder());
            addVersion(Constants.VERSION_CC21_DOT, regReader.getIndCC21x64Folder());
            addVersion(Constants.VERSION_CC22_DOT, regReader.getIndCC22x64Folder());
            addVersion(Constants.VERSION_CC23_DOT, regReader.getIndCC23x64Folder());

            // With no version found, disabling the button keeps the click handler from running
            // against an empty panel.
            if (versionPaths.Count == 0)
            {
                noVersionText.Visibility = Visibility.Visible;
                installButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds a checked box for the version when the registry gave a path for it.
        /// </summary>
        private void addVersion(String versionName, String path)
        {
            if (path == null)
                return;

            Logger.log($"{ versionName }: { path }");
            // The Tag set below is the key that installButton_Click uses to read this path back.
            versionPaths[versionName] = path;
            versionsPanel.Children.Add(new CheckBox
            {
                Content = $"{ versionName } ({ path })",
                Tag = versionName,
                IsChecked = true
            });
        }

        private void installButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so comparing with true leaves out unchecked and indeterminate
            // boxes.
            List<String> chosen = versionsPanel.Children.OfType<CheckBox>()
                .Where(box => box.IsChecked == true)
                .Select(box => (String)box.Tag)
                .ToList();
            if (chosen.Count == 0)
            {
                MessageBox.Show("Choose a version to install the plug-in into.");
                return;
            }

            foreach (String versionName in chosen)
            {
                // A failed version does not stop the loop; each result is only logged.
                bool installed = installWorker.UnZipPlugin(versionPaths[versionName], versionName);
                Logger.log($"{ versionName }: { (installed ? "installed" : "failed") }");
            }

            // A failure has already shown UnZipPlugin's own message.
            if (!installWorker.getHaveError())
                MessageBox.Show("The plug-in is installed.");
        }
    }
}

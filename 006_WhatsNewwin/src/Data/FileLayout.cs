using System;
using System.IO;
using Microsoft.Win32;

namespace WhatsNew.win.Data
{
    class FileLayout
    {
        /// <summary>
        /// Both files live under the per-user application data folder. If that folder is
        /// unavailable, InputPathDirectory is empty and these become bare file names relative to
        /// the working directory.
        /// </summary>
        public static string ArticleStatusPath { get { return Path.Combine(InputPathDirectory, @"ArticleStatus.xml"); } }
        public static string WhatsNewJsonPath { get { return Path.Combine(InputPathDirectory, "whatsnew.v1.json"); } }

        /// <summary>
        /// WhatsNewJsonPath_Installed is for when the software is just installed. 
        /// Since the software has no rights to write the updated JSON in Users folder, WhatsNewJsonPath doesn't exist. 
        /// Then the old JSON file installed along with Notebook is used. 
        /// </summary>
        public static string WhatsNewJsonPath_Installed
        {
            get
            {
                // A missing value, a non-string value (failed cast) or a registry error leaves
                // this empty, so the result is just the file name.
                var installLocation = "";
                try
                {
                    installLocation = (string)Registry.GetValue(
                        @"HKEY_LOCAL_MACHINE\Software\Fabrikam Labs\Notebook Software\Install Information",
                        "NotebookExePath", "") ?? "";
                }
                catch (Exception)
                {
                    // ignored
                }

                return Path.Combine(installLocation, "whatsnew.v1.json");
            }
        }

        private static string InputPathDirectory
        {
            get
            {
                string installerPath = String.Empty;
                var dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (dataDir != String.Empty)
                {
                    installerPath = Path.Combine(dataDir, @"Fabrikam Labs\Notebook Software");
                }

                return installerPath;
            }
        }
    }
}

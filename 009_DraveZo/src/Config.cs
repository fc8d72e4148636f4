using System;
using System.IO;

namespace DraveZo
{
    /// <summary>Folders where the program keeps per-user files.</summary>
    public static class Config
    {
        /// <summary>
        /// The user's roaming application-data folder named like the program's registry key
        /// (company\program); created when missing.
        /// </summary>
        public static string GetUserConfigDirectory()
        {
            string relative = Constants.VelleVioRootKey.Substring(Constants.VelleVioRootKey.IndexOf('\\') + 1);
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), relative);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}

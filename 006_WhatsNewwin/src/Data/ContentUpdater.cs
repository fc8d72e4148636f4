/*
 * Refreshes the per-user copy of the news JSON about once a week. The caller checks
 * ShouldLoadNewContent, then downloads with QueryContent and stores the result with SaveContent.
 * SaveContent writes the file under the roaming application data folder and stamps today's date in
 * the current user's registry hive. ShouldLoadNewContent reads that stamp back on later runs. The
 * owned WebClient is released through Dispose.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System;
using Microsoft.Win32;

namespace WhatsNew.win.Data
{
    public class ContentUpdater : IDisposable
    {
        /// <summary>
        /// URL to JSON on external server
        /// </summary>
        private static readonly string _contentUrl = @"https://downloads.fabrikam.example/software/nb/data/whatsnew/whatsnew.v1.json";

        /// <summary>
        /// Path to the JSON file under user's folder
        /// </summary>
        private static readonly string _jsonFilePath = @"Fabrikam Labs\Notebook Software\whatsnew.v1.json";

        /// <summary>
        /// Path to the registry entry
        /// </summary>
        private static readonly string _registryPath = @"Software\Fabrikam Labs\Notebook Software\Fabrikam Notebook\Settings";

        /// <summary>
        /// Registry key to the last date a JSON file was downloaded
        /// </summary>
        private static readonly string _registryKeyName = "WhatsNewLastDateUpdate";

        /// <summary>
        /// Up to date format provider
        /// </summary>
        private static readonly IFormatProvider _formatProvider = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

        private WebClient _wc;
        private bool _disposed;

        public ContentUpdater()
        {
            _wc = new WebClient();
            _wc.Encoding = Encoding.UTF8;
            _disposed = false;
        }

        /// <summary>
        /// Returns null when GetFolderPath gives an empty string, and every caller here treats null
        /// as nothing to do.
        /// </summary>
        public string GetJsonFileName()
        {
            string dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (dataDir == string.Empty)
            {
                return null;
            }

            return Path.Combine(dataDir, _jsonFilePath);
        }

        /// <summary>
        /// A download is due when the local file or the date stamp is missing. Otherwise the stored
        /// en-US short date ("d") is parsed and compared with today. Eight or more whole days since
        /// the stamp gives true, seven or fewer gives false. A stamp that does not parse makes
        /// ParseExact throw to the caller.
        /// </summary>
        public bool ShouldLoadNewContent()
        {
            string whatsNewFile = GetJsonFileName();
            if (whatsNewFile == null)
                return false;

            if (!File.Exists(whatsNewFile))
            {
                return true;
            }

            using (RegistryKey root = Registry.CurrentUser.OpenSubKey(_registryPath))
            {
                if (root == null)
                    return true;

                object regValue = root.GetValue(_registryKeyName);
                if (regValue == null)
                    return true;

                var regDate = DateTime.ParseExact(regValue.ToString(), "d", _formatProvider);
                var deltaDate = DateTime.Today - regDate;
                return deltaDate.Days > 7;
            }
        }

        public async Task<string> QueryContent()
        {
            return await _wc.DownloadStringTaskAsync(_contentUrl);
        }

        public void SaveContent(string json)
        {
            string jsonFile = GetJsonFileName();
            if (jsonFile == null)
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(jsonFile));

            using (var sw = new StreamWriter(jsonFile))
            {
                sw.WriteLine(json);
            }

            // The stamp is written only after the file write succeeds, so if writing throws the
            // old stamp stays and the next check downloads again; CreateSubKey opens the key or
            // creates it.
            using (RegistryKey root = Registry.CurrentUser.CreateSubKey(_registryPath))
            {
                root.SetValue(_registryKeyName, DateTime.Today.ToString("d", _formatProvider));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeated Dispose calls harmless, and the WebClient is released only on
        /// the explicit path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _wc.Dispose();
                }

                _disposed = true;
            }
        }
    }
}

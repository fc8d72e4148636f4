/*
 * Decides whether a news article applies to this machine by testing the Windows version and the
 * installed application version against the ranges the article declares. The constructor reads
 * both versions once, so one instance can test many articles.
 */
using System;
using Microsoft.Win32;

namespace WhatsNew.win.Data
{
    public class ArticleFilter
    {
        private Version OSVersion { get; set;  }
        private Version NBVersion { get; set; }

        public ArticleFilter()
        {
            OSVersion = Environment.OSVersion.Version;
            NBVersion = new Version();
            const string regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Fabrikam Labs\Notebook Software\Install Information";
            const string regValueName = "Notebook Version";
            // A missing key makes GetValue return null and a missing value returns the empty
            // string; either case, or an unparsable string, leaves NBVersion at 0.0.
            var regValue = Registry.GetValue(regPath, regValueName, string.Empty);
            if ((regValue != null) && (regValue is string) && (Version.TryParse(regValue as string, out Version nbVersion)))
            {
                NBVersion = nbVersion;
            }
        }

        public bool Pass(NewsArticle article)
        {
            if (!article.platforms.TryGetValue("win", out VersionRange osVersionRange))
            {
                return false;
            }
            if (!osVersionRange.Matches(OSVersion))
            {
                return false;
            }
            if (!article.products.TryGetValue("notebook", out VersionRange nbVersionRange))
            {
                return false;
            }
            if (!nbVersionRange.Matches(NBVersion))
            {
                return false;
            }
            return true;
        }
    }
}

using System;

namespace PelteZa.Common
{
    /// <summary>
    /// Helper class for all multi-region (eg. EU) uses that reside in DesktopServices.
    /// </summary>
    public class MultiRegionHelper
    {
        private const string REGION_REGISTRY_PATH = @"HKEY_CURRENT_USER\Software\SMART Technologies\Web Services";
    
        public string GetRegionFromRegistry()
        {
            // Multi-region URL
            string regionValue = "";
            // Returns null when the key or value is absent, which yields an empty region.
            Object env = Microsoft.Win32.Registry.GetValue(REGION_REGISTRY_PATH, "Region", null);
            if (env != null)
            {
                regionValue = env.ToString();
            }
            
            return regionValue;
        }

        public string GetPrependedRegionForUrl()
        {
            // Multi-region URL handling
            string currentRegion = GetRegionFromRegistry();
            
            // If the key isn't found, no region is prepended
            if (string.IsNullOrEmpty(currentRegion))
            {
                currentRegion = "";
            }
            else
            {
                // A region "eu" becomes "-eu", ready to splice into host names like "id-eu...".
                currentRegion = "-" + currentRegion;
            }

            return currentRegion;
        }
    }
}

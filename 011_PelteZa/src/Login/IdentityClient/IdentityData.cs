namespace PelteZa.Login.IdentityClient
{
    class IdentityDataDev : IdentityDataBase
    {
        public static string HostName = "id.identity-dev.example";
        internal const string ClientSecret = "<CLIENT_SECRET_DEV>";
    }
    class IdentityDataPreProd : IdentityDataBase
    {
        public static string HostName 
        {
            get
            {
                // The region part is empty or a dash plus the region, e.g. "-eu" gives
                // "id-eu.identity-preprod.example".
                string regionSubURL = IdentityDataBase.GetRegionSubURL();

                return System.String.Concat("id", regionSubURL, ".identity-preprod.example");
            }
            // Assignments are accepted but discarded; the host name is always rebuilt from the
            // region.
            set { }
        }
        internal static string ClientSecret 
        {
            get
            {
                string regionSubURL = IdentityDataBase.GetRegionSubURL();

                // Only the exact "-eu" suffix selects the regional secret; any other region uses
                // the default one.
                if (regionSubURL == "-eu")
                {
                    return "<CLIENT_SECRET_PREPROD_EU>";
                }

                return "<CLIENT_SECRET_PREPROD>";
            }
        }   
    }
    class IdentityDataProd : IdentityDataBase
    {
        public static string HostName
        {
            get
            {
                string regionSubURL = IdentityDataBase.GetRegionSubURL();

                return System.String.Concat("id", regionSubURL, ".identity-prod.example");
            }
            set { }
        }
        
        internal static string ClientSecret 
        {
            get
            {
                string regionSubURL = IdentityDataBase.GetRegionSubURL();

                // Same rule as pre-production: only "-eu" gets its own secret.
                if (regionSubURL == "-eu")
                {
                    return "<CLIENT_SECRET_PROD_EU>";
                }
                else 
                {
                    return "<CLIENT_SECRET_PROD>";
                }
            }
        }   
    }
    class IdentityDataTest : IdentityDataBase
    {
        public static string HostName
        {
            get
            {
                string regionSubURL = IdentityDataBase.GetRegionSubURL();

                return System.String.Concat("id", regionSubURL, ".identity-test.example");
            }
            set { }
        }

        internal const string ClientSecret = "<CLIENT_SECRET_TEST>";
    }
}

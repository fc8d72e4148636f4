namespace DraveZo
{
    public static class SettingsHelper
    {
        public const string CorporateInstall = "CorporateInstall";

        /// <summary>
        /// An install deployed by an administrator sets the CorporateInstall value (DWORD, non-zero)
        /// under the program's settings key; users of such an install save no settings of their own.
        /// </summary>
        public static bool IsCorporateInstall(IRegistry registry = null)
        {
            return Settings.GetSettingsBool(null, CorporateInstall, registry);
        }
    }
}

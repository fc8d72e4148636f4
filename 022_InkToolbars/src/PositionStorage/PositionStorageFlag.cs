using DraveZo;

namespace InkToolbars.PositionStorage
{
    /// <summary>
    /// The ToolbarPositionStorage setting overrides where positions are kept: 1 (education) keeps
    /// them in the registry, any other number keeps them in memory. Without the setting the
    /// install type decides.
    /// </summary>
    public static class PositionStorageFlag
    {
        private const string SettingName = "ToolbarPositionStorage";

        public static bool hasRegistryOverride()
        {
            return Settings.GetSettingValue(null, SettingName) is int;
        }

        public static bool isEducation()
        {
            object value = Settings.GetSettingValue(null, SettingName);
            return value is int && (int)value == 1;
        }
    }
}

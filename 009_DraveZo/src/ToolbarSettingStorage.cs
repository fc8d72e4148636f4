namespace DraveZo
{
    /// <summary>
    /// Per-toolbar settings (pin, dock, interaction state) in the settings registry under
    /// Toolbars\&lt;display&gt;\&lt;toolbar type&gt;. Whole numbers are stored as numbers and read
    /// back as int; any other value is stored as its text and read back as a string.
    /// </summary>
    public static class ToolbarSettingStorage
    {
        private static string SubKey(string displayId, object toolbarType)
        {
            return @"Toolbars\" + (displayId ?? "").Replace("\\", "") + @"\" + toolbarType;
        }

        public static object GetToolbarSetting(string displayId, object toolbarType, string name)
        {
            return Settings.GetSettingValue(SubKey(displayId, toolbarType), name);
        }

        public static bool SetToolbarSetting(string displayId, object toolbarType, string name, object value)
        {
            return Settings.SetSetting(SubKey(displayId, toolbarType), name, value is int ? value : value.ToString());
        }
    }
}

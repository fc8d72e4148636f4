/*
 * Keeps the viewer's per-user window state through ApplicationSettingsBase, behind one shared
 * synchronized instance.
 */
using System.Configuration;
using System.Windows;

namespace RenriRel.Properties
{
    /// <summary>
    /// The viewer's per-user settings, saved when the main window closes.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public WindowState WindowState
        {
            // The stored value is cast back; when nothing has been saved, the default text Normal
            // is converted to WindowState.Normal.
            get { return (WindowState)this["WindowState"]; }
            set { this["WindowState"] = value; }
        }
    }
}

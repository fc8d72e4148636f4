/*
 * Two static holders expose process-wide toolbar flags that are backed by the Settings store.
 * FingerProperty keeps the finger-toolbar flag both in Settings and in
 * Application.Current.Properties, and reads it back from the latter. CommandLineProperty reads its
 * board number and hide flag from Settings on every get. Each static constructor loads the stored
 * value and assigns it through the property's own setter, so the value is written back to Settings
 * before first use. Every accessor swallows exceptions and falls back to a default.
 */
using System;
using DraveZo;
using System.Windows;

namespace InkToolbars
{
    public static class FingerProperty
    {
        /// <summary>
        /// Runs once before first use. The assignment goes through the setter, which copies the
        /// stored flag into Application.Current.Properties so the getter can see it.
        /// </summary>
        static FingerProperty()
        {
            FingerProperty.ShowingFinger = Settings.GetSettingsBool(null, "ShowingFingerToolbar", null, false);
        }

        public static bool ShowingFinger
        {
            // Reads only the application property, not Settings. Returns false when there is no
            // Application.Current, the key is absent, the value is not a bool, or the lookup
            // throws.
            get
            {
                try
                {
                    object showingFinger = null;

                    if (Application.Current != null)
                    {
                        showingFinger = Application.Current.Properties["ShowingFinger"];
                    }

                    if (showingFinger != null && showingFinger is bool)
                    {
                        return (bool)showingFinger;
                    }
                }
                catch (Exception)
                {
                    // Init to default finger.
                }

                return false;
            }
            set
            {
                try
                {
                    // Stored as 1 or 0. The application property is updated after the setting, so
                    // if SetSetting throws, the in-memory flag keeps its old value.
                    Settings.SetSetting(null, "ShowingFingerToolbar", value ? 1 : 0);

                    if (Application.Current != null)
                    {
                        Application.Current.Properties["ShowingFinger"] = value;
                    }
                }
                catch (Exception)
                {
                    // Can't save setting
                }
            }
        }
    }

    /// <summary>
    /// Settings that are passed in on the command line
    /// </summary>
    public static class CommandLineProperty
    {

        static CommandLineProperty()
        {
            var boardIdProvided = Settings.GetSettingValue(null, "BoardNumberFromCommandLine");
            // Only an int value is copied. Anything else leaves BoardNumber unassigned here, and
            // its getter then returns -1.
            if (boardIdProvided != null && boardIdProvided is int)
            {
                CommandLineProperty.BoardNumber = (int)boardIdProvided;
            }

            CommandLineProperty.HidePenToolbarPerm = Settings.GetSettingsBool(null, "HidePenToolbarPerm", null, false);
        }

        /// <summary>
        ///  used to pass the command-line boardID to ink toolbar app.
        /// </summary>
        public static int BoardNumber
        {

            get
            {
                try
                {
                    var boardIdProvided = Settings.GetSettingValue(null, "BoardNumberFromCommandLine");
                    if (boardIdProvided != null && boardIdProvided is int)
                    {
                        return (int)boardIdProvided;
                    }
                }
                catch (Exception)
                {
                    // Init to default unmapped.
                }
                return -1;
            }

            set
            {
                try
                {
                    Settings.SetSetting(null, "BoardNumberFromCommandLine", value);

                }
                catch (Exception)
                {
                    // Do not handle is fine.
                }
            }
        }

        /// <summary>
        ///  used to tell whether user wants to always hide the toolbar from the start.
        /// </summary>
        public static bool HidePenToolbarPerm
        {
            get
            {
                try
                {
                    return Settings.GetSettingsBool(null, "HidePenToolbarPerm", null, false);
                }
                catch (Exception)
                {
                    // Init to default (Always show toolbar)
                }
                return false;
            }
            set
            {
                try
                {
                    Settings.SetSetting(null, "HidePenToolbarPerm", value ? 1 : 0);
                }
                catch (Exception)
                {
                    // Do not handle is fine.
                }
            }
        }
    }

}

/*
 * Reads and writes application settings as registry values under fixed product root keys, through
 * an IRegistry. A lazily created shared instance decides at construction whether the GoWire root
 * exists in HKCU; if it does, every read and write goes there. Otherwise writes go to HKCU or, on
 * request, HKLM, and reads take the HKCU value and fall back to HKLM, unless an HKLM
 * force-override value says to skip the user value. A one-time override copies the HKLM value into
 * HKCU and records a counter, so it is not applied again until the HKLM counter rises.
 */
using System;
using System.Windows;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.Win32;

namespace DraveZo
{
    public class Settings
    {
        #region Constants
        /// <summary>
        /// Value names used with SetSetting and GetSettingValue.
        /// </summary>
        public const string StartupMode = "StartupMode";
        public const string ToolbarMode = "ToolbarMode";
        public const string Shutdown = "Shutdown";
        public const string PPTToolbarMode = "FullScreenToolbarMode";
        public const string OfficeOverlayMode = "OfficeAcetateMode";
        public const string Opacity = "Opacity";
        public const string DeleteAfterConvertToText = "DeleteAfterConvertToText";
        public const string PPTNavigationGesturesEnabled = "PPTNavigationGesturesEnabled";
        public const string PPTUsePresenterMode = "PPTUsePresenterMode";
        public const string AutoGroupingSubkey = "AutoGrouping";
        public const string AutoGroupingLeftOffset = "AutoGroupingLeftOffset";
        public const string AutoGroupingRightOffset = "AutoGroupingRightOffset";
        public const string AutoGroupingVerticalOffset = "AutoGroupingVerticalOffset";
        public const string AutoGroupingCheckLanguage = "AutoGroupingCheckLanguage";
        public const string SkinTypeOverride = "SkinTypeOverride";
        public const string MeetingProSnapshotInstalled = "MeetingProSnapshotInstalled";
        public const string SkipWelcomeScreen = "SkipWelcomeScreen";
        public const string ShowToolbarAtLaunch = "ShowToolbarAtLaunch";
        public const string ToolbarTimeToIdleMs = "ToolbarTimeToIdleMs";

        //Used for re-enabling/overriding disabled settings in newer versions
        private const string ForceOverrideSuffix = "ForceOverride";
        /// <summary>
        /// Both suffixes are appended to a setting's value name: ForceOverride names the HKLM
        /// control value, OverrideApplied names the HKCU record of the last counter applied.
        /// </summary>
        private const string ForceOverrideAppliedSuffix = "OverrideApplied";

        //Used for ink spaces when FullscreenToolbarMode settings were moved into custom properties
        public const string ShowingFinger = "ShowingFingerToolbar";

        //Used to determine Ink Redline activation for 6.8
        public const string SplashVersion = "SplashVersion";

        /// <summary>
        /// Set once in the constructor: true when the GoWire root key exists in HKCU, which
        /// redirects every read and write to it.
        /// </summary>
        private readonly bool _bIsGoWire;
        private readonly IRegistry _registry;

        #endregion

        #region Public Enums

        [Flags]
        public enum FullScreenToolbarMode
        {
            ShowToolbar = 1
        }

        public enum OFFICEOVERLAYMODE
        {
            NativeInk,
            VelleVio
        }

        #endregion Public Enums

        /// <summary>
        /// Shared instance for calls that pass no registry.
        /// </summary>
        private static Settings _instance;

        /// <summary>
        /// A null registry means the real Windows registry; the GoWire check passes no subkey, so
        /// only the root key has to exist.
        /// </summary>
        private Settings(IRegistry registry = null)
        {
            _registry = registry;
            if (_registry == null)
            {
                _registry = new WindowsRegistry();
            }

            _bIsGoWire = _registry.SettingExists(Microsoft.Win32.RegistryHive.CurrentUser, Constants.VelleVioGoWireRootkey, null);
        }

        /// <summary>
        /// A supplied registry gets a new instance on each call that is never stored, so it neither
        /// replaces the shared one nor reuses an earlier GoWire check.
        /// </summary>
        private static Settings GetInstance(IRegistry overrideInstance = null)
        {
            if (overrideInstance != null)
            {
                return new Settings(overrideInstance);
            }

            if (_instance == null)
            {
                _instance = new Settings();
            }
            return _instance;
        }

        /// <summary>
        /// Every write lets missing keys be created; bIsForAllUsers is ignored under GoWire. The
        /// result is whatever the registry's SetSetting reports.
        /// </summary>
        public static bool SetSetting(string subKeyName, string valueName, object obj, bool bIsForAllUsers = false, IRegistry registry = null)
        {
            bool bSuccess;

            Settings instance = GetInstance(registry);

            if (instance._bIsGoWire)
            {
                // Set the current user settings folder
                bSuccess = instance._registry.SetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                   Constants.VelleVioGoWireRootkey,
                                                   subKeyName,
                                                   valueName,
                                                   obj,
                                                   true);
            }
            else
            {
                // Check the flag directing toward Current User over All Users
                if (bIsForAllUsers)
                {
                    bSuccess = instance._registry.SetSetting(Microsoft.Win32.RegistryHive.LocalMachine,
                                                       Constants.VelleVioRootKey,
                                                       subKeyName,
                                                       valueName,
                                                       obj,
                                                       true);
                }
                else
                {
                    bSuccess = instance._registry.SetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                       Constants.VelleVioRootKey,
                                                       subKeyName,
                                                       valueName,
                                                       obj,
                                                       true);
                }
            }


            return bSuccess;
        }

        public static object GetSettingValue(string subKeyName, string valueName, IRegistry registry = null)
        {
            Settings instance = GetInstance(registry);

            if (instance._bIsGoWire)
            {
                return instance._registry.GetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                   Constants.VelleVioGoWireRootkey,
                                                   subKeyName,
                                                   valueName);
            }
            else
            {
                //Check if we are overriding this setting.
                int counter = 0;
                // The override mode is decided before any read; with any mode other than None the
                // HKCU read is skipped, so the HKLM value wins.
                ForceOverrideMode forceOverride = GetForceOverrideModeForSetting(subKeyName, valueName, out counter, registry);

                object returnValue = null;

                //Try the current user location
                if (forceOverride == ForceOverrideMode.None)
                {
                    returnValue = instance._registry.GetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                   Constants.VelleVioRootKey,
                                                   subKeyName,
                                                   valueName);
                }

                //Try the computer-wide configuration if the user doesn't have one
                if (returnValue == null)
                {
                    // Also reached when HKCU holds no value; if HKLM has none either, null is
                    // returned.
                    returnValue = instance._registry.GetSetting(Microsoft.Win32.RegistryHive.LocalMachine,
                                                   Constants.VelleVioRootKey,
                                                   subKeyName,
                                                   valueName);

                    //Write to user location now if we are doing one-time overrides
                    if (forceOverride == ForceOverrideMode.OverrideSetOnce)
                    {
                        // The value is copied to HKCU without creating a missing key, then the
                        // counter is recorded with creation allowed. Example: counter 3 stores
                        // OverrideApplied 3, and the next read finds 3 >= 3 and reads HKCU
                        // normally.
                        instance._registry.SetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                   Constants.VelleVioRootKey,
                                                   subKeyName,
                                                   valueName,
                                                   returnValue,
                                                   false);

                        instance._registry.SetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                   Constants.VelleVioRootKey,
                                                   subKeyName,
                                                   valueName + ForceOverrideAppliedSuffix,
                                                   counter,
                                                   true);
                    }
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Reads the packed HKLM control value; a missing or non-int value gives None with counter
        /// 0.
        /// </summary>
        private static ForceOverrideMode GetForceOverrideModeForSetting(string subKeyName, string valueName, out int overrideCounter, IRegistry registry = null)
        {
            ForceOverrideMode forceOverride = ForceOverrideMode.None;

            string overrideName = valueName + ForceOverrideSuffix;

            Settings instance = GetInstance(registry);

            overrideCounter = 0;
            //Try the computer-wide location
            object retVal = instance._registry.GetSetting(Microsoft.Win32.RegistryHive.LocalMachine,
                                                           Constants.VelleVioRootKey,
                                                           subKeyName,
                                                           overrideName);

            if (retVal != null && retVal is int)
            {
                // Example: 0x00030002 gives mode 2 (OverrideSetOnce) and counter 3. The caller
                // treats any mode other than None and OverrideSetOnce like Override.
                int valAndCounter = (int)retVal; //Counter in top two bytes, mode in low two bytes
                forceOverride = (ForceOverrideMode)(valAndCounter & 0x0000FFFF);
                overrideCounter = valAndCounter >> 16;

                if (forceOverride == ForceOverrideMode.OverrideSetOnce)
                {
                    string compareName = valueName + ForceOverrideAppliedSuffix;
                    object compareVal = instance._registry.GetSetting(Microsoft.Win32.RegistryHive.CurrentUser,
                                                           Constants.VelleVioRootKey,
                                                           subKeyName,
                                                           compareName);
                    // An applied counter at least as large as the HKLM one means this override
                    // already ran; raising the HKLM counter makes it apply once more.
                    if (compareVal != null && compareVal is int && (int)compareVal >= overrideCounter)
                    {
                        //We've already set it in the past. Don't set it again
                        forceOverride = ForceOverrideMode.None;
                        overrideCounter = 0;
                    }
                }
            }

            return forceOverride;
        }

        public static bool GetSettingsBool(string subKeyName, string valueName, IRegistry registry = null)
        {
            object val = GetSettingValue(subKeyName, valueName, registry);
            // Only a nonzero int reads as true; a missing value or any other type reads as false.
            return val != null && val is int && (int)val != 0;
        }

        /// <summary>
        /// As above, but a missing value reads as defaultValue.
        /// </summary>
        public static bool GetSettingsBool(string subKeyName, string valueName, IRegistry registry, bool defaultValue)
        {
            object val = GetSettingValue(subKeyName, valueName, registry);
            // A missing value gives defaultValue, but a present non-int value gives false.
            return val == null ? defaultValue : (val is int && (int)val != 0);
        }

        #region Force-Override Supporting Stuff
        /// <summary>
        /// Values of the low 16 bits of a ForceOverride registry value.
        /// </summary>
        public enum ForceOverrideMode { None = 0, Override = 1, OverrideSetOnce = 2 };
        #endregion
    }
}

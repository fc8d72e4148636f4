/*
 * Describes a set of toolbar tool configs tied to an application name, with flags for default,
 * office and hidden-tool-change behavior. Static factories build the default, full-screen
 * presentation and office variants by filling the protected fields and adding PenToolConfig
 * entries. GetToolSetForApplication picks one from a name that AppNameFromAppRealName derives from
 * an application's real name and a stored setting. Instances compare and hash by app name alone.
 */
using System;
using System.Collections.Generic;
using DraveZo;
using System.Diagnostics;

namespace InkToolbars.Model.ToolsetConfig
{
    public class ToolSet
    {
        public const string DefaultToolSetAppName = "defaulttoolset";
        public const string OfficeToolSetAppName = "OfficeApp";
        public const string NBToolSetAppName = "Notebook";

        protected string _appName;
        protected bool _appHidesToolChanges;
        protected bool _isDefault;
        protected bool _isOfficeToolset;
        protected string _resourceKey;
        protected bool _useDefaultUI = true;

        /// <summary>
        /// The factories fill this list in order, and GetToolConfigs yields the entries in that
        /// same order.
        /// </summary>
        protected List<PenToolConfig> _toolConfigs = new List<PenToolConfig>();


        /// <summary>
        /// Null, empty and whitespace names are rejected because Equals, GetHashCode and ToString
        /// all dereference the name.
        /// </summary>
        public ToolSet(string appName)
        {
            if (string.IsNullOrWhiteSpace(appName))
            {
                throw new ArgumentException("AppName must not be null");
            }
            _appName = appName;
        }
        public string AppName
        {
            get { return _appName; }
        }

        public bool UsesDefaultUI
        {
            get { return _useDefaultUI; }
        }

        public bool HasHiddenToolChanges
        {
            get
            {
                return _appHidesToolChanges;
            }
        }

        /// <summary>
        /// Only OfficeToolSetAppName maps to the office label. Every other name, Notebook included,
        /// gets the desktop label unless a subclass overrides this.
        /// </summary>
        public virtual string DisplayName
        {
            get {
                if (_appName == OfficeToolSetAppName)
                {
                    return StringConstants.STR_TOOLSET_OFFICE;
                }
                else
                {
                    return StringConstants.STR_TOOLSET_DESKTOP;
                }
            }
        }

        public virtual IEnumerable<PenToolConfig> GetToolConfigs()
        {
            foreach (PenToolConfig config in _toolConfigs)
            {
                yield return config;
            }
        }

        /// <summary>
        /// The base toolset has no per-tool resource key and returns an empty string.
        /// </summary>
        internal virtual string GetResourceKeyForTool(InkTool tool)
        {
            return "";
        }

        public string ResourceKey
        {
            get
            {
                return _resourceKey;
            }
        }
        public bool IsDefaultToolSet
        {
            get
            {
                return _isDefault;
            }
        }
        public bool IsOfficeToolSet
        {
            get
            {
                return _isOfficeToolset;
            }
        }

        /// <summary>
        /// The Notebook name must match exactly, while the three process names match
        /// case-insensitively. A process name maps to the office toolset only when
        /// OfficeAcetateMode is unset or equals NativeInk. For example, "winword" with the setting
        /// unset gives OfficeToolSetAppName, and with any other int value it gives
        /// DefaultToolSetAppName. A null or unrecognized name gives the default.
        /// </summary>
        public static string AppNameFromAppRealName(string appRealName)
        {
            string appNameFromAppRealName = DefaultToolSetAppName;

            if (appRealName != null)
            {
                if (appRealName == NBToolSetAppName)
                {
                    appNameFromAppRealName = NBToolSetAppName;
                }
                else if ((appRealName.ToUpperInvariant() == "POWERPNT") ||
                    (appRealName.ToUpperInvariant() == "WINWORD") ||
                    (appRealName.ToUpperInvariant() == "EXCEL"))
                {
                    object oMode = Settings.GetSettingValue(null, "OfficeAcetateMode");
                    if (oMode == null || (oMode is int && (int)oMode == (int)Settings.OFFICEOVERLAYMODE.NativeInk))
                    {
                        appNameFromAppRealName = OfficeToolSetAppName;
                    }
                }
            }

            return appNameFromAppRealName;
        }

        /// <summary>
        /// A string argument is compared with the app name directly, so a ToolSet equals its own
        /// name. The comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null != obj)
            {
                if (obj is string)
                {
                    return _appName.Equals(obj);
                }
                else if (obj is ToolSet)
                {
                    return this._appName.Equals(((ToolSet)obj).AppName);
                }
            }
            return false;
        }

        /// <summary>
        /// Only the name is hashed, which keeps the hash consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return _appName.GetHashCode();
        }

        public override string ToString()
        {
            return "ToolSet for " + this._appName;
        }

        /// <summary>
        /// Names other than the office and Notebook names fall through to a new default toolset.
        /// </summary>
        public static ToolSet GetToolSetForApplication(string appName)
        {
            if (appName == OfficeToolSetAppName)
            {
                return CreateOfficeToolset();
            }
            else if (appName == NBToolSetAppName)
            {
                return NotebookToolSet.GetCurrentNBToolSet();
            }
            else
            {
                return CreateDefaultToolset();
            }
        }

        public static ToolSet CreateDefaultToolset()
        {
            ToolSet ts = new ToolSet(DefaultToolSetAppName);
            ts._isDefault = true;
            ts._resourceKey = DefaultToolSetAppName;
            ts._toolConfigs.Add(PenToolConfig.CreateDefaultPenToolConfig());
            ts._toolConfigs.Add(PenToolConfig.CreateDefaultHighlighterToolConfig());
            return ts;
        }

        /// <summary>
        /// This toolset shares the default app name and resource key, so it compares equal to the
        /// default toolset. In HID mode the pen config has no widths and the highlighter is left
        /// out. The page command config is always added last.
        /// </summary>
        public static ToolSet CreatePPTFullScreenToolSet(bool bIsHIDMode)
        {
            ToolSet ts = new ToolSet(DefaultToolSetAppName);
            ts._isDefault = true;
            ts._resourceKey = DefaultToolSetAppName;
            ts._toolConfigs.Add(PenToolConfig.CreateDefaultPenToolConfig(bIsHIDMode));
            if (!bIsHIDMode)
            {
                ts._toolConfigs.Add(PenToolConfig.CreateDefaultHighlighterToolConfig());
            }
            ts._toolConfigs.Add(PenToolConfig.CreatePPTPageCommandConfig());
            return ts;
        }


        public static ToolSet CreateOfficeToolset()
        {
            ToolSet ts = new ToolSet(OfficeToolSetAppName);
            ts._isDefault = false;
            ts._isOfficeToolset = true;
            // This is read back through HasHiddenToolChanges, and only this factory sets it.
            ts._appHidesToolChanges = true;
            ts._resourceKey = OfficeToolSetAppName;
            ts._toolConfigs.Add(PenToolConfig.CreateOfficePenToolConfig());
            ts._toolConfigs.Add(PenToolConfig.CreateOfficeHighlighterToolConfig());
            return ts;
        }


        // Helper functions

        public static bool IsOfficeRunning()
        {
            bool fOfficeRunning = false;
            string[] officeAppNames = { "excel", "winword", "powerpnt" };

            // The loop stops at the first name that has any running process.
            foreach (string appName in officeAppNames)
            {
                // Each lookup returns Process objects that are disposed once counted.
                Process[] processes = Process.GetProcessesByName(appName);
                bool found = processes.Length > 0;
                foreach (Process process in processes)
                {
                    process.Dispose();
                }
                if (found)
                {
                    fOfficeRunning = true;
                    break;
                }
            }

            return fOfficeRunning;
        }

        /// <summary>
        /// A missing or non-int OfficeAcetateMode counts as overlay mode, as does NativeInk. Any
        /// other int value returns false.
        /// </summary>
        public static bool IsOfficeOverlayMode()
        {
            object oMode = Settings.GetSettingValue(null, "OfficeAcetateMode");

            if ((oMode == null) || !(oMode is int) ||
                ((int)Settings.OFFICEOVERLAYMODE.NativeInk == (int)oMode))
            {
                return true;
            }

            return false;

        }
    }
}

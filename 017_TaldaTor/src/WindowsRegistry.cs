using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DraveZo
{
    public class WindowsRegistry : IRegistry
    {
        #region Private Functions

        private RegistryKey GetRootKey(RegistryHive hive, string rootKeyPath, bool bIsSet = false)
        {
            RegistryKey retVal = null;

            try
            {
                if (rootKeyPath != null)
                {
                    if (hive == RegistryHive.CurrentUser)
                    {
                        retVal = Registry.CurrentUser.OpenSubKey(rootKeyPath, bIsSet);
                    }
                    else if (hive == RegistryHive.LocalMachine)
                    {
                        // HKLM is always opened in the 32-bit view, so 64-bit processes read the
                        // same keys as 32-bit ones.
                        RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                        retVal = baseKey.OpenSubKey(rootKeyPath, bIsSet);
                        // Closing the base key does not close the subkey already opened from it.
                        baseKey.Close();
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        private RegistryKey GetSubKey(RegistryKey rootKey, string subKeyPath, bool bIsSet = false)
        {
            RegistryKey retVal = null;

            try
            {
                if (rootKey != null && subKeyPath != null)
                {
                    retVal = rootKey.OpenSubKey(subKeyPath, bIsSet);
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        private RegistryKey CreateKey(RegistryKey rootKey, string subKeyPath)
        {
            RegistryKey retVal = null;

            try
            {
                if (rootKey != null && subKeyPath != null)
                {
                    retVal = rootKey.CreateSubKey(subKeyPath);
                }

            }
            catch (Exception)
            {
            }

            return retVal;
        }

        private bool SetValue(RegistryKey key, string valueName, object value)
        {
            try
            {
                if (key != null && valueName != null && value != null)
                {
                    key.SetValue(valueName, value);
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        private object GetValue(RegistryKey key, string valueName)
        {
            object retVal = null;

            try
            {
                if (key != null && valueName != null)
                {
                    retVal = key.GetValue(valueName);
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        private List<object> GetValues(RegistryKey key)
        {
            List<object> retVal = new List<object>();

            try
            {
                if (key != null)
                {
                    //Get each value name.
                    foreach (string valueName in key.GetValueNames())
                    {
                        object val = key.GetValue(valueName);
                        if (val != null)
                        {
                            retVal.Add(val);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }
        #endregion Private Functions

        public bool SetSetting(RegistryHive hive, string rootKeyPath, string subKeyPath, string valueName, object obj, bool bCreateIfNoPresent)
        {
            bool bSuccess = false;
            try
            {
                RegistryKey rootKey = GetRootKey(hive, rootKeyPath, true);
                if ((rootKey == null) && (bCreateIfNoPresent))
                {
                    // The fallback creates the key in the requested hive (HKLM in its 32-bit view),
                    // and with no try/catch of its own that failure lands in the outer catch.
                    if (hive == RegistryHive.LocalMachine)
                    {
                        RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                        rootKey = baseKey.CreateSubKey(rootKeyPath);
                        baseKey.Close();
                    }
                    else
                    {
                        rootKey = Registry.CurrentUser.CreateSubKey(rootKeyPath);
                    }
                }

                if (rootKey != null)
                {
                    RegistryKey key = GetSubKey(rootKey, subKeyPath, true);
                    if ((key == null) && (bCreateIfNoPresent))
                    {
                        key = CreateKey(rootKey, subKeyPath);
                    }

                    bool bWritten = false;
                    if (key != null)
                    {
                        bWritten = SetValue(key, valueName, obj);
                        key.Close();
                    }
                    else if (subKeyPath == null)
                    {
                        // Only with no subkey is the value written to the root key; a subkey that
                        // cannot be opened or created writes nothing.
                        bWritten = SetValue(rootKey, valueName, obj);
                    }

                    rootKey.Close();
                    // Reported as success only when the value was actually written.
                    bSuccess = bWritten;
                }

            }
            catch (Exception)
            {
            }

            return bSuccess;
        }

        public object GetSetting(RegistryHive hive, string rootKeyPath, string subKeyPath, string valueName)
        {
            object retVal = null;

            try
            {
                RegistryKey rootKey = GetRootKey(hive, rootKeyPath);

                if (rootKey != null)
                {
                    //If passed in a key path, retrieve the value in the sub key.
                    if (subKeyPath != null)
                    {
                        RegistryKey key = GetSubKey(rootKey, subKeyPath);

                        //A key is not guaranteed as part of the settings.
                        if (key != null)
                        {
                            retVal = GetValue(key, valueName);
                            key.Close();
                        }
                    }
                    else //Read the value in the root key
                    {
                        retVal = GetValue(rootKey, valueName);
                    }

                    rootKey.Close();
                }

            }
            catch (Exception)
            {
            }

            return retVal;
        }

        public List<object> GetSettings(RegistryHive hive, string rootKeyPath, string subKeyPath)
        {
            List<object> retVal = new List<object>();

            try
            {
                RegistryKey rootKey = GetRootKey(hive, rootKeyPath);

                if (rootKey != null)
                {
                    //If passed in a key path, retrieve the value in the sub key.
                    if (subKeyPath != null)
                    {
                        RegistryKey key = GetSubKey(rootKey, subKeyPath);

                        //A key is not guaranteed as part of the settings.
                        if (key != null)
                        {
                            // The subkey opened here is closed after reading, and so is the root key.
                            retVal = GetValues(key);
                            key.Close();
                        }
                    }
                    else //Read all values in the root key
                    {
                        retVal = GetValues(rootKey);
                    }

                    rootKey.Close();
                }

            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Only checks that the keys exist; no value is read.
        /// </summary>
        public bool SettingExists(RegistryHive hive, string rootKeyPath, string subKeyPath)
        {
            bool bSettingExists = false;

            try
            {
                RegistryKey rootKey = GetRootKey(hive, rootKeyPath);

                if (rootKey != null)
                {
                    //If passed in a key path, retrieve the value in the sub key.
                    if (subKeyPath != null)
                    {
                        RegistryKey key = GetSubKey(rootKey, subKeyPath);

                        //A key is not guaranteed as part of the settings.
                        if (key != null)
                        {
                            bSettingExists = true;
                            key.Close();
                        }
                    }
                    else //Read the value in the root key
                    {
                        bSettingExists = true;
                    }

                    rootKey.Close();
                }
            }
            catch (Exception)
            {
            }

            return bSettingExists;
        }
    }
}

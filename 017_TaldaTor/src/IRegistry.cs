using Microsoft.Win32;

namespace DraveZo
{
    /// <summary>
    /// Registry access used by Settings and Constants; WindowsRegistry is the real one, tests may pass another.
    /// </summary>
    public interface IRegistry
    {
        object GetSetting(RegistryHive hive, string rootKeyPath, string subKeyPath, string valueName);

        bool SetSetting(RegistryHive hive, string rootKeyPath, string subKeyPath, string valueName, object obj, bool bCreateIfNoPresent);

        bool SettingExists(RegistryHive hive, string rootKeyPath, string subKeyPath);
    }
}

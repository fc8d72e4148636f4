using Microsoft.Win32;
using System;

namespace PelteZa.SystemServices
{
    /// <summary>
    /// Registry seam of EnvironmentManager: a base key, its subkeys and their values.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view);

        IRegistryKey OpenSubKey(string name);

        object GetValue(string name);
    }
}

/*
 * Wraps the system registry behind IRegistryKey. The parameterless instance holds no key and only
 * opens base keys; each key it returns wraps one Win32 key.
 */
using Microsoft.Win32;

namespace PelteZa.SystemServices
{
    /// <summary>
    /// IRegistryKey over the system registry. The parameterless instance only opens base keys.
    /// </summary>
    public class RegistryKey : IRegistryKey
    {
        private readonly Microsoft.Win32.RegistryKey _key;

        public RegistryKey()
        {
        }

        private RegistryKey(Microsoft.Win32.RegistryKey key)
        {
            _key = key;
        }

        public IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view)
        {
            return new RegistryKey(Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view));
        }

        public IRegistryKey OpenSubKey(string name)
        {
            var subKey = _key.OpenSubKey(name);
            // A missing subkey yields null rather than a wrapper around null, so callers must test
            // the result.
            return subKey == null ? null : new RegistryKey(subKey);
        }

        public object GetValue(string name)
        {
            return _key.GetValue(name);
        }

        public void Dispose()
        {
            // The parameterless instance holds no key, so disposing it does nothing.
            _key?.Dispose();
        }
    }
}

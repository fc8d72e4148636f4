/*
 * Records each key on a path, from the full path up toward the hive, that does not exist yet, and
 * later deletes those keys while they are empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// Notes which keys of a path are missing before a test; Restore removes those of them that are left empty.
    /// </summary>
    internal sealed class RegistryCleanup
    {
        private readonly RegistryKey _hive;
        private readonly List<string> _missing = new List<string>();

        public RegistryCleanup(RegistryKey hive, string path)
        {
            _hive = hive;
            // Cuts at the last backslash to reach each parent; a path with none becomes empty and
            // ends the loop. Example: A\B\C tries A\B\C, then A\B, then A.
            for (string p = path; p.Length > 0; p = p.Substring(0, Math.Max(p.LastIndexOf('\\'), 0)))
            {
                using (var key = hive.OpenSubKey(p))
                {
                    if (key != null)
                    {
                        // An existing key means its parents exist too.
                        break;
                    }
                }
                _missing.Add(p);
            }
        }

        public void Restore()
        {
            // The list runs deepest first, so children go before their parents.
            foreach (string p in _missing)
            {
                using (var key = _hive.OpenSubKey(p))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    if (key.SubKeyCount > 0 || key.ValueCount > 0)
                    {
                        // A key that still holds anything also keeps its parents, so the remaining
                        // entries are skipped.
                        return;
                    }
                }
                _hive.DeleteSubKey(p, false);
            }
        }
    }
}

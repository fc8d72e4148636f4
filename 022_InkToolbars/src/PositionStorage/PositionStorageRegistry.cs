/*
 * Stores each position under HKEY_CURRENT_USER as an "x,y" string written with the invariant
 * culture, so the comma never clashes with a locale's decimal separator; reading parses it back
 * the same way.
 */
using System.Globalization;
using System.Windows;
using Microsoft.Win32;
using DraveZo;

namespace InkToolbars.PositionStorage
{
    /// <summary>
    /// Positions remembered across runs in the user's registry, one "x,y" string value per display
    /// and toolbar type under the ToolbarPositions key; resetting deletes that key.
    /// </summary>
    public class PositionStorageRegistry : IPositionStorage
    {
        private const string PositionsKey = Constants.VelleVioRootKey + @"\ToolbarPositions";

        private static string ValueName(string displayId, ToolbarType tt)
        {
            // Backslashes are removed and a null display id becomes empty, e.g. \\.\DISPLAY1 with
            // Red gives ".DISPLAY1_Red".
            return (displayId ?? "").Replace("\\", "") + "_" + tt;
        }

        public Point? GetPosition(string displayId, ToolbarType tt)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PositionsKey))
            {
                // A missing key and a value that is not a string both end as null.
                string value = key == null ? null : key.GetValue(ValueName(displayId, tt)) as string;
                if (value == null)
                {
                    return null;
                }
                string[] parts = value.Split(',');
                double x, y;
                // Anything other than exactly two parsable numbers, such as "0.25" alone, gives
                // null.
                if (parts.Length == 2 &&
                    double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                    double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    return new Point(x, y);
                }
                return null;
            }
        }

        public void StorePosition(string displayId, ToolbarType tt, Point position)
        {
            // CreateSubKey opens the key, or creates it on the first store.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PositionsKey))
            {
                key.SetValue(ValueName(displayId, tt),
                    position.X.ToString(CultureInfo.InvariantCulture) + "," + position.Y.ToString(CultureInfo.InvariantCulture));
            }
        }

        public void ResetAllPositions()
        {
            // Passing false makes deleting a missing key a no-op instead of an error.
            Registry.CurrentUser.DeleteSubKeyTree(PositionsKey, false);
        }
    }
}

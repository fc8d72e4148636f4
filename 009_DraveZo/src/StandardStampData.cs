using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DraveZo
{
    /// <summary>The stamps that ship with the program: the PNG images of the Stamps folder beside it, by name.</summary>
    public static class StandardStampData
    {
        public static IEnumerable<StampInkTool> DefaultStamps
        {
            get
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stamps");
                if (!Directory.Exists(folder))
                    return Enumerable.Empty<StampInkTool>();
                return Directory.GetFiles(folder, "*.png").OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .Select(StampInkTool.FromFilePath).Where(s => s != null).ToList();
            }
        }

        /// <summary>The last standard stamp, or null when there is none.</summary>
        public static StampInkTool GetLastStandardStamp()
        {
            return DefaultStamps.LastOrDefault();
        }
    }
}

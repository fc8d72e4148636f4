using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace DraveZo.BrushPattern
{
    /// <summary>
    /// The dab images of the textured pens, built once per pattern, width, colour and density.
    /// </summary>
    public class BrushPatternMap
    {
        private readonly Dictionary<string, BrushPatternLookupTable> _tables = new Dictionary<string, BrushPatternLookupTable>();

        /// <summary>
        /// scale multiplies the pen width into the dab size; density is the share of a dab's
        /// pixels that take paint (0..1).
        /// </summary>
        public BrushPatternLookupTable GetPatternLookupTable(PatternID id, int penWidth, Color color, double scale, double density)
        {
            string key = string.Format("{0}/{1}/{2}/{3}/{4}", id, penWidth, color, scale, density);
            BrushPatternLookupTable table;
            if (!_tables.TryGetValue(key, out table))
            {
                table = new BrushPatternLookupTable(id, Math.Max(1, (int)Math.Round(penWidth * scale)), color, density);
                _tables[key] = table;
            }
            return table;
        }
    }
}

using System;
using System.Windows;

namespace DraveZo
{
    public class DisplayUtils
    {
        private ResourceDictionary _resources;

        /// <summary>
        /// Loads the resource dictionary Resources/{dictionaryName}.xaml of the named assembly; its
        /// values serve every toolbar size (see GetResource).
        /// </summary>
        public void Init(string assemblyName, string dictionaryName, ToolbarSize size)
        {
            _resources = new ResourceDictionary();
            _resources.Source = new Uri(string.Format("/{0};component/Resources/{1}.xaml", assemblyName, dictionaryName), UriKind.Relative);
        }

        /// <summary>
        /// The resource under key; a key ending in "_{size}" (e.g. "MenuX_Small") is taken first,
        /// so one dictionary can hold values per toolbar size. Null when neither is there.
        /// </summary>
        public object GetResource(ToolbarSize size, string key)
        {
            if (_resources == null)
                return null;
            string sizedKey = key + "_" + size;
            if (_resources.Contains(sizedKey))
                return _resources[sizedKey];
            return _resources.Contains(key) ? _resources[key] : null;
        }

        /// <summary>
        /// Greater than zero when a is the larger toolbar size, zero when equal.
        /// </summary>
        public static int CompareTo(ToolbarSize a, ToolbarSize b)
        {
            return ((int)a).CompareTo((int)b);
        }

        /// <summary>Scale of a toolbar size against Medium (ExtraSmall 0.75 ... Large 1.25).</summary>
        public double GetSizeFactor(ToolbarSize size)
        {
            return 1.0 + 0.125 * ((int)size - (int)ToolbarSize.Medium);
        }

        /// <summary>Right to left for right-to-left display languages.</summary>
        public FlowDirection FlowDirection
        {
            get { return LocalizationUtils.GetInstance().CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
        }

        /// <summary>The colour as "#RRGGBB".</summary>
        public static string ToSimpleString(System.Windows.Media.Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }

        /// <summary>
        /// The colour the toolbar shows for a pen's physical colour: the resource
        /// "DisplayColor_#RRGGBB" when the toolbar resources have one, else the colour itself.
        /// </summary>
        public System.Windows.Media.Color GetDisplayColorForPhysicalColor(System.Windows.Media.Color physicalColor, ToolbarSize size)
        {
            object display = GetResource(size, "DisplayColor_" + ToSimpleString(physicalColor));
            return display is System.Windows.Media.Color ? (System.Windows.Media.Color)display : physicalColor;
        }

        /// <summary>The colour is the red pen's, physical or as the toolbar shows it.</summary>
        public bool IsPhysicalRedPenDisplayColor(System.Windows.Media.Color color, ToolbarSize size)
        {
            return color == PolylineInkTool.Red || color == GetDisplayColorForPhysicalColor(PolylineInkTool.Red, size);
        }
    }
}

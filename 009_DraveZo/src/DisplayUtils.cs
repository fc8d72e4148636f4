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
    }
}

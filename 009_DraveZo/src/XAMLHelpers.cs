using System;
using System.Windows;
using System.Windows.Media;

namespace DraveZo
{
    public static class XAMLHelpers
    {
        /// <summary>
        /// The nearest ancestor of type T (visual tree, else logical tree), or null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject obj = child;
            while (obj != null)
            {
                DependencyObject parent = (obj is Visual) ? VisualTreeHelper.GetParent(obj) : null;
                obj = parent ?? LogicalTreeHelper.GetParent(obj);
                if (obj is T)
                    return (T)obj;
            }
            return null;
        }

        private static SkinType _skinType = SkinType.Standard;

        /// <summary>
        /// Picks the skin of the dictionaries GetDictionary(assemblyName, ...) loads: SBSDK on a
        /// corporate install, else Standard.
        /// </summary>
        public static void SetSkinType()
        {
            _skinType = SettingsHelper.IsCorporateInstall() ? SkinType.SBSDK : SkinType.Standard;
        }

        /// <summary>
        /// GetDictionary in the skin chosen by SetSkinType.
        /// </summary>
        public static ResourceDictionary GetDictionary(string assemblyName, string dictionaryName, bool nullOnError)
        {
            return GetDictionary(_skinType, assemblyName, dictionaryName, nullOnError);
        }

        /// <summary>
        /// The skinned dictionary Resources/{dictionaryName}_{skin}.xaml of the named assembly; when
        /// it cannot be loaded, null if nullOnError, else the error is thrown.
        /// </summary>
        public static ResourceDictionary GetDictionary(SkinType skin, string assemblyName, string dictionaryName, bool nullOnError)
        {
            try
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                dictionary.Source = new Uri(string.Format("pack://application:,,,/{0};component/Resources/{1}_{2}.xaml", assemblyName, dictionaryName, skin), UriKind.Absolute);
                return dictionary;
            }
            catch (Exception) when (nullOnError)
            {
                return null;
            }
        }

        /// <summary>
        /// The dictionary at path inside the named assembly (e.g. "ImageResources/pens.xaml"),
        /// without a skin.
        /// </summary>
        public static ResourceDictionary GetDictionaryAbsolute(string assemblyName, string path)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri(string.Format("pack://application:,,,/{0};component/{1}", assemblyName, path), UriKind.Absolute);
            return dictionary;
        }
    }
}

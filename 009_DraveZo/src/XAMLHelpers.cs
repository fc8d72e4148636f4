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
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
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
    }
}

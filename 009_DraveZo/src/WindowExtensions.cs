using System;
using System.Windows;

namespace DraveZo
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Merges the skinned dictionary Resources/{dictionaryName}_{skin}.xaml of the named
        /// assembly into the window's resources.
        /// </summary>
        public static void AddResourceDictionary(this Window window, string assemblyName, string dictionaryName, SkinType skin)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri(string.Format("/{0};component/Resources/{1}_{2}.xaml", assemblyName, dictionaryName, skin), UriKind.Relative);
            window.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}

// Stand-in for SharedBase.Translation of the maker's SharedBase library: no string tables, the key is the text;
// the language is the current UI culture.
using System.Globalization;

namespace SharedBase
{
    public static class Translation
    {
        public static string GetTranslatedString(string text)
        {
            return text;
        }

        public static string GetCurrentLanguageCode()
        {
            return CultureInfo.CurrentUICulture.Name;
        }
    }
}

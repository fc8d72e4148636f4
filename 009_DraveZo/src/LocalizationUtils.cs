using System.Globalization;
using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// Facts about the user-interface language: its code, whether it reads right to left and the
    /// font East Asian languages need.
    /// </summary>
    public class LocalizationUtils
    {
        public const string STR_CHINESE_TRADITIONAL_CODE = "zh-TW";
        public const string STR_CHINESE_SIMPLIFIED_CODE = "zh-CN";
        public const string STR_JAPANESE_CODE = "ja-JP";
        public const string STR_KOREAN_CODE = "ko-KR";

        private static LocalizationUtils _instance;

        public static LocalizationUtils GetInstance()
        {
            if (_instance == null)
                _instance = new LocalizationUtils();
            return _instance;
        }

        /// <summary>
        /// The UI culture's name, e.g. "en-US".
        /// </summary>
        public string GetLocale()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        public bool CheckLangRtoL()
        {
            return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
        }

        public bool IsChineseLang()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh";
        }

        /// <summary>
        /// The font for Chinese, Japanese or Korean (the modern UI font, or the classic one when
        /// uiFont is false); null for other languages, which keep the inherited font.
        /// </summary>
        public FontFamily GetProperFontFamily(bool uiFont = true)
        {
            switch (GetLocale())
            {
                case STR_CHINESE_TRADITIONAL_CODE:
                    return new FontFamily(uiFont ? "Microsoft JhengHei" : "MingLiU");
                case STR_CHINESE_SIMPLIFIED_CODE:
                    return new FontFamily(uiFont ? "Microsoft YaHei" : "SimSun");
                case STR_JAPANESE_CODE:
                    return new FontFamily(uiFont ? "Meiryo" : "MS Gothic");
                case STR_KOREAN_CODE:
                    return new FontFamily(uiFont ? "Malgun Gothic" : "Gulim");
            }
            return null;
        }

        /// <summary>The UI language's two-letter ISO code, e.g. "en".</summary>
        public string GetISO_2Letter()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}

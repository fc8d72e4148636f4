/*
 * Represents one news item as deserialized from JSON, plus the IsNew and Displayed flags, which
 * come from the ArticleStatus file rather than the feed. platforms and products map names to
 * VersionRange for ArticleFilter. text maps language codes to localized summaries, and
 * SummaryTitle and SummaryText take the one matching the UI language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedBase;

namespace WhatsNew.win.Data
{
    public class NewsArticle : ObservableObject
    {
        bool _isNew;
        bool _displayed;

        public NewsArticle()
        {
            // With empty dictionaries, an article whose JSON omits platforms or products is
            // rejected by ArticleFilter.Pass for a missing key instead of hitting null.
            platforms = new Dictionary<string, VersionRange>();
            products = new Dictionary<string, VersionRange>();
        }

        public Guid id { get; set; }
        public DateTime publishDate { get; set; }
        public string priority { get; set; }
        public IDictionary<string, VersionRange> platforms { get; set; }
        public IDictionary<string, VersionRange> products { get; set; }
        public string[] subscription { get; set; }
        public string url { get; set; }
        public string img { get; set; }
        public IDictionary<string, ArticleSummary> text { get; set; }

        public string SummaryTitle
        {
            get
            {
                var lang = GetCurrentLanguage();
                text.TryGetValue(lang, out ArticleSummary summary);

                // If even the chosen code is absent, the fallback is whichever summary the
                // dictionary enumerates first, so text is expected to hold at least one entry.
                if (summary == null)
                {
                    summary = text.FirstOrDefault().Value;
                }
                return summary.title;
            }
        }

        /// <summary>
        /// Get the current UI locale with a prior valid option
        /// </summary>
        /// <returns></returns>
        private string GetCurrentLanguage()
        {
            // Tries the exact UI code, then the part before the first '-' or '_', then "en". With
            // "fr-CA" and only "fr" present it returns "fr". With neither present it returns "en"
            // even when text lacks "en", leaving the callers' fallback to pick a summary.
            var uiLang = Translation.GetCurrentLanguageCode();
            if (text.TryGetValue(uiLang, out ArticleSummary _))
            {
                // Ex: fr-CH, fr-CH
                return uiLang;
            }

            var languageComponents = uiLang.Split(new char[] {'-', '_'});
            if (text.TryGetValue(languageComponents[0], out _))
            {
                // Ex: fr-CA, fr
                return languageComponents[0];
            }

            return "en";
        }

        public string SummaryText
        {
            get
            {
                var lang = GetCurrentLanguage();
                text.TryGetValue(lang, out ArticleSummary summary);

                if (summary == null)
                {
                    summary = text.FirstOrDefault().Value;
                }
                return summary.body;
            }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                // Raises PropertyChanged only on a real change, so reloading the same status does
                // not trigger needless binding updates.
                if (_isNew != value)
                {
                    _isNew = value;
                    OnPropertyChanged(nameof(IsNew));
                }
            }
        }

        public bool Displayed
        {
            get { return _displayed; }
            set
            {
                if (_displayed != value)
                {
                    _displayed = value;
                    OnPropertyChanged(nameof(Displayed));
                }
            }
        }
    }
}

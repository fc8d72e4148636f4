/*
 * Runs the feed's data classes without a window: the article filter against a version stored in
 * the machine registry, range matching, summary language fallback, ArticleStatus persistence and
 * the date converter. Articles are built by deserializing JSON snippets through Article. Registry
 * and culture changes are undone in finally blocks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using WhatsNew.win.Data;
using WhatsNew.win.Data.JSConverter;
using Xunit;

namespace Tests.WhatsNewWindow
{
    /// <summary>
    /// The feed's plain-logic classes: article filter and version ranges, language choice, read status and the
    /// JSON converters (News itself makes a WPF bitmap and cannot load under Mono).
    /// </summary>
    public sealed class WhatsNewDataTests
    {
        /// <summary>
        /// This machine key holds the product version the filter test sets.
        /// </summary>
        private const string InstallInfo = @"SOFTWARE\WOW6432Node\Fabrikam Labs\Notebook Software\Install Information";

        [Fact]
        public void FilterNeedsWinAndNotebookRangesHoldingTheCurrentVersions()
        {
            // Found before anything is written, so finally knows which keys the test itself
            // created.
            string missing = FirstMissingKey(InstallInfo);
            // Null when either the value or the key is absent.
            object old = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + InstallInfo, "Notebook Version", null);
            try
            {
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + InstallInfo, "Notebook Version", "21.1.0");
                var filter = new ArticleFilter();

                // The notebook range 21.1 to 21.1.0 includes the stored 21.1.0 at both ends.
                Assert.True(filter.Pass(Article(@"{""platforms"":{""win"":{""min"":""1.0"",""max"":""0.0""}},""products"":{""notebook"":{""min"":""21.1"",""max"":""21.1.0""}}}")));
                // The minimum 21.2 is above the stored version.
                Assert.False(filter.Pass(Article(@"{""platforms"":{""win"":{""min"":""1.0"",""max"":""0.0""}},""products"":{""notebook"":{""min"":""21.2"",""max"":""0.0""}}}")));
                // The maximum 21.0.9 is below it.
                Assert.False(filter.Pass(Article(@"{""platforms"":{""win"":{""min"":""1.0"",""max"":""0.0""}},""products"":{""notebook"":{""min"":""20.0"",""max"":""21.0.9""}}}")));
                // An article that names only another product fails.
                Assert.False(filter.Pass(Article(@"{""platforms"":{""win"":{""min"":""1.0"",""max"":""0.0""}},""products"":{""express"":{""min"":""0.0"",""max"":""0.0""}}}")));
                // So does one with no platforms entry, even though its product range is open.
                Assert.False(filter.Pass(Article(@"{""products"":{""notebook"":{""min"":""0.0"",""max"":""0.0""}}}")));
            }
            finally
            {
                // There are three ways back: delete from the first key the test created, put back
                // the earlier value, or remove a value written into an existing key.
                if (missing != null)
                    Registry.LocalMachine.DeleteSubKeyTree(missing, false);
                else if (old != null)
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + InstallInfo, "Notebook Version", old);
                else
                    using (var key = Registry.LocalMachine.OpenSubKey(InstallInfo, true))
                        key.DeleteValue("Notebook Version", false);
            }
        }

        [Fact]
        public void RangeWithoutMaxHasNoUpperBound()
        {
            // This range has no max field.
            var range = Article(@"{""products"":{""notebook"":{""min"":""20.0""}}}").products["notebook"];

            Assert.True(range.Matches(new Version(99, 0)));
            Assert.False(range.Matches(new Version(19, 9)));
        }

        [Fact]
        public void SummaryTakesExactThenBaseLanguageThenEnglishThenFirstEntry()
        {
            // Has entries for the exact language, the base language and English; only fr carries a
            // body.
            var article = Article(@"{""text"":{""fr-CH"":{""title"":""CH""},""fr"":{""title"":""FR"",""body"":""corps""},""en"":{""title"":""EN""}}}");
            var firstOnly = Article(@"{""text"":{""de"":{""title"":""DE""}}}");
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CH");
                Assert.Equal("CH", article.SummaryTitle);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
                // fr-CA has no entry, so its base language fr is used.
                Assert.Equal("FR", article.SummaryTitle);
                // The body text follows the same fallback as the title.
                Assert.Equal("corps", article.SummaryText);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("it-IT");
                // Neither it-IT nor it is listed, so English is taken.
                Assert.Equal("EN", article.SummaryTitle);
                // With no English entry either, the only entry is used.
                Assert.Equal("DE", firstOnly.SummaryTitle);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void ReadStatusSurvivesSaveAndLoad()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "ArticleStatus.xml");
                Guid seen = Guid.NewGuid(), shown = Guid.NewGuid(), unknown = Guid.NewGuid();
                var status = new ArticleStatus();
                // Here the second argument matches IsNewArticle afterwards and the third matches
                // IsDisplayedArticle.
                status.AddReadArticle(seen, false, true);
                status.AddReadArticle(shown, true, true);
                status.Save(path);

                var loaded = ArticleStatus.Load(path);
                Assert.False(loaded.IsNewArticle(seen));
                Assert.True(loaded.IsDisplayedArticle(seen));
                Assert.True(loaded.IsNewArticle(shown));
                Assert.True(loaded.IsDisplayedArticle(shown));
                // An id that was never added reads as new and not displayed.
                Assert.True(loaded.IsNewArticle(unknown));
                Assert.False(loaded.IsDisplayedArticle(unknown));

                // A missing file loads as an empty status instead of failing.
                var none = ArticleStatus.Load(Path.Combine(dir, "absent.xml"));
                Assert.True(none.IsNewArticle(seen));
                Assert.False(none.IsDisplayedArticle(seen));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DateConverterReadsTheTicksItWrites()
        {
            var date = new DateTime(2021, 5, 1, 8, 30, 0);
            // The date is written by the converter as the value of publishDate and read back with
            // the same converter.
            string json = @"{""publishDate"":" + JsonConvert.SerializeObject(date, DateConverter()) + "}";

            Assert.Equal(date, JsonConvert.DeserializeObject<NewsArticle>(json, DateConverter()).publishDate);
        }

        // DateConverter is internal; the feed loaders that use it also build News, which needs WPF.
        private static JsonConverter DateConverter()
        {
            // Looked up by name in the assembly that holds VersionConverter; the true argument
            // allows a non-public constructor.
            var type = typeof(VersionConverter).Assembly.GetType("WhatsNew.win.Data.JSConverter.DateConverter");
            return (JsonConverter)Activator.CreateInstance(type, true);
        }

        private static NewsArticle Article(string json)
        {
            return JsonConvert.DeserializeObject<NewsArticle>(json, new VersionConverter());
        }

        // Starts below SOFTWARE, which other tests may be using at the same time.
        private static string FirstMissingKey(string path)
        {
            // The first part is SOFTWARE, so i starts at 2 and the first key checked is
            // SOFTWARE\WOW6432Node.
            string[] parts = path.Split('\\');
            for (int i = 2; i <= parts.Length; i++)
            {
                string sub = string.Join("\\", parts, 0, i);
                using (var key = Registry.LocalMachine.OpenSubKey(sub))
                    if (key == null)
                        return sub;
            }
            // Every key on the path exists.
            return null;
        }
    }
}

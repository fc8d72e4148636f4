/*
 * Serves two roles. It is the root object deserialized from the news JSON and holds the article
 * array. It is also the dialog's view model: SummaryTitle, SummaryText, ArticleUrl and
 * ArticleImage hold the selected article's data and raise change notifications for binding. It
 * copies each article's new and displayed flags in from and out to the ArticleStatus file by id.
 * HasImportantContent runs the dialog's load, filter and status steps without showing anything.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using WhatsNew.win.Data.JSConverter;

namespace WhatsNew.win.Data
{
    public class News : SharedBase.ObservableObject
    {
        private bool _learnMoreAvailable;
        private string _title;
        private string _text;
        private string _articleUrl;
        private string _imageUrl;
        private System.Windows.Media.ImageSource _articleImage;

        public News()
        {
            // Starts with an empty 8x8 bitmap so the image binding has a source before any article
            // image is chosen.
            var bmp = new System.Windows.Media.Imaging.WriteableBitmap(8, 8, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            ArticleImage = bmp;
        }

        public NewsArticle[] news { get; set; }

        public static News LoadFromJson(string str)
        {
            var converters = new JsonConverter[] { new VersionConverter(), new DateConverter() };
            return JsonConvert.DeserializeObject<News>(str, converters);
        }

        public string WhatsNewIn
        {
            get
            {
                return SharedBase.Translation.GetTranslatedString("What's new in SMART Notebook");
            }
        }

        public string LearnMoreText
        {
            get
            {
                // Empty when there are no articles, including when news is null, since the
                // null-conditional comparison is then false.
                return news?.Length > 0 ? SharedBase.Translation.GetTranslatedString("Learn more") : string.Empty;
            }
        }

        public bool LearnMoreAvailable
        {
            get { return _learnMoreAvailable; }
            set
            {
                _learnMoreAvailable = value;
                OnPropertyChanged(nameof(LearnMoreAvailable));
            }
        }

        public string SummaryTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(SummaryTitle));
            }
        }

        public string SummaryText
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged(nameof(SummaryText));
            }
        }

        public string ArticleUrl
        {
            get { return _articleUrl; }
            set
            {
                _articleUrl = value;
                // Setting the URL also sets LearnMoreAvailable, so an article without a url
                // disables the link.
                LearnMoreAvailable = !String.IsNullOrEmpty(value);
                OnPropertyChanged(nameof(ArticleUrl));
            }
        }

        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                _imageUrl = value;
                // ImageUrl raises no change notification itself; the visible effect comes through
                // ArticleImage, which DownloadImage sets.
                DownloadImage(ImageUrl);
            }
        }

        private void DownloadImage(string imageUrl)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                ArticleImage = null;
                return;
            }
            // These ServicePointManager settings are process-wide and affect every later HTTP
            // request in the process, not only this image.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            ArticleImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(imageUrl));
        }

        public System.Windows.Media.ImageSource ArticleImage
        {
            get { return _articleImage; }
            set
            {
                _articleImage = value;
                OnPropertyChanged(nameof(ArticleImage));
            }
        }

        public void LoadArticleStatus(string path)
        {
            var articlesStatus = ArticleStatus.Load(path);
            // Requires news to be non-null; the dialog checks this before calling.
            foreach (var article in news)
            {
                article.IsNew = articlesStatus.IsNewArticle(article.id);
                article.Displayed = articlesStatus.IsDisplayedArticle(article.id);
            }
        }

        public void SaveArticleStatus(string path)
        {
            // Builds a fresh map from the current, already filtered articles only, so status
            // entries for articles no longer listed are dropped from the file on save.
            var articlesStatus = new ArticleStatus();
            foreach (var article in news)
            {
                articlesStatus.AddReadArticle(article.id, article.IsNew, article.Displayed);
            }
            articlesStatus.Save(path);
        }

        public static bool HasImportantContent()
        {
            var newsLoader = new NewsLoader();
            News news = newsLoader.LoadJson(FileLayout.WhatsNewJsonPath);
            if (news == null)
            {
                news = newsLoader.LoadJson(FileLayout.WhatsNewJsonPath_Installed);
            }
            if (news == null)
            {
                return false;
            }
            var newsFilter = new NewsFilter();
            news.news = newsFilter.Filter(news.news);
            news.LoadArticleStatus(FileLayout.ArticleStatusPath);
            // True only when an article that passed the filter has priority "startup" and has not
            // been shown; since the dialog marks every loaded article displayed on open, this
            // stays false after one viewing until new startup articles arrive.
            return news.news.Any(a => a.priority == "startup" && !a.Displayed);
        }
    }
}

/*
 * Builds the news panel. The constructor loads the per-user JSON, or the installed copy if that
 * fails, and filters it for this machine. It then applies the stored status, marks everything
 * displayed and binds the News object as DataContext before the XAML is loaded. Selecting an
 * article copies its fields into the view model and clears its new flag. The link opens only
 * absolute http or https URLs.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using WhatsNew.win.Data;

namespace WhatsNew.win
{
    public partial class WhatsNewDlg : UserControl
    {
        private News _news;

        public WhatsNewDlg()
        {
            var loader = new NewsLoader();
            _news = loader.LoadJson(FileLayout.WhatsNewJsonPath);
            if (_news == null)
            {
                _news = loader.LoadJson(FileLayout.WhatsNewJsonPath_Installed);
            }

            if (_news?.news?.Length > 0)
            {
                var filter = new NewsFilter();
                _news.news = filter.Filter(_news.news);
            }

            if (_news?.news != null)
            {
                _news.LoadArticleStatus(FileLayout.ArticleStatusPath);
                // Must follow LoadArticleStatus, or the loaded Displayed flags would replace true;
                // saving here is what stops HasImportantContent from reporting the same articles
                // again.
                MarkAsDisplayed();
            }

            this.DataContext = _news;
            InitializeComponent();
            if (_news?.news?.Length > 0)
                NewsArticleListBox.SelectedIndex = 0;
        }

        private void MarkAsDisplayed()
        {
            foreach (var article in _news.news)
            {
                article.Displayed = true;
            }
            _news.SaveArticleStatus(FileLayout.ArticleStatusPath);    
        }

        private void NewsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && _news != null)
            {
                var article = e.AddedItems[0] as NewsArticle;
                _news.SummaryText = article.SummaryText;
                _news.SummaryTitle = article.SummaryTitle;
                _news.ArticleUrl = article.url;
                _news.ImageUrl = article.img;

                // The status file is rewritten only on an article's first selection, not on every
                // click.
                if (article.IsNew)
                {
                    article.IsNew = false;
                    _news.SaveArticleStatus(FileLayout.ArticleStatusPath);
                }
            }
        }

        private void NavigateToUrl(object sender, RoutedEventArgs e)
        {
            if (_news != null && !string.IsNullOrEmpty(_news.ArticleUrl)
                && Uri.TryCreate(_news.ArticleUrl, UriKind.Absolute, out Uri articleUri)
                && (articleUri.Scheme == Uri.UriSchemeHttp || articleUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(articleUri.AbsoluteUri);
            }
        }        
    }
}

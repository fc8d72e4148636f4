/*
 * Keeps only the articles applicable to this machine, in their original order; one ArticleFilter
 * per call means the OS and registry versions are read once per Filter call.
 */
using System.Collections.Generic;

namespace WhatsNew.win.Data
{
    class NewsFilter
    {
        public NewsFilter()
        {

        }

        public NewsArticle[] Filter(NewsArticle[] articles)
        {
            var filters = new ArticleFilter();
            var articlesWithMatch = new List<NewsArticle>();
            foreach (var article in articles)
            {
                if (filters.Pass(article))
                {
                    articlesWithMatch.Add(article);
                }
            }
            return articlesWithMatch.ToArray();
        }
    }
}

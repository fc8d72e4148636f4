/*
 * Holds one language's title and body for an article, keyed by language code.
 */
namespace WhatsNew.win.Data
{
    public class ArticleSummary
    {
        public string title { get; set; }
        public string body { get; set; }
    }
}

namespace libPageSorter2Bridge
{
    /// <summary>
    /// Gives the native host access to the "what's new" window.
    /// </summary>
    public static class WhatsNewWrapper
    {
        public static void Create()
        {
            // Static entry points keep no state of their own; all window state lives behind
            // WhatsNewWnd.
            WhatsNew.win.WhatsNewWnd.Create();
        }

        public static void UpdateContent()
        {
            WhatsNew.win.WhatsNewWnd.UpdateContent();
        }

        public static bool HasImportantContent()
        {
            return WhatsNew.win.Data.News.HasImportantContent();
        }
    }
}

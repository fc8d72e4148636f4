/*
 * Hosts the panel in a modal window with a translated title and runs the background content
 * refresh; Create returns only after the window closes.
 */
using SharedBase;
using System;
using System.Windows;
using WhatsNew.win.Data;

namespace WhatsNew.win
{
    public partial class WhatsNewWnd : Window
    {
        public WhatsNewWnd()
        {
            InitializeComponent();
            Title = Translation.GetTranslatedString("Help > What's new");
        }

        public static WhatsNewWnd Create()
        {
            var dlg = new WhatsNewWnd();
            dlg.ShowDialog();
            return dlg;
        }

        public static async System.Threading.Tasks.Task UpdateContent()
        {
            // Any failure, such as no network, a registry error or an unparsable stored date, is
            // traced and swallowed so the awaited task completes normally.
            try
            {
                using (var updater = new ContentUpdater())
                {
                    if (updater.ShouldLoadNewContent())
                    {
                        string json = await updater.QueryContent();
                        updater.SaveContent(json);
                    }
                }
            }
            catch (Exception e)
            {
                var msg = string.Format(Translation.GetTranslatedString("WhatsNewWnd::UpdateContent exception {0}."), e.Message);
                PathRouting.Trace(msg);
            }
        }
    }
}

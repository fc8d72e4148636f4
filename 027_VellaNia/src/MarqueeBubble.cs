using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DraveZo;
using VellaNia.Events;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for MarqueeBubble.xaml
    /// </summary>
    public partial class MarqueeBubble : Window
    {
        private Rect parentRect;
        internal event MarqueeCancelledHandler MarqueeModeCancelled;

        #region Construction
        public MarqueeBubble(Rect parentRect)
        {
            // The skin dictionary is merged before InitializeComponent so the XAML can resolve its
            // resources.
            this.AddResourceDictionary("VellaNia", "Bubble", SkinType.Green);
            this.InitializeComponent();
            // A null font leaves the window's inherited font in place.
            FontFamily newFont = LocalizationUtils.GetInstance().GetProperFontFamily(false);
            if (newFont != null)
            {
                this.FontFamily = newFont;
            }
            // The rectangle is stored here and used only once the window has loaded and its size
            // is final.
            this.parentRect = parentRect;
            this.TranslateContents();
        }

        /// <summary>
        /// Translate the contents based on local culture
        /// </summary>
        private void TranslateContents()
        {
            this.textPrompt.Text = StringConstants.STR_MARQUEE_PROMPT;
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                this.textPrompt.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.textPrompt.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }
        #endregion

        #region Eventhandlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the bubble on the parent rectangle; a 1000 wide parent at left 0 with a 300
            // wide bubble gives Left 350.
            this.Left = parentRect.Left + ((parentRect.Width / 2) - (this.Width / 2));
            this.Top = parentRect.Top + ((parentRect.Height / 2) - (this.Height / 2));
        }

        /// <summary>
        /// Close 'x' image mouse down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Listeners are told the selection mode was cancelled before the bubble closes, while
            // it is still open.
            if (MarqueeModeCancelled != null)
            {
                MarqueeModeCancelled(this, EventArgs.Empty);
            }
            this.Close();
        }
        #endregion
    }
}

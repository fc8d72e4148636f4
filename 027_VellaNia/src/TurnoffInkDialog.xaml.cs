using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using DraveZo;
using VellaNia.Events;

namespace VellaNia
{
    /// <summary>
    /// Chooses the text for the close button. The result depends on whether the installed Segoe UI
    /// Symbol font has the private-use glyph U+E0A4.
    /// </summary>
    public class XButtonLabelConverter : IValueConverter
    {
        private const string DEFAULT_SEGUISYM_FILENAME = "seguisym.ttf"; // Windows 7 or later
        private const string DEFAULT_FONTPATH = @"C:\WINDOWS\Fonts";

        /// <summary>
        /// Holds the cached result for the whole process. Null means unknown. It stays null if the
        /// font file is missing or can't be read, so the check runs again on every later call.
        /// </summary>
        private static bool? SegoeUISymbolFound = null;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            // This check-then-set on a static field has no lock, so two threads may both run the
            // probe. Each writes the same result.
            if (SegoeUISymbolFound == null) {
            var seguiSymbolPath = GetSegoeUISymbolPath();
            if (System.IO.File.Exists(seguiSymbolPath))
            {
                try
                {
                    GlyphTypeface gtf = new GlyphTypeface(new Uri(seguiSymbolPath));
                    // check if GlyphTypeface supports x
                    var cmap = gtf.CharacterToGlyphMap;
                    const int SEGUI_GLYPH_X = 0xe0a4;
                    // The glyph map is keyed by code point, so this tests the same character that
                    // is returned below.
                    SegoeUISymbolFound = cmap.ContainsKey(SEGUI_GLYPH_X);
                }
                catch (Exception)
                {

                }
            } // Used to chose what X to display based on fonts available.
            }
            if (SegoeUISymbolFound == true)
            {
                // This string holds the same code point tested in the map above, so the glyph is
                // known to exist in the font.
                return "\uE0A4";
            }
            else if (SegoeUISymbolFound == false)
            {
                // The font file was read but lacks the glyph, so a common Unicode cross is used
                // instead.
                return "✖";
            }

            // Reached only when the font could not be checked. The button's family list includes
            // Wingdings 2 as a fallback, and this character relies on that font to draw.
            return "Ñ";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding is one-way only, so nothing is converted back.
            return null;
        }

        public string GetSegoeUISymbolPath()
        {
            string systemFontPath;
            try
            {
                systemFontPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            }
            catch (Exception)
            {
                systemFontPath = DEFAULT_FONTPATH; // Should never fail.
            }

            string seguiSymbolFilename;
            try
            {
                // RegistryView.Default follows the bitness of the process. A 32-bit process on a
                // 64-bit system reads the redirected view.
                using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default))
                using (var key = baseKey.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Fonts"))
                {
                    // If the subkey is missing, OpenSubKey returns null and this line throws a
                    // NullReferenceException. The catch turns that into the default file name.
                    var fileNameHack = key.GetValue("Segoe UI Symbol (TrueType)"); // Registry Path , handle exceptions.
                    if (fileNameHack != null && fileNameHack is string)
                    {
                        seguiSymbolFilename = (string)fileNameHack;
                    }
                    else
                    {
                        seguiSymbolFilename = DEFAULT_SEGUISYM_FILENAME;
                    }
                }
            }
            catch (Exception)
            {
                seguiSymbolFilename = DEFAULT_SEGUISYM_FILENAME;
            }

            // The registry value is normally a bare file name relative to the Fonts folder.
            // Example: C:\Windows\Fonts plus seguisym.ttf gives C:\Windows\Fonts\seguisym.ttf.
            return systemFontPath + System.IO.Path.DirectorySeparatorChar + seguiSymbolFilename;
        }
    }

    /// <summary>
    /// Interaction logic for TurnoffInkDialog.xaml
    /// </summary>
    public partial class TurnoffInkDialog : UserControl
    {

        /// <summary>
        /// Carries false for the current window only and true for the whole application. The exit
        /// button also sends true, but with ExitBtn as the sender, so handlers must check the
        /// sender to tell exit apart from turning off the application.
        /// </summary>
        public event TurnOffInkRequestHandler TurnOffWindowNotified;

        /// <summary>
        /// An instantiated ESC command, not associated with any control.  Is used
        /// in a commandBinding for one that is.
        /// </summary>
        public static RoutedCommand ESCCommand = new RoutedCommand();

        static TurnoffInkDialog()
        {
            // Escape is registered once for the type, in the static constructor, so every instance
            // shares the same gesture.
            ESCCommand.InputGestures.Add(new KeyGesture(Key.Escape));
        }

        /// <summary>
        /// Initializes a new instance of the TurnoffInkDialog class.
        /// </summary>
        public TurnoffInkDialog()
        {
            this.InitializeComponent();
            this.TranslateContents();
            this.ExitBtn.Click += new RoutedEventHandler(this.ExitBtn_Click);
            
            this.WindowOffBtn.Click += new System.Windows.RoutedEventHandler(this.WindowOffBtn_Click);
            this.AppOffBtn.Click += new System.Windows.RoutedEventHandler(this.AppOffBtn_Click);
        }

        private void TranslateContents()
        {
            this.Turnofftitle.Text = StringConstants.STR_DISABLEINK;
            this.WindowOffLabel.Text = StringConstants.STR_TURNOFFINK_DIALOGBOX_BUTTON1_LABEL;
            // Corporate installs get different label text here, and the block at the end of this
            // method also hides the whole application-off row.
            this.AppOffLabel.Text = (SettingsHelper.IsCorporateInstall())? StringConstants.STR_TURNOFFINK_DIALOGBOX_BUTTON2_LABEL_CORP : StringConstants.STR_TURNOFFINK_DIALOGBOX_BUTTON2_LABEL;
            this.WindowOffBtnText.Text = StringConstants.STR_TURNOFFINK_DIALOGBOX_BUTTON1_TEXT;
            this.AppOffBtnText.Text = StringConstants.STR_TURNOFFINK_DIALOGBOX_BUTTON2_TEXT;

            if (LocalizationUtils.GetInstance().CheckLangRtoL() == true)
            {
                this.WindowOffLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.AppOffLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.WindowOffLabel.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.AppOffLabel.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            if (SettingsHelper.IsCorporateInstall())
            {
                // Chained assignment: all three elements are collapsed, so the row takes no space
                // in its Auto-height row.
                this.AppOffBtn.Visibility = this.AppOffBtnText.Visibility = this.AppOffLabel.Visibility = Visibility.Collapsed;
            }
        }

        public void SetFocus()
        {
            this.WindowOffBtn.Focus();
        }

        /// <summary>
        /// Updates the size of the component using the display utils.
        /// </summary>
        /// <param name="dispUtils">Display utils.</param>
        /// <param name="size">Size of the toolbar.</param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double spaceWidth = (double)dispUtils.GetResource(size, "doubleLeftSpaceCol");
            this.leftSpaceCol.Width = new GridLength(spaceWidth);

            spaceWidth = (double)dispUtils.GetResource(size, "doubleMiddleSpaceCol");
            this.middleSpaceCol.Width = new GridLength(spaceWidth);

            spaceWidth = (double)dispUtils.GetResource(size, "doubleBtnLabelCol");
            this.btnLabelCol.Width = new GridLength(spaceWidth);

            spaceWidth = (double)dispUtils.GetResource(size, "doubleExitCol");
            this.exitCol.Width = new GridLength(spaceWidth);

            spaceWidth = (double)dispUtils.GetResource(size, "doubleRightSpaceCol");
            this.rightSpaceCol.Width = new GridLength(spaceWidth);

            double spaceHeight = (double)dispUtils.GetResource(size, "doubleTopSpaceRow");
            this.topSpaceRow.Height = new GridLength(spaceHeight);

            spaceHeight = (double)dispUtils.GetResource(size, "doubleCenterSpaceRow");
            this.centerSpaceRow.Height = new GridLength(spaceHeight);

            spaceHeight = (double)dispUtils.GetResource(size, "doubleBottomSpaceRow");
            this.bottomSpaceRow.Height = new GridLength(spaceHeight);

            //Update style of border
            this.HighlightBorder.Style = (Style)dispUtils.GetResource(size, "TurnOffWindowBorderStyle");
            this.LineSeparator.BorderBrush = (SolidColorBrush)dispUtils.GetResource(size, "SolidGreyBrush");

            //Update title styles
            this.Turnofftitle.Style = (Style)dispUtils.GetResource(size, "OffWindowTitleStyle");

            //Update button styles
            this.WindowOffBtn.Style = (Style)dispUtils.GetResource(size, "BlueButtonStyle");
            this.WindowOffBtnText.Style = (Style)dispUtils.GetResource(size, "ActiveButtonTextStyle");
            this.AppOffBtn.Style = (Style)dispUtils.GetResource(size, "GreyButtonStyle");
            this.AppOffBtnText.Style = (Style)dispUtils.GetResource(size, "NormalButtonTextStyle");

            //Update label styles
            this.WindowOffLabel.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");
            this.AppOffLabel.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");

            double pushPinSize = (double)dispUtils.GetResource(size, "doublePushPinImageSize");
            this.ExitBtn.Style = (Style)dispUtils.GetResource(size, "XButtonStyle");
            // The family list falls back to Wingdings 2 when Segoe UI Symbol is missing. This
            // pairs with the converter's last-resort character.
            this.ExitBtn.FontFamily = (FontFamily)new System.Windows.Media.FontFamily("Segoe UI Symbol, Wingdings 2");
            this.ExitBtn.FontSize = (double)dispUtils.GetResource(size, "pensPanelCloseButtonFontSize");
            // The close button is square, and it reuses the push-pin image size.
            this.ExitBtn.Width = pushPinSize;
            this.ExitBtn.Height = pushPinSize;
        }

        void WindowOffBtn_Click(object sender, EventArgs args)
        {
            if (this.TurnOffWindowNotified != null)
            {
                this.TurnOffWindowNotified(this, new TurnOffInkRequestEventArgs(false));
            }
        }

        void AppOffBtn_Click(object sender, EventArgs args)
        {
            if (this.TurnOffWindowNotified != null)
            {
                this.TurnOffWindowNotified(this, new TurnOffInkRequestEventArgs(true));
            }
        }

        public void CloseControl()
        {
            this.WindowOffBtn.Click -= new System.Windows.RoutedEventHandler(this.WindowOffBtn_Click);
            // ExitBtn's handler is not removed here, so exit clicks still raise the event after
            // CloseControl.
            this.AppOffBtn.Click -= new System.Windows.RoutedEventHandler(this.AppOffBtn_Click);
        }

        private void ExitBtn_Click(object sender, EventArgs args)
        {
            if (this.TurnOffWindowNotified != null)
            {
                this.TurnOffWindowNotified(ExitBtn, new TurnOffInkRequestEventArgs(true));
            }
        }

        public void Dismiss()
        {
            // Dismissing behaves like the exit button, so the event carries true with ExitBtn as
            // the sender.
            ExitBtn_Click(this, EventArgs.Empty);
        }
    }
}

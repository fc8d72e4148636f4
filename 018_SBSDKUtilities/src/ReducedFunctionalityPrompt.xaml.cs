using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using DraveZo;

namespace SBSDKUtilities
{
    /// <summary>
    /// This class creates the component used to do the "fade out" for DPI aware presentations.
    /// What we want is to let the user have a couple of seconds to read what's going on and then
    /// fade away.
    /// </summary>
    public partial class ReducedFunctionalityPrompt : Window
    {
        public enum ProblemType { Activation, ReadOnly, Final, Presentation, NoMicrosoftInk, Other };
        private bool bShouldFade;

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
        IntPtr _hwnd = IntPtr.Zero;
        public ReducedFunctionalityPrompt(ProblemType problemType)
        {
            // Only the Presentation notice fades out by itself. The others stay until OK is
            // pressed.
            bShouldFade = problemType == ProblemType.Presentation;


            ResourceDictionary dict = XAMLHelpers.GetDictionary(DraveZo.SettingsHelper.IsCorporateInstall() ? SkinType.SBSDK : SkinType.Standard, "SBSDKUtilities", "SBSDKUtilities", true);
            if (dict != null)
            {
                this.Resources.MergedDictionaries.Add(dict);
            }


            InitializeComponent();
            TranslateContents(problemType);

        }

        private void TranslateContents(ProblemType problemType)
        {
            FlowDirection flowDirection = LocalizationUtils.GetInstance().CheckLangRtoL() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            FlowDirection = flowDirection;

            // Other is used when problemType matches none of the cases below.
            String message = StringConstants.STR_OFFICE_RF_OTHER;

            switch (problemType)
            {
                case ProblemType.Activation:
                    message = StringConstants.STR_OFFICE_RF_ACTIVATION;
                    break;

                case ProblemType.Final:
                    message = StringConstants.STR_OFFICE_RF_FINAL;
                    break;

                case ProblemType.ReadOnly:
                    message = StringConstants.STR_OFFICE_RF_READONLY;
                    break;
                case ProblemType.Presentation:
                    message = StringConstants.STR_OFFICE_PRES_RF;
                    break;
                case ProblemType.NoMicrosoftInk:
                    message = StringConstants.STR_OFFICE_RF_NOMSINK;
                    break;
            }

            textMsg.Text = message;
            okButton.Content = StringConstants.STR_OK;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _hwnd = IntPtr.Zero;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bShouldFade)
            { // start the fade.
                // _hwnd is non-zero only while a fading notice is on screen. It is cleared on
                // close, so a zero Handle means no fade is in progress.
                _hwnd = (new WindowInteropHelper(this)).Handle;
                this.Closed += (s, args) => _hwnd = IntPtr.Zero;
                // The notice stays fully visible for 5 seconds, then fades to transparent over 1
                // second and closes when the fade completes.
                DoubleAnimation fadeAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1)));
                fadeAnimation.BeginTime = TimeSpan.FromSeconds(5);
                fadeAnimation.Completed+=new EventHandler(opacityAnimation_Completed);
                this.BeginAnimation(OpacityProperty, fadeAnimation);
            }
        }
        private void opacityAnimation_Completed(object sender, EventArgs e)
        {
            _hwnd = IntPtr.Zero;
            Close();
        }
    }
}

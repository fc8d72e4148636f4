using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DraveZo;
using VellaNia.Events;
using System.Windows.Interop;
using VelleVioWindowTracker;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for TurnoffConfirmDialog.xaml
    /// </summary>
    public partial class TurnoffConfirmDialog : UserControl
    {
        /// <summary>
        /// Raised with false when the user cancels or the dialog is dismissed, and with true when
        /// the user confirms turning ink off.
        /// </summary>
        public event TurnOffInkRequestHandler TurnOffConfirmNotified;

        public TurnoffConfirmDialog()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because it writes to the named elements that
            // InitializeComponent creates.
            this.TranslateContents();
            this.CancelBtn.Click += new RoutedEventHandler(this.CancelBtn_Click);
            this.ConfirmBtn.Click += new RoutedEventHandler(this.ConfirmBtn_Click);
        }

        private void TranslateContents()
        {
            this.ConfirmTitle.Text = StringConstants.STR_SMART_INK;
            this.FirstMessageTxt.Text = StringConstants.STR_TURNOFFINK_CONFIRMBOX_MESSAGE1;
            this.SecondMessageTxt.Text = StringConstants.STR_TURNOFFINK_CONFIRMBOX_MESSAGE2;
            this.CancelBtnText.Text = StringConstants.STR_CANCEL;
            this.ConfirmBtnText.Text = StringConstants.STR_TURNOFFINK_CONFIRMBOX_BUTTON_TEXT;

            // Both branches set FlowDirection explicitly, so each message and button text always
            // has a known direction whatever it inherits. The title is left to inherit its
            // direction.
            if (LocalizationUtils.GetInstance().CheckLangRtoL() == true)
            {
                this.FirstMessageTxt.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.SecondMessageTxt.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.CancelBtnText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.ConfirmBtnText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FirstMessageTxt.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.SecondMessageTxt.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.CancelBtnText.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.ConfirmBtnText.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Updates the size of the component using the display utils.
        /// </summary>
        /// <param name="dispUtils">Display utils.</param>
        /// <param name="size">Size of the toolbar.</param>
        /// 
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Each value is unboxed with a cast, so every resource key must exist for the given
            // size and hold a double. Otherwise the cast throws.
            this.Width = (double)dispUtils.GetResource(size, "doubleConfirmDialogWidth");

            // The same spacing value is used for the left, between and right columns, so the
            // buttons sit at equal gaps from each other and from the edges.
            double spaceWidth = (double)dispUtils.GetResource(size, "doubleLeftSpaceCol");
            this.leftSpaceCol.Width = new GridLength(spaceWidth);
            this.BetweenSpaceCol.Width = new GridLength(spaceWidth);
            this.rightSpaceCol.Width = new GridLength(spaceWidth);

            double spaceHeight = (double)dispUtils.GetResource(size, "doubleConfirmTopSpaceRow");
            this.topSpaceRow.Height = new GridLength(spaceHeight);
            spaceHeight = (double)dispUtils.GetResource(size, "doubleConfirmFirstSpaceRow");
            this.firstSpaceRow.Height = new GridLength(spaceHeight);
            spaceHeight = (double)dispUtils.GetResource(size, "doubleConfirmSecondSpaceRow");
            this.secondSpaceRow.Height = new GridLength(spaceHeight);
            spaceHeight = (double)dispUtils.GetResource(size, "doubleConfirmBottomSpaceRow");
            this.bottomSpaceRow.Height = new GridLength(spaceHeight);

            //Update style of border
            this.HighlightBorder.Style = (Style)dispUtils.GetResource(size, "TurnOffWindowBorderStyle");
            this.LineSeparator.BorderBrush = (SolidColorBrush)dispUtils.GetResource(size, "SolidGreyBrush");

            //Update title styles
            this.ConfirmTitle.Style = (Style)dispUtils.GetResource(size, "ConfirmWindowTitleStyle");
            this.FirstMessageTxt.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");
            this.SecondMessageTxt.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");

            //Update button styles
            this.ConfirmBtn.Style = (Style)dispUtils.GetResource(size, "BlueButtonStyle");
            this.ConfirmBtnText.Style = (Style)dispUtils.GetResource(size, "ActiveButtonTextStyle");
            this.CancelBtn.Style = (Style)dispUtils.GetResource(size, "GreyButtonStyle");
            this.CancelBtnText.Style = (Style)dispUtils.GetResource(size, "NormalButtonTextStyle");
        }

        public void SetFocus()
        {
            // Confirm gets the initial focus, so pressing Enter or Space right away confirms
            // turning ink off.
            this.ConfirmBtn.Focus();
        }

        void CancelBtn_Click(object sender, EventArgs args)
        {
            // With no subscriber the click does nothing, and the dialog stays open.
            if (this.TurnOffConfirmNotified != null)
            {
                this.TurnOffConfirmNotified(this, new TurnOffInkRequestEventArgs(false));
            }
        }

        void ConfirmBtn_Click(object sender, EventArgs args)
        {
            if (this.TurnOffConfirmNotified != null)
            {
                this.TurnOffConfirmNotified(this, new TurnOffInkRequestEventArgs(true));
            }
        }

        public void CloseControl()
        {
            // A new delegate over the same instance method compares equal, so this removes the
            // handlers added in the constructor. Clicks after this raise nothing.
            this.CancelBtn.Click -= new RoutedEventHandler(this.CancelBtn_Click);
            this.ConfirmBtn.Click -= new RoutedEventHandler(this.ConfirmBtn_Click);
        }

        public void Dismiss()
        {
            // Dismissing counts as a cancel, so subscribers receive false.
            CancelBtn_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// On loading the user control, 
        /// bring highlight window to front
        /// set focus on Yes(ConfirmBtn)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //bring the window above as tmp window need to be in front than towards client window
                WindowTrackerHelpers wHelpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
                // EnsureHandle creates the window handle if it does not exist yet. If the control
                // has no hosting window, GetWindow returns null and the call throws, which lands
                // in the catch below.
                wHelpers.SetAttachedWndToForegroundWindow(new WindowInteropHelper(Window.GetWindow(this)).EnsureHandle()); //EnsureHandle throws exception if hWnd= Null
            }
            catch (Exception)
            {
                // In release builds the failure is swallowed, and the dialog still appears without
                // being raised.
                Debug.Assert(false, "Exception while brigig confirm window to front!!!");
            }
                // Focus is set whether or not the window could be raised.
                ConfirmBtn.Focus();
        }
    }
}

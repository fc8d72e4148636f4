/*
 * Provides a toolbox panel of six round toggle buttons that each open a feature. Spotlight,
 * magnifier and screen shade are launched through ToolLaunchUtils. Screen capture, ink-to-text and
 * stamp are shown as popouts of one shared flyout control. The constructor builds the child
 * controls and relays their events. OnLoaded then connects ink-to-text to the hosting
 * ExtendedToolbarWindow, UpdateComponentSize sizes everything and caches the display settings, and
 * SetHelper passes the overlay helper down. Clicking a button checks only that button. Keyboard
 * display, wheel toggles and panel hiding clear all checks.
 */
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using DraveZo;
using SMARTInkWindowTracker;
using RalsaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for ToolboxPanel.xaml
    /// </summary>
    public partial class ToolboxPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        // Variables
        private ExtendedToolbarWindow _extendedToolbar;
        /// <summary>
        /// This field is cached by UpdateComponentSize and used when the ink-to-text button is
        /// clicked, so sizing must happen before that click.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        private InkToTextControl _inkToTextControl;
        private FlyoutWindowControl _flyoutControl;
        private StampPadControl _stampPadControl;
        private ScreenCapturePanel _capturePanel;
        /// <summary>
        /// This field stays null until SetHelper runs. Until then, the special tools are launched
        /// with a null connector.
        /// </summary>
        private IOverlayHelper _helper;

        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;
        public event MonitorTouchEventHandler MonitorTouchDown;

        public ToolboxPanel()
        {
            // InitializeComponent must run first so the named buttons and grid parts from XAML
            // exist.
            this.InitializeComponent();
            _inkToTextControl = new InkToTextControl();
            _flyoutControl = new FlyoutWindowControl();
            // Resize requests and monitor touches from the flyout are re-raised on this panel's
            // own events.
            _flyoutControl.NeedToolbarWindowResized += _flyoutControl_NeedToolbarWindowResized;
            _flyoutControl.MonitorTouchDown += _flyoutControl_MonitorTouchDown;
            _stampPadControl = new StampPadControl();
            // A resize request from the stamp pad only refreshes the popout and is not passed up
            // to the toolbar window.
            _stampPadControl.NeedPopoutWindowResized += _stampPadControl_NeedToolbarWindowResized;
            _capturePanel = new ScreenCapturePanel();
        }

        private void _flyoutControl_MonitorTouchDown(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorTouchDown != null)
                MonitorTouchDown(w, contactId, pt, size);
        }

        public StampPadControl StampControl
        {
            get
            {
                return _stampPadControl;
            }
        }

        private void _flyoutControl_NeedToolbarWindowResized(object sender, ToolbarWindowResizingEventArgs e)
        {
            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(sender, e);
            }

        }

        private void _stampPadControl_NeedToolbarWindowResized(object sender, ToolbarWindowResizingEventArgs e)
        {
            _flyoutControl.UpdatePopout();
        }

        public bool ShouldLeftAlignArrow()
        {
            return false;

        }

        /// <summary>
        /// GetRequiredSize calls UpdateLayout first so that ActualWidth and ActualHeight reflect
        /// the current content.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            UpdateLayout();

            double width = this.ActualWidth;
            double height = this.ActualHeight;

            // While a popout shows, the height grows by the popout's height divided by ScaleY,
            // minus the ink-to-text button's top offset in the panel. For example, a popout of 300
            // at ScaleY 1.5 gives 200, and with the button at y 40 the height grows by 160. The
            // offset is taken from btnInkToText no matter which popout is showing.
            if (_flyoutControl.IsPopoutShowing)
            {
                Point pt = btnInkToText.TranslatePoint(new Point(0, 0), this);
                height += (_flyoutControl.PopoutWindow.ActualHeight / _flyoutControl.PopoutWindow.ScaleY) - pt.Y;
            }

            return new Size(width, height);
        }

        public void OnLoaded(object sender, RoutedEventArgs e )
        {
            // The hosting window is assumed to be an ExtendedToolbarWindow, because the next lines
            // use it directly.
            _extendedToolbar = (Window.GetWindow(this) as ExtendedToolbarWindow);
            _inkToTextControl.toolbarWindow = _extendedToolbar;
            _inkToTextControl.KeyboardIsShown += _inkToTextControl_KeyboardIsShown;
            _inkToTextControl.TextInsertionStarted += _inkToTextControl_TextInsertionStarted;
            double heightAdjust;
            _inkToTextControl.SetWheelCenterPoint(_extendedToolbar.GetWheelCenterPointScreen(out heightAdjust));            
        }

        // if the text insertion has started, then make sure the keyboard is shown
        void _inkToTextControl_TextInsertionStarted()
        {
            // Starting text insertion is handled exactly like the keyboard appearing.
            _inkToTextControl_KeyboardIsShown();
        }

        // if the keyboard is shown, then hide the pop out
        void _inkToTextControl_KeyboardIsShown()
        {
            // The popout is closed and the selection cleared so that no toolbox button stays
            // checked behind the keyboard.
            _flyoutControl.HidePopout();
            UnselectAllButtons();
        }

        private void InitializeButton( BoardToggleButton button, string imageName, DisplayUtils dispUtils, ToolbarSize size )
        { 
            // set the image
            // First check to see if we have a small size image to load.  
            if (size == ToolbarSize.Small)
            {
                // At Small size, the "_small" brush is used only if it exists. Otherwise the
                // rectangle keeps its current fill. Other sizes use FindResource, which throws
                // when the key is missing. Each button's content must be a Rectangle.
                var brush = TryFindResource(imageName + "_small") as Brush;
                if (brush != null)
                {
                    (button.Content as Rectangle).Fill = brush;
                }
            }
            else
            {
                (button.Content as Rectangle).Fill = (System.Windows.Media.Brush)this.FindResource(imageName);
            }

            double imgSize = (double)dispUtils.GetResource(size, "doubleToolbarImageSize");
            (button.Content as Rectangle).Width = imgSize;
            (button.Content as Rectangle).Height = imgSize;

            button.Style = (Style)dispUtils.GetResource(size, "CircleButtonStyle");
            button.Background = System.Windows.Media.Brushes.Tomato;
            // Removing the handler before adding it keeps repeated UpdateComponentSize calls from
            // attaching it twice, so each click runs once.
            button.Click -= button_Click;
            button.Click += button_Click;
        }

        private async void button_Click(object sender, RoutedEventArgs e)
        {
            // Every child is treated as a BoardToggleButton: only the clicked one is checked and
            // all others are unchecked.
            foreach (var child in ToolsContainer.Children)
            {
                if (child == sender)
                {
                    (child as BoardToggleButton).IsChecked = true;
                }
                else
                {
                    (child as BoardToggleButton).IsChecked = false;
                }
            }

            if (sender == btnScreenCapture)
            {
                _flyoutControl.ShowOrHidePopout(btnScreenCapture, _capturePanel);
            }
            else if (sender == btnInkToText)
            {
                // Ink-to-text is reset and re-sized with the cached size before its popout opens.
                _inkToTextControl.ResetTIP();
                _inkToTextControl.UpdateComponentSize(_dispUtils, _size);
                _flyoutControl.ShowOrHidePopout(btnInkToText, _inkToTextControl);
                // The usage event is sent only when tracking is enabled.
                if (MixpanelUsage.MixpanelUtils.IsUsageTrackingEnabled())
                {
                    await MixpanelUsage.MixpanelUtils.GetInstance().SendToolChangeEvent("Ink To Text");
                }

            }
            else if (sender == btnStamp)
            {
                _flyoutControl.ShowOrHidePopout(btnStamp, _stampPadControl);
            }
            else if (sender == btnSpotlight)
            {
                ToolLaunchUtils.LaunchSpecialTool(this, FavoriteSpecialToolType.Spotlight,
                    _helper != null ? _helper.GetSBSDKConnector() : null);
            }
            else if (sender == btnMagnifier)
            {
                ToolLaunchUtils.LaunchSpecialTool(this, FavoriteSpecialToolType.Magnifier,
                    _helper != null ? _helper.GetSBSDKConnector() : null);
            }
            else if (sender == btnScreenShade)
            {
                ToolLaunchUtils.LaunchSpecialTool(this, FavoriteSpecialToolType.ScreenShade,
                    _helper != null ? _helper.GetSBSDKConnector() : null);
            }

        }

        #region ISizingComponent Members

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;
            // setup the margins
            double marginButtonSize = (double)dispUtils.GetResource(size, "pensPanelMarginSize");
            // One margin value sets the left, right, top, bottom and split rows, and also
            // ToolsContainer's margin further down.
            marginLeft.Width = new GridLength(marginButtonSize);
            marginRight.Width = marginLeft.Width;
            marginTop.Height = marginLeft.Width;
            marginBottom.Height = marginLeft.Width;
            splitMargin.Height = marginLeft.Width;

            InitializeButton(btnSpotlight, "toolbox_flashlight", dispUtils, size);
            InitializeButton(btnMagnifier, "toolbox_magnifier", dispUtils, size);
            InitializeButton(btnScreenShade, "toolbox_screenshade", dispUtils, size);
            InitializeButton(btnScreenCapture, "toolbox_camera", dispUtils, size);
            InitializeButton(btnInkToText, "toolbox_convert", dispUtils, size);
            InitializeButton(btnStamp, "toolbox_stamp", dispUtils, size);

            tbTitle.Style = (Style)dispUtils.GetResource(size, "PenSelectionStyle");
            // A Small toolbar in the "lt" locale gets a fixed 6pt title. In every other case,
            // ClearValue removes any local font size left by an earlier call, so the style's size
            // applies again.
            if (size == ToolbarSize.Small && LocalizationUtils.GetInstance().GetLocale() == "lt")
            {
                // FontSizeConverter turns points into device-independent units, so 6pt becomes 8.
                tbTitle.FontSize = (double)new FontSizeConverter().ConvertFrom("6pt");
            }
            else
            {
                tbTitle.ClearValue(TextBlock.FontSizeProperty);
            }
            tbTitle.Text = StringConstants.STR_TOOLBOX;
            tbTitle.Margin = (Thickness)dispUtils.GetResource(size, "pensPanelTitleMargin");

            pinControl.UpdateComponentSize(dispUtils, size);
            this.Width = (double)dispUtils.GetResource(size, "doubleWheelRowWidth");
            ToolsContainer.Margin = new Thickness(marginButtonSize);

            // The child controls are sized here as well, so the ink-to-text popout matches the
            // toolbar size.
            _inkToTextControl.UpdateComponentSize(dispUtils, size);
            _flyoutControl.UpdateComponentSize(dispUtils, size);

            // we need to hide the stamp button in some corp installs
            if (SettingsHelper.IsCorporateInstall())
            {
                // Nothing in this panel sets the stamp button back to Visible once it is
                // collapsed.
                btnStamp.Visibility = Visibility.Collapsed;
            }

        }
        #endregion

        public void WheelToggle()
        {                                    
            UnselectAllButtons();             
        }

        private void pushPinButton_Click(object sender, EventArgs e)
        {
            // Pinning toggles only when the panel sits in a window.
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
                Pin.TogglePinPressed(parentWindow);
        }

        // Go through all the buttons and make sure they're unselected
        private void UnselectAllButtons()
        {
            // Only toggle buttons are touched, and other children are skipped.
            foreach (var child in ToolsContainer.Children)
            {
                if (child is BoardToggleButton)
                {
                    (child as BoardToggleButton).IsChecked = false;
                }
            }
        }

        public void SetHelper(IOverlayHelper helper, string displayId)
        {
            _helper = helper;
            _flyoutControl.SetHelper(helper, displayId);
            _inkToTextControl.SetOverlayHelper(helper);
            // The helper must not be null, because GetSBSDKConnector is called on it directly
            // here.
            _capturePanel.SetSBSDKConnector(helper.GetSBSDKConnector());
        }


        internal void PanelHiding(bool bHidingForCapture = false)
        {
            // The capture flag is passed to the flyout, and the selection is then cleared so that
            // no button stays checked while the panel is hidden.
            _flyoutControl.PanelHiding(bHidingForCapture);
            UnselectAllButtons();
        }

        internal void PanelShowing()
        {
            _flyoutControl.PanelShowing();
        }

        internal void WindowContactDown(Window w, int contactId, Point pt, Size size)
        {
            // Contacts on the window are forwarded so the flyout can react to touches on its
            // popouts.
            _flyoutControl.WindowContactDown(w, contactId, pt, size);
        }
    }
}

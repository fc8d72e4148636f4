using System;
using System.Collections.Generic;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DraveZo;

namespace VellaNia
{
    public partial class OverlayMenu : UserControl
    {
        public event RoutedEventHandler DisableInk;
        public event RoutedEventHandler ClearInk;
        public event EventHandler MenuShowing;

        public OverlayMenu()
        {
            InitializeComponent();
            TranslateContents();
            this.IsForNote = false;
            this.AttachedWindowPtr = IntPtr.Zero;
            // Read once here; changing the setting needs a new OverlayMenu to take effect.
            clearOnHoldEnabled = Settings.GetSettingsBool(null, "EnableClearInkOnPressAndHold", null, false);
            // A board contact held on the menu button raises PressAndHold.
            TouchAndHoldGestureDetector holdDetector = new TouchAndHoldGestureDetector((s, e) => PressAndHold(0, e.StartPoint, Size.Empty));
            overlayMenuButton.ContactDown += (id, pt, size) => holdDetector.onTouchStart(pt);
            overlayMenuButton.ContactMove += (id, pt, size) => holdDetector.onTouchMove(pt);
            overlayMenuButton.ContactUp += (id, pt, size) => holdDetector.onTouchEnd(pt);
        }

        public bool IsForNote { get; set; }
        public event EventHandler WindowCaptureTriggered;
        public IntPtr AttachedWindowPtr { get; set; }
        private bool clearOnHoldEnabled;

        private double VResolutionScaling(double y)
        {
            // Linear in screen height: 0.5 at 0 and 1.0 at 2160, so 1080 gives 0.75.
            return 0.5 / 2160.0 * y + 0.5;
        }

        /// <summary>
        /// Set all sizes of buttons and other elements based on current screen size
        /// </summary>
        /// <param name="displayUtils">Display Utilities class</param>
        public void UpdateComponentSize(DisplayUtils displayUtils, double height)
        {
            // 96 / 2.54 converts centimetres to device-independent units (about 37.8 per cm); at
            // height 1080 one cm is about 28.3.
            double scale = VResolutionScaling(height) * 96.0 / 2.54;

            const ToolbarSize size = ToolbarSize.Regular;
            double px = scale * (double)displayUtils.GetResource(size, "OverlayIndicatorSize_cm");
            menuImage.Width = px;
            menuImage.Height = px;

            double menuItemSize_px = scale * (double)(displayUtils.GetResource(size, "OverlayMenuIconSize_cm"));//Almost all overlay menu's Height and Width : pixels
            // A ratio of the icon size, not a length, so it is not multiplied by scale.
            double labelTextSize_px = (double)displayUtils.GetResource(size, "LabelRelativeSize");

            captureInk.Width = menuItemSize_px;
            captureInk.Height = menuItemSize_px;
            captureInkLabel.FontSize = menuItemSize_px * labelTextSize_px;

            disableInk.Width = menuItemSize_px;
            disableInk.Height = menuItemSize_px;
            disableInklabel.FontSize = menuItemSize_px * labelTextSize_px;

            clearInk.Width = menuItemSize_px;
            clearInk.Height = menuItemSize_px;
            clearInkLabel.FontSize = menuItemSize_px * labelTextSize_px;

            overlayMenuButton.Style = (Style)displayUtils.GetResource(size, "OverlayMenuMainButtonStyle");
            captureInkButton.Style = clearInkButton.Style = disableInkButton.Style = (Style)displayUtils.GetResource(size, "OverlayMenuButtonStyle");
            captureInkLabel.Style = clearInkLabel.Style = disableInklabel.Style = (Style)displayUtils.GetResource(size, "OverlayLabelStyle");

            double connectorSize_px = scale * (double)(displayUtils.GetResource(size, "vConnectorWidth_cm"));
            polyConnectorV.Width = connectorSize_px;
            polyConnectorV.Height = connectorSize_px / 2.0;
            List<Point> eqTriangle = new List<Point>();
            // Width c and height c/2 with the apex at top centre; the fourth point repeats the
            // first to close the outline.
            eqTriangle.Add(new Point(0.0, (connectorSize_px / 2.0))); //left corner
            eqTriangle.Add(new Point(connectorSize_px, connectorSize_px / 2.0)); //right corner
            eqTriangle.Add(new Point(connectorSize_px / 2.0, 0.0));//top corner
            eqTriangle.Add(new Point(0.0, (connectorSize_px / 2.0))); //back left corner
            polyConnectorV.Points = new PointCollection(eqTriangle);
            // Reads menuImage.Width, so it must run after the indicator is sized above. The right
            // margin lines the connector up under the indicator icon, plus 2 units.
            polyConnectorV.Margin = new Thickness(0.0, 0.0, ((menuImage.Width - connectorSize_px) / 2.0) + 2.0, 0.0);
            // IsForNote is false after construction, so it must be set before this runs; Hidden
            // still keeps the button's space in the menu.
            if (IsForNote)
            {
                // Only options for notes are to erase the whole thing or close it
                disableInkButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void TranslateContents()
        {
            clearInkLabel.Content = StringConstants.STR_CLEARALLINK;
            disableInklabel.Content = StringConstants.STR_DISABLEINK;

            captureInkButton.Visibility = System.Windows.Visibility.Visible;
            captureInkLabel.Content = StringConstants.STR_CAPTURE_INK;

            // The control and each label get the same direction, so icons and text mirror
            // together.
            if (LocalizationUtils.GetInstance().CheckLangRtoL()) // check default/current langage is RtoL if so flowdirection = RightToLeft 
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                disableInklabel.FlowDirection = captureInkLabel.FlowDirection = clearInkLabel.FlowDirection = FlowDirection.RightToLeft;

            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
                disableInklabel.FlowDirection = captureInkLabel.FlowDirection = clearInkLabel.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        private void BoardButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggle the context menu
            if (contextMenu.Visibility == System.Windows.Visibility.Visible)
            {
                DismissContextMenu();
            }
            else
            {
                ShowContextMenu();
            }
        }

        private void disableInkButton_Click(object sender, RoutedEventArgs e)
        {
            if (DisableInk != null)
            {
                DisableInk(sender, e);
            }
            // Listeners run before the menu collapses.
            DismissContextMenu();
        }

        private void clearInkButton_Click(object sender, RoutedEventArgs e)
        {
            if (ClearInk != null)
            {
                ClearInk(sender, e);
            }
            DismissContextMenu();
        }

        private void captureInkButton_Click(object sender, RoutedEventArgs routedEvent)
        {
            // The context menu stays open here; CaptureStarting is what collapses it.
            if (WindowCaptureTriggered != null)
            {
                WindowCaptureTriggered(this, new EventArgs());
            }
        }

        public void Dismiss()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        public void DismissContextMenu()
        {
            contextMenu.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the overlay icon context menu, while firing the menu-showing event to close any other
        /// menus that may be up.
        /// </summary>
        internal void ShowContextMenu()
        {
            // Raised before showing, so other menus close first.
            if (MenuShowing != null)
            {
                MenuShowing(this, new EventArgs());
            }

            contextMenu.Visibility = System.Windows.Visibility.Visible;
            // Focus only lands because the panel is Focusable in the XAML.
            contextMenu.Focus();
        }

        private bool _bCaptureStarting = false;
        private bool _bOverlayMenuVisible = false;

        public void CaptureStarting()
        {
            _bCaptureStarting = true;

            //Hide context menu while capturing Window, without this context menu get reappeared after capture
            if (contextMenu.Visibility == System.Windows.Visibility.Visible)
            {
                contextMenu.Visibility = System.Windows.Visibility.Collapsed;
            }

            //Hide Overlay menu while capturing Window
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                // Remembered so CaptureEnded restores only what the capture hid; a menu already
                // hidden stays hidden.
                _bOverlayMenuVisible = true;
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void CaptureEnded()
        {
            if (_bCaptureStarting)
            {
                _bCaptureStarting = false;
            }
            if (_bOverlayMenuVisible)
            {
                _bOverlayMenuVisible = false;
                this.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void PressAndHold(
                    int contactId,
                    System.Windows.Point pt,
                    System.Windows.Size size)
        {
            if (this.clearOnHoldEnabled)
            {
                // Unlike the button path, this passes the menu as sender and null args, so
                // ClearInk handlers must cope with a null RoutedEventArgs.
                ClearInk?.Invoke(this, null);
            }

        }
    }
}

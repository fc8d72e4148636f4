/*
 * Shows a small pop-up that lets the user pick a Pen, Stamp or Tool panel. It records the choice
 * in Action and closes itself. The constructor keeps the target rectangle and overlay helper, and
 * Window_Loaded uses the helper when the window loads. UpdateComponentSize applies size-dependent
 * styles and texts. If the owner is an ExtendedToolbarWindow, it then positions the window against
 * the target rectangle and clamps it to that display's working area. The window is placed above
 * the target, or below it near the top edge, and the arrow paths are shifted to keep pointing at
 * the target.
 */
using System;
using System.Windows;
using System.Windows.Media;
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using SMARTInkWindowTracker;
using RalsaTra;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for FavoritePanelSelectionWindow.xaml
    /// </summary>
    public partial class FavoritePanelSelectionWindow : DPIAwareWindow, ISizingComponent
    {
        /// <summary>
        /// The choice made in the pop-up; None means no recognised button was clicked.
        /// </summary>
        public enum PanelSelectAction
        {
            None,
            PenPanel,
            StampPanel,
            ToolBoxPanel
        };

        private PanelSelectAction _action = PanelSelectAction.None;
        /// <summary>
        /// Stays None unless a button with a known Tag was clicked or the setter was used, so a
        /// caller can read it after the window closes.
        /// </summary>
        public PanelSelectAction Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        /// <summary>
        /// Kept unscaled; it is divided by the DPI only when the window is positioned.
        /// </summary>
        private Rect _rcTarget;

        // interacting with optical line
        private IOverlayHelper _helper;

        public FavoritePanelSelectionWindow(IOverlayHelper helper, Rect rcTarget)
        {
            _helper = helper;
            _rcTarget = rcTarget;

            InitializeComponent();

            // Get proper font family according to the language
            FontFamily fontFamily = LocalizationUtils.GetInstance().GetProperFontFamily();

            // When no language-specific font is returned, the font from XAML or inheritance stays
            // in effect.
            if (fontFamily != null)
            {
                FontFamily = fontFamily;
            }
        }

        /// <summary>
        /// The consumer is created with this window and the connector but is not stored here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook to the SBSDK so that the window can track the ink window.
            new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
        }

        /// <summary>
        /// Any BoardToggleButton click closes the window, but Action changes only for the Tags
        /// "Pen", "Stamp" and "Tool"; any other Tag keeps the previous Action.
        /// </summary>
        private void SelectionButton_Click(object sender, RoutedEventArgs e)
        {
            BoardToggleButton button = sender as BoardToggleButton;
            if (button != null)
            {
                switch (button.Tag.ToString())
                {
                    case "Pen":
                        _action = PanelSelectAction.PenPanel;
                        break;
                    case "Stamp":
                        _action = PanelSelectAction.StampPanel;
                        break;
                    case "Tool":
                        _action = PanelSelectAction.ToolBoxPanel;
                        break;
                    default:
                        break;
                }

                Close();
            }
        }

        /// <summary>
        /// Styles, texts and visibility are all set before positioning, because the positioning
        /// measures the laid-out window.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Update buttons and text blocks.
            // buttons
            this.launchPenButton.Style = (Style)dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue");
            this.launchStampButton.Style = (Style)dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue");
            this.launchToolButton.Style = (Style)dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue");

            // Update style for text block.
            string style = LocalizationUtils.GetInstance().IsChineseLang() ? "FavoriteBaseEditStyleChinese" : "FavoriteBaseEditStyle";
            tbPen.Style = (Style)dispUtils.GetResource(size, style);
            tbStamp.Style = (Style)dispUtils.GetResource(size, style);
            tbTool.Style = (Style)dispUtils.GetResource(size, style);

            tbPen.Text = StringConstants.STR_FAVORITE_PANEL_PEN_SELECTION;
            tbStamp.Text = StringConstants.STR_FAVORITE_PANEL_STAMP_SELECTION;
            tbTool.Text = StringConstants.STR_FAVORITE_PANEL_TOOL_SELECTION;

            // Feature 2.7V special, deploy through plist, remove Stamp
            // CorporateInstall set in plist.
            if (SettingsHelper.IsCorporateInstall())
            {
                // The stamp button and its label are collapsed together, so the Stamp choice
                // cannot be made.
                launchStampButton.Visibility = Visibility.Collapsed;
                tbStamp.Visibility = Visibility.Collapsed;
            }

            selectionBorderTopPath.Fill = (Brush)dispUtils.GetResource(size, "DarkGrayBrush");
            selectionBorderBottomPath.Fill = (Brush)dispUtils.GetResource(size, "DarkGrayBrush");

            // Positioning needs the owner's DisplayId, so the window is only moved when Owner is
            // already set to an ExtendedToolbarWindow.
            ExtendedToolbarWindow extendToolbarWindow = this.Owner as ExtendedToolbarWindow;
            if (extendToolbarWindow != null)
            {
                SetPositionWithAdjustForDisplayRect(_rcTarget, RectHelpers.RectFromRectangle(DisplayMapper.GetWorkingAreaForDisplayAsRectangle(extendToolbarWindow.DisplayId)), dispUtils.GetSizeFactor(size));
            }
        }

        private void SetPositionWithAdjustForDisplayRect(Rect targetRect, Rect displayRect, double sizeFactor)
        {
            // From here on the target and the window coordinates are in the same DPI-divided
            // units.
            targetRect = DPIUtils.DivideByDPI(targetRect);

            // make the window invisible momentarily so it doesn't display anywhere
            this.Opacity = 0.0;
            // The window is shown, laid out and hidden at zero opacity so ActualWidth,
            // ActualHeight and the button offset are measured before the real position is set.
            this.Left = targetRect.Left + targetRect.Width / 2;
            this.Show();
            this.UpdateLayout();
            this.Hide();
            this.Opacity = 1.0;

            // Calculate position of middle of the button
            Point buttonPoint = new Point(launchStampButton.ActualWidth / 2, 0);
            // The stamp button's top-centre point in window coordinates serves as the anchor that
            // is aligned with the target's centre.
            buttonPoint = launchStampButton.TranslatePoint(buttonPoint, this);

            double height = this.ActualHeight;
            double width = this.ActualWidth;
            double processWidthError = 1.5 * DisplayDPI;

            // By default the window's bottom edge touches the target's top edge.
            double top = targetRect.Top - height;
            // Worked example with DisplayDPI 1: target Left 100, Width 40 and button centre X 60
            // give left = 100 + 20 + 1.5 - 60 = 61.5.
            double left = targetRect.Left + targetRect.Width / 2 + processWidthError - buttonPoint.X;

            // For right-to-left languages the half-width and the offset are subtracted instead of
            // added.
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                left = targetRect.Left - targetRect.Width / 2 - processWidthError - buttonPoint.X;
            }

            // if no display rect assume we're not on display so leave it off screen (top inflicted by height)
            if (displayRect.IsEmpty)
            {
                // With no working area, the computed position is used unclamped.
                Left = left;
                Top = top;

                return;
            }

            // check if there is room to put window on top of menu main
            if (targetRect.Top < displayRect.Top + 30)
            {
                // The window is moved below the target and the upper arrow path is shown instead
                // of the lower one.
                selectionBorderBottomPath.Visibility = Visibility.Hidden;
                selectionBorderTopPath.Visibility = Visibility.Visible;
                top = targetRect.Bottom - 4;
                UpdateLayout();
            }

            if (left < displayRect.Left + 5)
            {
                // the window is pushed off to the left, move it back to be on display and adjust selection border
                double distanceFromScreenEdge = displayRect.Left - left;
                // Worked example: left -40 with display Left 0 moves the window to 0 and adds 40
                // to both arrow margins, so the arrows keep pointing at the target.
                left = displayRect.Left;
                selectionBorderTopPath.HorizontalAlignment = HorizontalAlignment.Left;
                selectionBorderBottomPath.HorizontalAlignment = HorizontalAlignment.Left;
                selectionBorderBottomPath.Margin = new Thickness(selectionBorderBottomPath.Margin.Left + distanceFromScreenEdge, selectionBorderBottomPath.Margin.Top, selectionBorderBottomPath.Margin.Right, selectionBorderBottomPath.Margin.Bottom);
                selectionBorderTopPath.Margin = new Thickness(selectionBorderTopPath.Margin.Left + distanceFromScreenEdge, selectionBorderTopPath.Margin.Top, selectionBorderTopPath.Margin.Right, selectionBorderTopPath.Margin.Bottom);
            }
            else if ((left + width) > displayRect.Right)
            {
                // the window is pushed off to the right, move it back to be on display and adjust selection border
                double distanceFromScreenEdge = (left + width) - displayRect.Right;
                // Worked example: left 1800, width 200 and display Right 1920 overflow by 80, so
                // left becomes 1720.
                left -= distanceFromScreenEdge;
                // The arrows are right-aligned and offset by the distance from the display's right
                // edge to the target's centre.
                double distanceToTargetLeft = displayRect.Right - targetRect.Left - targetRect.Width / 2;
                selectionBorderTopPath.HorizontalAlignment = HorizontalAlignment.Right;
                selectionBorderBottomPath.HorizontalAlignment = HorizontalAlignment.Right;
                selectionBorderBottomPath.Margin = new Thickness(selectionBorderBottomPath.Margin.Left, selectionBorderBottomPath.Margin.Top, selectionBorderBottomPath.Margin.Right + distanceToTargetLeft, selectionBorderBottomPath.Margin.Bottom);
                selectionBorderTopPath.Margin = new Thickness(selectionBorderTopPath.Margin.Left, selectionBorderTopPath.Margin.Top, selectionBorderTopPath.Margin.Right + distanceToTargetLeft, selectionBorderTopPath.Margin.Bottom);
            }

            // Any above/below flip from the earlier check still applies after the horizontal
            // clamping.
            Left = left;
            Top = top;
        }
    }
}

/*
 * Shows a small window with one delete button near a target rectangle and records whether that
 * button was pressed. After construction, UpdateComponentSize styles the content, measures the
 * window off screen, and positions it when its owner is a toolbar window. The window is placed
 * above the target with the button centred on it, flipped below near the top edge, and slid
 * sideways to stay inside the display's working area. A click sets Action to Delete and closes the
 * window; otherwise Action stays None.
 */
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using SMARTInkWindowTracker;
using RalsaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for StampContextMenuWindow.xaml
    /// </summary>
    public partial class StampContextMenuWindow : Window, ISizingComponent
    {
        public enum StampContextAction
        {
            None,
            Delete
        }

        StampContextAction _action;

        Rect _rcTarget;

        IOverlayHelper _helper;

        public BoardToggleButton Button { get; set; }


        /// <summary>
        /// The rectangle is kept for positioning later. The localized font replaces the default
        /// only when one is returned.
        /// </summary>
        public StampContextMenuWindow(IOverlayHelper helper, Rect rcTarget)
        {
            _helper = helper;
            _rcTarget = rcTarget;
            InitializeComponent();

            FontFamily fontFamily = LocalizationUtils.GetInstance().GetProperFontFamily(false);
            if (fontFamily != null)
            {
                this.FontFamily = fontFamily;
            }
        }

        public StampContextAction Action
        {
            get
            {
                return _action;
            }
        }

        private void BoardButton_Click(object sender, RoutedEventArgs e)
        {
            BoardToggleButton btn = sender as BoardToggleButton;
            // Any other sender leaves the action as None and the window open.
            if (btn != null)
            {
                _action = StampContextAction.Delete;
                this.Close();
            }
        }

        public void UpdateComponentSize( DisplayUtils dispUtils, ToolbarSize size )
        {
            deleteButton.Style = dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue") as Style;
            tbDelete.Style = dispUtils.GetResource(size, "FavoriteBaseEditStyle") as Style;
            tbDelete.Text = StringConstants.STR_DELETE;
            borderTopPath.Fill = dispUtils.GetResource(size, "DarkGrayBrush") as Brush;
            borderBottomPath.Fill = dispUtils.GetResource(size, "DarkGrayBrush") as Brush;

            // Showing the window far off screen and forcing layout gives ActualWidth, ActualHeight
            // and the button's position real values before positioning reads them. The window is
            // hidden again afterwards.
            this.Left = -10000;
            this.Show();
            UpdateLayout();
            this.Hide();

            // Owner must already be set to an IToolbarWindow, or the window is left unpositioned.
            IToolbarWindow toolbarWindow = this.Owner as IToolbarWindow;

            if (toolbarWindow != null)
            {
                SetPositionWithAdjustForDisplayRect(_rcTarget, DisplayMapper.GetWorkingAreaForDisplay(toolbarWindow.DisplayId));
            }
        }

        private void SetPositionWithAdjustForDisplayRect(Rect targetRect, Rect displayRect)
        {
            // This is the button's horizontal centre in window coordinates, used to line the
            // button up with the target's centre.
            Point btnCenter = new Point( deleteButton.ActualWidth / 2, 0 );
            btnCenter = deleteButton.TranslatePoint(btnCenter, this);

            double top = targetRect.Top - ActualHeight;
            // Example: target Left 200, Width 40 and a button centre at 30 give left = 200 + 20 −
            // 30 = 190. For right-to-left languages the formula gives 200 − 20 − 30 = 150.
            double left = targetRect.Left + targetRect.Width / 2.0 - btnCenter.X;
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                left = targetRect.Left - targetRect.Width / 2.0 - btnCenter.X;
            }

            // An empty display rectangle means the position is used without any edge checks.
            if(displayRect.IsEmpty)
            {
                Left = left;
                Top = top;
                return;
            }

            //Adjust for top boundaries
            if (targetRect.Top < (displayRect.Top + 30))
            {
                // Within 30 pixels of the display top, the top border path is shown instead of the
                // bottom one, and the window goes below the target, overlapping its bottom by 4
                // pixels.
                borderBottomPath.Visibility = Visibility.Hidden;
                borderTopPath.Visibility = Visibility.Visible;

                UpdateLayout();

                top = targetRect.Bottom - 4;
            }

            //Adjust for left and right boundaries
            if (left < displayRect.Left + 5)
            {
                // Example: display Left 0 and a computed left of −12 give leftAdjust 12, a window
                // at 0, and both paths' right margins 12 larger. The check uses a 5-pixel band but
                // clamps to the edge itself.
                double leftAdjust = displayRect.Left - left;
                left = displayRect.Left;

                borderBottomPath.Margin = new Thickness(borderBottomPath.Margin.Left, borderBottomPath.Margin.Top, borderBottomPath.Margin.Right + leftAdjust, borderBottomPath.Margin.Bottom);
                borderTopPath.Margin = new Thickness(borderTopPath.Margin.Left, borderTopPath.Margin.Top, borderTopPath.Margin.Right + leftAdjust, borderTopPath.Margin.Bottom);
            }
            else if (left + ActualWidth > displayRect.Left + displayRect.Width - 5)
            {
                // Example: display Right 1920, left 1850 and width 100 give rightAdjust 30, a left
                // of 1820, and right margins 30 smaller. Margins change relative to their current
                // values, so repeated calls add up.
                double rightAdjust = (left + this.ActualWidth) - displayRect.Right;
                left -= rightAdjust;

                borderBottomPath.Margin = new Thickness(borderBottomPath.Margin.Left, borderBottomPath.Margin.Top, borderBottomPath.Margin.Right - rightAdjust, borderBottomPath.Margin.Bottom);
                borderTopPath.Margin = new Thickness(borderTopPath.Margin.Left, borderTopPath.Margin.Top, borderTopPath.Margin.Right - rightAdjust, borderTopPath.Margin.Bottom);
            }

            Left = left;
            Top = top;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Once loaded, the window is wrapped in a BoardAwareConsumer using the helper's
            // connector.
            BoardAwareConsumer consumer = new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
        }
    }
}

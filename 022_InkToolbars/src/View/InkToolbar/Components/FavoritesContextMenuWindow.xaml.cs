/*
 * Shows a small popup window above or below a favourite button, offering Delete and, optionally,
 * Customize Pen. The choice is recorded in `Action` when a button closes the window.
 * `UpdateComponentSize` styles the buttons and texts. When the owner is an
 * `ExtendedToolbarWindow`, it then places the window against that display's working area.
 * Placement first measures the window by showing it invisibly for one layout pass. It then lines
 * up the arrow paths (`borderTopPath`, `borderBottomPath`) with the target rectangle and clamps
 * the window inside the display, shifting the arrows to make up for any horizontal clamp.
 * `Window_Loaded` hooks the window to the board connector that the overlay helper supplies.
 */
using DraveZo;
using InkToolbars.View.BoardAwareControls;
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using SMARTInkWindowTracker;
using RalsaTra;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for FavoritesContextMenuWindow.xaml
    /// </summary>
    public partial class FavoritesContextMenuWindow : DPIAwareWindow, ISizingComponent
    {
        /// <summary>
        /// `None` stays the result if the window is closed without either button being clicked.
        /// </summary>
        public enum FavoritesContextAction { None, Delete, CustomizePen };
        public FavoriteToolButton Button { get; set; }
        public FavoritesContextAction Action { get { return _action; } }

        FavoritesContextAction _action;

        /// <summary>
        /// `_rcTarget` holds the rectangle of the button the popup points at. It is still in device
        /// pixels here and is divided by DPI only when positioning.
        /// </summary>
        Rect _rcTarget;
        IOverlayHelper _helper;
        bool _showCustomizeMenuItem;

        public FavoritesContextMenuWindow(IOverlayHelper helper, Rect rcTarget, bool showCustomizeMenuItem)
        {
            _helper = helper;
            _rcTarget = rcTarget;
            _showCustomizeMenuItem = showCustomizeMenuItem;
            InitializeComponent();
            // Only set the font if we found one
            FontFamily fontFamily = LocalizationUtils.GetInstance().GetProperFontFamily();
            if (fontFamily != null)
                this.FontFamily = fontFamily;
        }

        private void BoardButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as BoardToggleButton;

            if (button != null)
            {
                // A tag of "Delete" means delete, and any other tag on a `BoardToggleButton` is
                // taken as Customize Pen. Close follows, so the caller can read `Action` after the
                // window has closed.
                _action = "Delete".Equals(button.Tag) ? FavoritesContextAction.Delete : FavoritesContextAction.CustomizePen;
                Close();
            }
        }

        /// <summary>
        /// Set font style and size on resize
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Chinese text gets its own text style key. Both labels use the same key.
            string styleKey = LocalizationUtils.GetInstance().IsChineseLang() ? "FavoriteBaseEditStyleChinese" : "FavoriteBaseEditStyle";
            if (_showCustomizeMenuItem)
            {
                customizeButton.Visibility = Visibility.Visible;
                customizeButton.Style = dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue") as Style;
                tbCustomize.Style = dispUtils.GetResource(size, styleKey) as Style;
                tbCustomize.Text = StringConstants.STR_FAVORITE_PEN_PANEL_CUSTOMIZE_PEN;
            }
            else
            {
                customizeButton.Visibility = Visibility.Collapsed;
            }

            deleteButton.Style = dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue") as Style;
            tbDelete.Style = dispUtils.GetResource(size, styleKey) as Style;
            tbDelete.Text = StringConstants.STR_DELETE;

            borderTopPath.Fill = dispUtils.GetResource(size, "DarkGrayBrush") as Brush;
            borderBottomPath.Fill = dispUtils.GetResource(size, "DarkGrayBrush") as Brush;

            // Set popup position
            var etw = this.Owner as ExtendedToolbarWindow;
            // Positioning happens only when the owner is an `ExtendedToolbarWindow`, because its
            // `DisplayId` gives the working area to clamp against. Otherwise the window keeps
            // whatever position it had.
            if (etw != null)
            {
                SetPositionWithAdjustForDisplayRect(_rcTarget, 
                    RectHelpers.RectFromRectangle(DisplayMapper.GetWorkingAreaForDisplayAsRectangle(etw.DisplayId)), 
                    dispUtils.GetSizeFactor(size));
            }
        }

        private void SetPositionWithAdjustForDisplayRect(Rect targetRect, Rect displayRect, double sizeFactor)
        {
            // After conversion, `targetRect` is in the same units as `Left` and `Top`.
            targetRect = targetRect.DivideByDPI();
            // `ActualWidth`, `ActualHeight` and `TranslatePoint` need a completed layout. The
            // window is therefore shown at zero opacity, laid out and hidden again, so the
            // measurement is taken without a visible flash.
            this.Opacity = 0;
            this.Left = targetRect.Left + (targetRect.Width / 2);
            this.Show();
            this.UpdateLayout();
            this.Hide();
            this.Opacity = 1;

            // `delLoc` is the point inside the window that should sit over the target's centre;
            // the arrow paths are aligned to match it. With the customize item, it is the top-left
            // of `customizeButton`, and the arrows sit at the right edge, 8 past it. Without it,
            // it is the top centre of `deleteButton`, and the arrows are centred.
            Point delLoc = new Point(0, 0);
            if (_showCustomizeMenuItem)
            {
                delLoc = customizeButton.TranslatePoint(delLoc, this);
                borderTopPath.Margin = new Thickness(0, 0, -8, 0);
                borderTopPath.HorizontalAlignment = HorizontalAlignment.Right;
                borderBottomPath.Margin = new Thickness(0, 0, -8, 0);
                borderBottomPath.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                delLoc.X = deleteButton.ActualWidth / 2;
                delLoc.Y = 0;
                delLoc = deleteButton.TranslatePoint(delLoc, this);
                borderTopPath.Margin = new Thickness(0, 0, 0, 0);
                borderTopPath.HorizontalAlignment = HorizontalAlignment.Center;
                borderBottomPath.Margin = new Thickness(0, 0, 0, 0);
                borderBottomPath.HorizontalAlignment = HorizontalAlignment.Center;
            }

            double height = this.ActualHeight;
            double width = this.ActualWidth;
            // This is a fixed horizontal offset that scales with `DisplayDPI`. For example, with
            // `DisplayDPI` 1 it is 1.5.
            double nudgePixels = 1.5 * this.DisplayDPI;

            // By default the window sits directly above the target. Worked example: target Left
            // 100, Width 40 and Top 500, `delLoc.X` 60, nudge 1.5 and height 80 give myLeft = 100
            // + 20 + 1.5 - 60 = 61.5 and myTop = 420.
            double myTop = targetRect.Top - height;
            double myLeft = targetRect.Left + (targetRect.Width / 2) + nudgePixels - delLoc.X;

            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                // In right-to-left languages, the target's half width and the nudge are subtracted
                // instead of added.
                myLeft = targetRect.Left - (targetRect.Width / 2) - nudgePixels - delLoc.X;
            }

            // An empty working area means there is nothing to clamp against, so the unclamped
            // position is used.
            if (displayRect.IsEmpty)
            {
                this.Left = myLeft;
                this.Top = myTop;
                return;
            }

            // When the target is within 30 of the display's top edge, the popup flips below the
            // target. It then uses the top arrow instead of the bottom one and overlaps the target
            // by 4.
            if (targetRect.Top < displayRect.Top + 30)
            {
                borderBottomPath.Visibility = Visibility.Hidden;
                borderTopPath.Visibility = Visibility.Visible;
                this.UpdateLayout();
                myTop = targetRect.Bottom - 4;
            }

            if (myLeft < displayRect.Left + 5) // Not wider than display
            {
                // The shift to the left edge is added to the arrows' right margin, so they still
                // point at the target after the window moves.
                double nudge = displayRect.Left - myLeft;
                // For example, a display Left of 0 and a myLeft of -20 give a nudge of 20. The
                // window moves to 0 and each arrow's right margin grows by 20.
                myLeft = displayRect.Left;
                borderBottomPath.Margin = new Thickness(
                    borderBottomPath.Margin.Left,
                    borderBottomPath.Margin.Top,
                    borderBottomPath.Margin.Right + nudge,
                    borderBottomPath.Margin.Bottom);
                borderTopPath.Margin = new Thickness(
                    borderTopPath.Margin.Left,
                    borderTopPath.Margin.Top,
                    borderTopPath.Margin.Right + nudge,
                    borderTopPath.Margin.Bottom);
            }
            else if (myLeft + width > displayRect.Left + displayRect.Width - 5) // not off the edge of the display
            {
                // The test uses a 5 margin, but the nudge is measured against `displayRect.Right`
                // itself. For example, a display from 0 to 1000, myLeft 900 and width 150 give a
                // nudge of 50, so the window moves to 850 and each arrow's right margin shrinks by
                // 50.
                double nudge = myLeft + width - displayRect.Right;
                myLeft -= nudge;
                borderBottomPath.Margin = new Thickness(
                    borderBottomPath.Margin.Left,
                    borderBottomPath.Margin.Top,
                    borderBottomPath.Margin.Right - nudge,
                    borderBottomPath.Margin.Bottom);
                borderTopPath.Margin = new Thickness(
                    borderTopPath.Margin.Left,
                    borderTopPath.Margin.Top,
                    borderTopPath.Margin.Right - nudge,
                    borderTopPath.Margin.Bottom);
            }

            this.Left = myLeft;
            this.Top = myTop;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Observe changes to other board's palm state
            var consumer = new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
        }
    }
}

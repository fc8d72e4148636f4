/*
 * A panel with a grid of tool toggle buttons, an add button and a close button, used to pick one
 * special tool to add as a favorite. UpdateComponentSize must run before each showing. It applies
 * size-specific resources from DisplayUtils to the margins, title and buttons, and clears any
 * earlier pick. All tool buttons share one click handler, which checks only the pressed toggle and
 * maps its Tag string to a FavoriteSpecialToolType kept in a field. The add button raises
 * PanelCloseButtonClicked with Create and that type, or with Cancel if nothing was picked. The
 * close button always raises it with Cancel.
 */
namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using DraveZo;
    using SMARTInkWindowTracker;
    using View.BoardAwareControls;

    /// <summary>
    /// Interaction logic for FavoriteToolPanel.xaml
    /// </summary>
    public partial class FavoriteToolPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        #region Data members

        /// <summary>
        /// Set only by UpdateComponentSize. While it is null, the first sizing call always rebuilds
        /// the styling, and UpdateComponentSizeInternal returns without doing anything.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        /// <summary>
        /// The tool picked during this showing. Unknown means nothing is picked, which makes the
        /// add button report Cancel instead of Create.
        /// </summary>
        private FavoriteSpecialToolType _specialToolType = FavoriteSpecialToolType.Unknown;
        #endregion

        #region Events

        /// <summary>
        /// Raised by both the close and add buttons, and only when a handler is attached; otherwise
        /// a click does nothing.
        /// </summary>
        public event PenSelectionPanel.PenSelectionDialogClosedHandler PanelCloseButtonClicked;

        #endregion

        #region Public functions

        /// <summary>
        /// Constructor
        /// </summary>
        public FavoriteToolPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Update component size
        /// </summary>
        /// <param name="dispUtils">Display utility</param>
        /// <param name="size">Tool bar size</param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Styling is rebuilt only on the first call or when the size changes. A different
            // DisplayUtils passed with the same size is not stored.
            if (this._dispUtils == null || this._size != size)
            {
                this._dispUtils = dispUtils;
                this._size = size;
                this.UpdateComponentSizeInternal();
            }

            // The tool toggles are cleared on every call, even when the size is unchanged, so each
            // showing starts with nothing checked. _specialToolType is reset with them, so only a
            // tool picked during this showing can be created.
            this._specialToolType = FavoriteSpecialToolType.Unknown;
            foreach (var element in this.toolGrid.Children)
            {
                if (element is BoardToggleButton)
                {
                    (element as BoardToggleButton).IsChecked = false;
                }
            }
        }

        /// <summary>
        /// This function update size for components
        /// </summary>
        private void UpdateComponentSizeInternal()
        {
            if (this._dispUtils == null)
            {
                return;
            }

            double marginSize = (double)this._dispUtils.GetResource(this._size, "pensPanelMarginSize");
            this.marginLeft.Width = new GridLength(marginSize);
            this.marginRight.Width = this.marginLeft.Width;
            this.marginTop.Height = this.marginLeft.Width;
            // The top margin copies the left width, so three sides get the resource value and the
            // bottom gets twice it: a margin of 8 gives 8, 8, 8 and 16.
            this.marginBottom.Height = new GridLength(marginSize * 2);
            
            double pushPinImageSize = (double)this._dispUtils.GetResource(this._size, "doublePushPinImageSize");
            this.closeButton.Style = (Style)this._dispUtils.GetResource(this._size, "XButtonStyle");
            // WPF reads the comma-separated list as a fallback chain, using Wingdings 2 only for
            // glyphs Segoe UI Symbol lacks.
            this.closeButton.FontFamily = new FontFamily("Segoe UI Symbol, Wingdings 2");
            this.closeButton.FontSize = (double)this._dispUtils.GetResource(this._size, "pensPanelCloseButtonFontSize");
            // The close button is square, with both sides taken from the push-pin image size
            // rather than from its style.
            this.closeButton.Width = pushPinImageSize;
            this.closeButton.Height = pushPinImageSize;

            //Add button
            btnAddFavorite.Style = (Style)this._dispUtils.GetResource(this._size, "ActivatedButtonStylePrimaryBlue");
            // Only the top of the add button gets a margin, equal to twice the panel margin.
            btnAddFavorite.Margin = new Thickness(0, marginSize*2, 0, 0);
            btnAddFavorite.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            //Edit
            tbAddFavorite.Style = (Style)this._dispUtils.GetResource(this._size, "FavoriteBaseEditStyle");
            tbAddFavorite.Text = StringConstants.STR_FAVORITE_PEN_PANEL_ADD_BUTTON;

            // Title
            favoriteToolTitle.Style = (Style)this._dispUtils.GetResource(this._size, "PenSelectionStyle");
            favoriteToolTitle.Text = StringConstants.STR_FAVORITE_SMARTTOOL_PANEL_ADD_TITLE;
            favoriteToolTitle.Margin = (Thickness)this._dispUtils.GetResource(this._size, "pensPanelTitleMargin");
            

            // tools
            this.InitializeButton(this.btnSpotlight, "toolbox_flashlight", this._dispUtils, this._size);
            this.InitializeButton(this.btnMagnifier, "toolbox_magnifier", this._dispUtils, this._size);
            this.InitializeButton(this.btnScreenShade, "toolbox_screenshade", this._dispUtils, this._size);
            this.InitializeButton(this.btnInkToText, "toolbox_convert", this._dispUtils, this._size);
            this.InitializeButton(this.btnCaptureRect, "capture_rect", this._dispUtils, this._size);
            this.InitializeButton(this.btnCaptureFreehand, "capture_freehand", this._dispUtils, this._size);
            this.InitializeButton(this.btnCaptureWindow, "capture_window", this._dispUtils, this._size);
            this.InitializeButton(this.btnCaptureDisplay, "capture_display", this._dispUtils, this._size);
        }

        /// <summary>
        /// Styles one tool button whose Content must be a Rectangle. For the small toolbar it tries
        /// the "_small" brush and keeps the current fill if none is found. Other sizes use
        /// FindResource, which throws when the key is missing. It then sizes the icon, applies the
        /// circle style and attaches the shared click handler.
        /// </summary>
        private void InitializeButton(BoardToggleButton button,
            string imageName,
            DisplayUtils dispUtils,
            ToolbarSize size)
        {
            if (size == ToolbarSize.Small)
            {
                var brsh = (Brush)this.TryFindResource(imageName+"_small");
                if (brsh != null)
                {
                    (button.Content as Rectangle).Fill = brsh;
                }
            }
            else
            {
                (button.Content as Rectangle).Fill = (Brush)this.FindResource(imageName);
            }

            var btnSize= (double)dispUtils.GetResource(size, "doubleToolbarImageSize");
            (button.Content as Rectangle).Width = btnSize;
            (button.Content as Rectangle).Height = btnSize;
            button.Style = (Style)dispUtils.GetResource(size, "CircleButtonStyle");
            // A locally set Background takes precedence over any Background setter in the style
            // applied just before.
            button.Background = Brushes.Tomato;

            // InitializeButton runs again on every size change, so the handler is detached before
            // attaching to keep a single subscription per button.
            button.Click -= this.button_Click;
            button.Click += this.button_Click;
        }

        /// <summary>
        /// Makes the tool toggles act as one group: the sender is checked, every other grid child
        /// is unchecked, and the sender's Tag gives the tool name.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            string type = string.Empty;
            foreach (var element in this.toolGrid.Children)
            {
                if (element == sender)
                {
                    (element as BoardToggleButton).IsChecked = true;
                    type = (element as BoardToggleButton).Tag.ToString();
                }
                else
                {
                    (element as BoardToggleButton).IsChecked = false;
                }
            }

            // Type stays empty when the sender is not among the grid's children or its Tag is an
            // empty string; the earlier pick is then kept.
            if (string.IsNullOrEmpty(type))
            {
                return;
            }

            // Tags are matched case-sensitively, e.g. Tag "capturerect" sets CaptureRectangle. An
            // unmatched Tag leaves the previous pick unchanged.
            switch (type)
            {
                case "spotlight":
                    _specialToolType = FavoriteSpecialToolType.Spotlight;
                    break;
                case "magnifier":
                    _specialToolType = FavoriteSpecialToolType.Magnifier;
                    break;
                case "screenshade":
                    _specialToolType = FavoriteSpecialToolType.ScreenShade;
                    break;
                case "inktotext":
                    _specialToolType = FavoriteSpecialToolType.InkToText;
                    break;
                case "capturerect":
                    _specialToolType = FavoriteSpecialToolType.CaptureRectangle;
                    break;
                case "capturewindow":
                    _specialToolType = FavoriteSpecialToolType.CaptureActiveWindow;
                    break;
                case "capturedisplay":
                    _specialToolType = FavoriteSpecialToolType.CaptureEntireScreen;
                    break;
                case "capturefreehand":
                    _specialToolType = FavoriteSpecialToolType.CaptureFreehand;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// cancel the popout
        /// </summary>
        /// <param name="sender">a Close button object in pen panel</param>
        /// <param name="e">RoutedEventArgs</param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.PanelCloseButtonClicked != null)
            {
                // Closing always reports Cancel with no tool type, whatever was picked.
                PenSelectionPanel.PenSelectionDialogClosedEventArgs args = new PenSelectionPanel.PenSelectionDialogClosedEventArgs(PenSelectionPanel.PenSelectionDialogCloseAction.Cancel);

                // invoke the handler
                this.PanelCloseButtonClicked(this, args);
            }
        }
        
        /// <summary>
        /// Returns the size of the popout
        /// </summary>
        /// <param name="dispUtils">DisplayUtility</param>
        /// <param name="size">ToolBar Size</param>
        /// <returns>Size of the popout</returns>
        public System.Windows.Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Must update layout to get correct values
            this.UpdateLayout();

            // get current sizes for the controls - this should force the layout to complete
            double requiredWidth = this.ActualWidth; 
            // The dispUtils and size arguments are not used. The result is whatever size the
            // forced layout pass produces from the styling that UpdateComponentSize last applied.
            double requiredHeight = this.ActualHeight;
            return new System.Windows.Size(requiredWidth, requiredHeight);
        }

        /// <summary>
        /// Toggle Pin
        /// </summary>
        public void WheelToggle()
        {
        }

        /// <summary>
        /// Should the position use Right corner or center
        /// </summary>
        public bool ShouldLeftAlignArrow()
        {
            // This panel always asks for a left-aligned arrow.
            return true;
        }

        private void btnAddFavorite_Click(object sender, RoutedEventArgs e)
        {
            if (this.PanelCloseButtonClicked != null)
            {
                PenSelectionPanel.PenSelectionDialogCloseAction action = PenSelectionPanel.PenSelectionDialogCloseAction.Cancel;
                // With no pick, e.g. right after UpdateComponentSize reset the field, the action
                // stays Cancel even though the add button was pressed.
                if (_specialToolType != FavoriteSpecialToolType.Unknown)
                {
                    action = PenSelectionPanel.PenSelectionDialogCloseAction.Create;
                }

                PenSelectionPanel.PenSelectionDialogClosedEventArgs args = new PenSelectionPanel.PenSelectionDialogClosedEventArgs(action, _specialToolType);

                // invoke the handler
                this.PanelCloseButtonClicked(this, args);
            }
        }

        #endregion
    }
}

/*
 * Shows three toggle buttons for small, medium and large eraser sizes and keeps exactly one of
 * them checked. A click checks the pressed button, unchecks its siblings and raises
 * EraserSizeChanged with that button's size. Going the other way, SetCurrentTool stores a tool and
 * later checks the button whose size matches it. Sizing reads values from DisplayUtils for the
 * given ToolbarSize and passes them on to each button. Each EraserSelectorButton scales its circle
 * to a fraction of the largest image size according to its own EraserSize.
 */
using System;
using DraveZo;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Shapes;


namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for EraserPanel.xaml
    /// </summary>
    public partial class EraserPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        public event EraserSizeChangedHandler EraserSizeChanged;

        DisplayUtils _dispUtils;
        ToolbarSize _size;
        InkTool _currentTool;

        public EraserPanel()
        {
            InitializeComponent();

            // All three buttons share one handler; the sender tells it which size was picked.
            this.eraserButtonSmall.Click += EraserButton_Click;
            this.eraserButtonMedium.Click += EraserButton_Click;
            this.eraserButtonLarge.Click += EraserButton_Click;
        }

        /// <summary>
        /// Set the current tool and check the appropriate eraser selector button
        /// </summary>
        /// <param name="tool">The current pen tool</param>
        public void SetCurrentTool(InkTool tool)
        {
            _currentTool = tool;
            // The button check is queued on the dispatcher rather than run now. The buttons
            // therefore update after the current UI work finishes, and repeated calls each queue a
            // check against the latest _currentTool.
            this.Dispatcher.BeginInvoke((Action)CheckMatchingButton, new object[] { });
        }

        /// <summary>Checks the button of this eraser size.</summary>
        public void SetCurrentEraseButton(EraserSize size)
        {
            // Wraps the size as an EraserInkTool, so checking goes through the same path as a tool
            // coming from the toolbar.
            SetCurrentTool(new EraserInkTool((int)size));
        }

        public void ClearEraseButtonSelection()
        {
            // A null tool casts to a null eraser, so every button's CheckOnMatch unchecks it.
            SetCurrentTool(null);
        }

        private void CheckMatchingButton()
        {
            // Any tool that is not an EraserInkTool becomes null here, which leaves all three
            // buttons unchecked.
            this.eraserButtonSmall.CheckOnMatch(_currentTool as EraserInkTool);
            this.eraserButtonMedium.CheckOnMatch(_currentTool as EraserInkTool);
            this.eraserButtonLarge.CheckOnMatch(_currentTool as EraserInkTool);
        }

        #region IToolbarItemPanel Members

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }

        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Returns the size from the last layout pass and ignores both arguments; before the
            // control has been laid out this is 0 by 0.
            return new Size(this.ActualWidth, this.ActualHeight);
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Resizing runs on the first call and again only when the ToolbarSize changes. A new
            // DisplayUtils passed with the same size is ignored.
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;

                double gridSize = (double)dispUtils.GetResource(_size, "gridSize");
                double padding = (double)dispUtils.GetResource(size, "doubleEraserPanelPadding");

                double margin = (double)dispUtils.GetResource(size, "pensPanelMarginSize");
                // All four margins share the one pensPanelMarginSize value.
                this.marginLeft.Width = new GridLength(margin);
                this.marginRight.Width = this.marginLeft.Width;
                this.marginTop.Height = this.marginLeft.Width;
                this.marginBottom.Height = this.marginLeft.Width;

                this.Width = (double)dispUtils.GetResource(_size, "doubleWheelRowWidth");

                this.tbTitle.Style = (Style)dispUtils.GetResource(size, "PenSelectionStyle");
                this.tbTitle.Text = StringConstants.STR_ERASER;
                this.tbTitle.Margin = (Thickness)dispUtils.GetResource(size, "pensPanelTitleMargin");

                this.pinControl.UpdateComponentSize(dispUtils, size);

                this.eraserButtonSmall.UpdateComponentSize(_dispUtils, _size);
                this.eraserButtonMedium.UpdateComponentSize(_dispUtils, _size);
                this.eraserButtonLarge.UpdateComponentSize(_dispUtils, _size);
            }
        }

        #endregion

        void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as EraserSelectorButton;
            // Only the sender is null-checked here; a sender that is not an EraserSelectorButton
            // still falls through the btn check below and does nothing.
            if (sender == null)
            {
                return;
            }

            if (btn != null)
            {
                // Un check everything but select
                foreach (UIElement element in gridEraserButtons.Children)
                {
                    var btn2 = element as EraserSelectorButton;
                    if (btn2 != null)
                    {
                        // Compares by reference, so only the clicked button ends up checked and
                        // every other size button in the grid is cleared.
                        btn2.IsChecked = btn2 == sender;
                    }
                }

                // Fire the event
                if (EraserSizeChanged != null)
                {
                    EraserSizeChanged(btn.EraserSize);
                }
            }
        }

        public void WheelToggle()
        {
        }
    }

    class EraserSelectorButton : BoardAwareControls.BoardToggleButton, ISizingComponent
    {
        public EraserSize EraserSize { get; set; }

        Rectangle _content;

        public EraserSelectorButton()
        {
            var dict = XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/pens.xaml" );
            if (dict != null)
            {
                // The dictionary is merged before TryFindResource below; without it
                // "eraser_circle" may not resolve, and the rectangle gets a null fill.
                Resources.MergedDictionaries.Add(dict);
            }

            _content = new Rectangle();
            _content.Fill = (Brush)TryFindResource("eraser_circle");
            _content.HorizontalAlignment = HorizontalAlignment.Center;
            _content.VerticalAlignment = VerticalAlignment.Center;
            this.Content = _content;
        }

        internal void CheckOnMatch(EraserInkTool eraser)
        {
            // Compares the integer values of the two sizes, so a null eraser or a different size
            // unchecks the button.
            this.IsChecked = (eraser != null) && ((int)eraser.EraserSize == (int)EraserSize);
        }

        #region ISizingComponent Members

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double max = (double)dispUtils.GetResource(size, "doubleEraserButtonImageSize");
            double height = max;

            // Example: with a max of 40, the Small circle is 24, Medium is 30 and Large is 36. Any
            // other EraserSize keeps the full 40.
            switch (EraserSize)
            {
                case EraserSize.Small: height *= 0.6; break;
                case EraserSize.Medium: height *= 0.75; break;
                case EraserSize.Large: height *= 0.9; break;
            }

            _content.Width = height;
            _content.Height = height;

            // The button is sized for the largest circle plus padding, so all three buttons have
            // equal footprints whatever circle they hold. With a max of 40 the margin is 10.
            this.Width = max + Padding.Left + Padding.Right;
            this.Height = max + Padding.Top + Padding.Bottom;

            this.Style = (Style)dispUtils.GetResource(size, "DefaultButtonStyle");
            this.Margin = new Thickness(max / 4);
        }
        #endregion
    }
}

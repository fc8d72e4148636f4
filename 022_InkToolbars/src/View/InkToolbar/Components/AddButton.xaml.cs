/*
 * Shows a square add button whose background follows IsEnabled: UpdateComponentSize loads an
 * enabled and a disabled brush for the toolbar size, and the IsEnabledChanged handler swaps
 * between them from then on.
 */
using System.Windows;
using System.Windows.Media;
using DraveZo;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for AddButton.xaml
    /// </summary>
    public partial class AddButton : ISizingComponent
    {
        public AddButton()
        {
            InitializeComponent();

            this.IsEnabledChanged += AddButton_IsEnabledChanged;
        }

        private void AddButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue holds the new IsEnabled value boxed as a bool; both brushes come from the
            // last UpdateComponentSize call.
            this.Background = ((bool)e.NewValue) ? _enabledBackground : _disabledBackground;
        }

        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _enabledBackground = (Brush)dispUtils.GetResource(size, "HighlightBlue");
            _disabledBackground = (Brush)dispUtils.GetResource(size, "TrayPanelTabDarkBrush");

            this.Background = (IsEnabled) ? _enabledBackground : _disabledBackground;

            this.Width = (double)dispUtils.GetResource(size, "doubleFavoriteButtonSize");
            // Height copies Width so the button stays square.
            this.Height = this.Width;
        }

        private Brush _enabledBackground;
        private Brush _disabledBackground;

        #endregion

    }
}

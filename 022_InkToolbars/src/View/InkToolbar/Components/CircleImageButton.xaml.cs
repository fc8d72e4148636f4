/*
 * A square toggle button that raises its own Pressed event on every Click and switches its border
 * between a selected and a normal brush as it is checked and unchecked. UpdateComponentSize must
 * run first: it reads the size, background and both brushes from DisplayUtils, and until then the
 * checked handlers leave BorderBrush alone because both brush fields are still null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for CircleImageButton.xaml
    /// </summary>
    public partial class CircleImageButton : BoardToggleButton
    {
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        private SolidColorBrush _normalBorderBrush;
        private SolidColorBrush _selectedBorderBrush;

        /// <summary>
        /// Raised from the Click handler, so it fires on every click whether the click checks or
        /// unchecks the button.
        /// </summary>
        public event EventHandler Pressed;

        public void RaisePressed()
        {
            if (this.Pressed != null)
            {
                this.Pressed(this, EventArgs.Empty);
            }
        }

        public CircleImageButton()
        {
            InitializeComponent();

            this.Click += new RoutedEventHandler(CircleImageButton_Click);
        }

        void CircleImageButton_Click(object sender, RoutedEventArgs e)
        {
            RaisePressed();
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            this._dispUtils = dispUtils;
            this._size = size;

            // Set border thickness based on size
            this.Background = (SolidColorBrush)dispUtils.GetResource(size, "WheelBackgroundBrush");
            // The stroke width from resources is scaled by the toolbar size factor. For example, a
            // stroke of 2 with factor 1.5 gives a border of 3 on every side.
            Double desiredBorderWidth = (Double)dispUtils.GetResource(size, "doubleCenterCircleStrokeWidth") * dispUtils.GetSizeFactor(size);
            this.BorderThickness = new Thickness(desiredBorderWidth);

            // So that the center circle will correctly exist the width of the content after the border is applied,
            // must add 2 times the border width to it
            this.Width = (Double)dispUtils.GetResource(size, "tbItemFavorites_Size") + desiredBorderWidth * 2.0;
            this.Height = this.Width;

            this._selectedBorderBrush = (SolidColorBrush)this._dispUtils.GetResource(this._size, "SelectionOutlineBlue"); ;

            this._normalBorderBrush = (SolidColorBrush)dispUtils.GetResource(size, "FavouriteDefaultShortcutBorderBrush");

            // Syncs the border with the current state, because OnChecked and OnUnchecked do not
            // run again for a state set before the brushes existed; an indeterminate (null)
            // IsChecked keeps the current brush.
            if (IsChecked.HasValue && IsChecked.Value == true && _selectedBorderBrush != null)
            {
                this.BorderBrush = this._selectedBorderBrush;
            }

            if (IsChecked.HasValue && IsChecked.Value == false && _normalBorderBrush != null)
            {
                this.BorderBrush = this._normalBorderBrush;
            }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);

            if (this._selectedBorderBrush != null)
            {
                this.BorderBrush = this._selectedBorderBrush;
            }
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);

            if (this._normalBorderBrush != null)
            {
                this.BorderBrush = this._normalBorderBrush;
            }
        }
    }
}

/*
 * Provides a scroll arrow button half as wide as the toolbar grid cell, drawing a triangle polygon
 * that points left or right. The triangle needs three inputs: the grid size from `SetGridSize`,
 * the direction from `IsLeftButton`, and the styles from `UpdateComponentSize`. Each of these
 * three methods rebuilds the triangle only once the other two are present, so they may be called
 * in any order. Touch changes swap the polygon between the default and touched styles.
 */
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using System.Windows;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for ScrollButton.xaml
    /// </summary>
    public partial class ScrollButton : BoardGrid, ISizingComponent
    {
        /// <summary>
        /// This is null until `IsLeftButton` is set, which lets "not yet known" be told apart from
        /// "right".
        /// </summary>
        bool? _isLeftButton;
        double _gridSize;
        Style _polyStyleDefault;
        Style _polyStyleTouched;

        public ScrollButton()
        {
            InitializeComponent();
        }

        public void SetGridSize(double gridSize)
        {
            _gridSize = gridSize;
            this.Width = gridSize / 2;
            this.Height = gridSize;
            if (_isLeftButton.HasValue && _polyStyleDefault != null) ConfigurePoly();
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            Style = dispUtils.GetResource(size, "NBToolbarScrollButtonStyle") as Style;
            _polyStyleDefault = dispUtils.GetResource(size, "ScrollButtonPolyStyleDefault") as Style;
            _polyStyleTouched = dispUtils.GetResource(size, "ScrollButtonPolyStyleTouched") as Style;
            // This resets the polygon to the default style, even if the button is touched at the
            // time of the call.
            poly.Style = _polyStyleDefault;

            if (_gridSize != 0 && _isLeftButton.HasValue)
                ConfigurePoly();
        }

        protected override void OnIsTouchedChanged(DependencyPropertyChangedEventArgs args)
        {
            poly.Style = (bool)args.NewValue ? _polyStyleTouched : _polyStyleDefault;
            base.OnIsTouchedChanged(args);
        }

        public bool IsLeftButton
        {
            // An unset direction reads as false, meaning a right button.
            get { return _isLeftButton == true; }
            set
            {
                _isLeftButton = value;
                if (_gridSize != 0 && _polyStyleDefault != null)
                    ConfigurePoly();
            }
        }

        void ConfigurePoly()
        {
            // Example: `_gridSize` 40 gives `size` 20. A left button then gets (18,10), (18,30)
            // and (2,20), a triangle pointing left with a 2 inset. A right button gets (2,10),
            // (2,30) and (18,20). The first point is repeated to close the outline.
            double size = _gridSize / 2;
            poly.Width = size;
            poly.Height = _gridSize;
            poly.Stretch = Stretch.None;

            PointCollection polyPoints = new PointCollection();
            if (_isLeftButton == true)
            {
                polyPoints.Add(new Point(size - 2, size / 2));
                polyPoints.Add(new Point(size - 2, _gridSize - (size / 2)));
                polyPoints.Add(new Point(2, size));
                polyPoints.Add(new Point(size - 2, size / 2));
            }
            else
            {
                polyPoints.Add(new Point(2, size / 2));
                polyPoints.Add(new Point(2, _gridSize - (size / 2)));
                polyPoints.Add(new Point(size - 2, size));
                polyPoints.Add(new Point(2, size / 2));
            }
            poly.Points = polyPoints;
        }
    }
}

/*
 * A label that shows one toolbar item's wheel icon and places itself on a circle around a center
 * point. The content is picked from the item's pressed, red or normal icon. It is picked again
 * when IsPressed changes or when RefreshUI switches the red flag. CenterPoint, Radius and Angle
 * are dependency properties. A change to any of them recomputes the Margin from all three, which
 * puts the item's center on the circle. Angle is coerced into the 0 to 2π range before its change
 * callback runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for CircleControlItem.xaml
    /// </summary>
    public partial class CircleControlItem : Label
    {
        /// <summary>
        /// The item is stored before SetContent runs, because SetContent reads its icons. The
        /// padding and alignments are set after InitializeComponent, so these local values are the
        /// last ones assigned.
        /// </summary>
        public CircleControlItem(ToolbarItem item)
        {
            _toolbarItem = item;

            InitializeComponent();

            Padding = new Thickness(0);
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;

            // On construction IsPressed and the red flag are both false, so the normal wheel icon
            // is shown.
            SetContent(IsPressed);
        }

        #region private methods

        private void SetContent(Boolean isPressed)
        {
            // The pressed icon beats both colour variants. If the chosen icon is null, the current
            // content stays in place.
            FrameworkElement button = _isRedToolbar ? _toolbarItem.WheelIconRed : _toolbarItem.WheelIcon;
            button = isPressed ? _toolbarItem.WheelIconPressed : button;
            if (button != null && Content != button)
            {
                Content = null;
                Content = button;
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// The new flag only takes effect while the item is not pressed, because a pressed item
        /// keeps showing its pressed icon.
        /// </summary>
        internal void RefreshUI(Boolean isRedToolbar)
        {
            _isRedToolbar = isRedToolbar;
            SetContent(IsPressed);
        }

        #endregion

        #region public properties

        public ToolbarItem ToolbarItem { get { return _toolbarItem; } }

        #endregion

        #region private methods

        /// <summary>
        /// The angle is measured from straight down toward the right: x uses sin and y uses cos,
        /// with y growing downward. Example: center (100,100), radius 50, angle 0 and no size gives
        /// left = -16 and top = 34, so the margin is (84,134). That places the 32-pixel square
        /// centered directly below the center point.
        /// </summary>
        private void SetPosition(Point centerPoint, Double radius, Double angle)
        {
            // A Width or Height that is NaN (Auto) or 0 falls back to the 32-pixel touch size.
            // This keeps the centering offset meaningful before a size is set.
            Double squareWidth = !Double.IsNaN(Width) && Width != 0 ? Width : _defaultTouchSize;
            Double squareHeight = !Double.IsNaN(Height) && Height != 0 ? Height : _defaultTouchSize;
            Double left = (Math.Sin(angle) * radius - squareWidth / 2);
            Double top = (Math.Cos(angle) * radius - squareHeight / 2);

            Margin = new Thickness(centerPoint.X + left, centerPoint.Y + top, 0, 0);
        }

        #endregion

        #region public properties

        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        /// <summary>
        /// The static callbacks cast the sender with as and forward to the instance, so they rely
        /// on being registered only on CircleControlItem.
        /// </summary>
        private static void OnCenterPointPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CircleControlItem).OnCenterPointChanged(args);
        }

        void OnCenterPointChanged(DependencyPropertyChangedEventArgs args)
        {
            SetPosition((Point)args.NewValue, Radius, Angle);
        }

        public Double Radius
        {
            get { return (Double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        private static void OnRadiusPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CircleControlItem).OnRadiusChanged(args);
        }

        void OnRadiusChanged(DependencyPropertyChangedEventArgs args)
        {
            SetPosition(CenterPoint, (Double)args.NewValue, Angle);
        }

        #region OriginalAngle

        /// <summary>
        /// A plain CLR property that no positioning code here reads, so setting it does not move
        /// the item.
        /// </summary>
        public Double OriginalAngle { get; set; }

        #endregion  // OriginalAngle

        #endregion

        #region Angle

        public Double Angle
        {
            get { return (Double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        // Coerces Angle to be between 0 and 2 PI radians.
        private static object CoerceAngle(DependencyObject d, object value)
        {
            // Example: -π/2 becomes (-π/2 % 2π) + 2π = 3π/2, and 5π becomes π. Exactly -2π becomes
            // 2π after the first step and then 0 after the second.
            Double angle = (Double)value;

            // Convert to 0 - 2 PI range
            if (angle < 0) angle = angle % (2 * Math.PI) + 2 * Math.PI;
            // Negative inputs have already been shifted into (0, 2π]. This step folds anything at
            // or above 2π back below it.
            if (angle > 0) angle %= 2 * Math.PI;

            return angle;
        }

        private static void OnAnglePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CircleControlItem).OnAngleChanged(args);
        }

        void OnAngleChanged(DependencyPropertyChangedEventArgs args) { SetPosition(CenterPoint, Radius, (Double)args.NewValue); }

        #endregion  // Angle

        #region IsPressed

        public Boolean IsPressed
        {
            get { return (Boolean)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        private static void OnIsPressedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CircleControlItem).OnIsPressedChanged(args);
        }

        /// <summary>
        /// Releasing the item restores the red or normal icon, according to the flag last passed to
        /// RefreshUI.
        /// </summary>
        void OnIsPressedChanged(DependencyPropertyChangedEventArgs args)
        {
            SetContent((Boolean)args.NewValue);
        }

        #endregion  // IsPressed

        /// <summary>
        /// Fallback square size used by SetPosition when Width or Height is unset.
        /// </summary>
        private const Double _defaultTouchSize = 32;
        private ToolbarItem _toolbarItem;
        private Boolean _isRedToolbar;

        /// <summary>
        /// WPF does not raise changed callbacks for default values, so the Margin is first computed
        /// when one of these position properties is assigned.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register("CenterPoint", typeof(Point), typeof(CircleControlItem), new UIPropertyMetadata(new Point(0, 0), OnCenterPointPropertyChanged));
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(Double), typeof(CircleControlItem), new UIPropertyMetadata((Double)0, OnRadiusPropertyChanged));

        /// <summary>
        /// Only Angle has a coerce callback, so OnAngleChanged always receives a value already
        /// folded into the 0 to 2π range.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(Double), typeof(CircleControlItem), new UIPropertyMetadata((Double)0.0001, OnAnglePropertyChanged, CoerceAngle));
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(Boolean), typeof(CircleControlItem), new UIPropertyMetadata(false, OnIsPressedPropertyChanged));
    }
}

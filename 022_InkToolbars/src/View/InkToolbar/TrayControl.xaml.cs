/*
 * Hosts the tray panel of the current ToolbarItem under the toolbar, with a triangular connector
 * and a right-hand shadow border sized from display resources. UpdateComponentSize caches the
 * DisplayUtils and size, builds the connector and the fade storyboards, and resizes the hosted
 * panel. It must run before RefreshConnectorMargin, and before any move into Extended, because
 * both read that cache or those storyboards. Crossing into or out of Extended starts the arrival
 * or departure storyboard. OnTrayStateChange fires at once with animationComplete false and again
 * with true when a storyboard finishes. EnableBottomShadow and OnShadowWidthChanged share
 * _leftMargin and _shadowThickness to decide whether a bottom shadow is drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;
using UTAPI;
namespace InkToolbars.View.InkToolbar {
	/// <summary>
	/// Interaction logic for TrayControl.xaml
	/// </summary>
	public partial class TrayControl : ShadowedBoardGrid, ISizingComponent {
		private ToolbarItem _currentComponent;
		public ToolbarItem ToolbarItem {
			get {
				return _currentComponent;
			}
			set {
				_currentComponent = value;
				// The grid holds at most one panel: it is cleared first, and only a TrayPanel that
				// is a UIElement is added back.
				gridTray.Children.Clear();
				if(value != null && value.TrayPanel != null && value.TrayPanel is UIElement) {
					gridTray.Children.Add( value.TrayPanel as UIElement );
				}
				polyConnectorV.Visibility = _currentComponent == null || _currentComponent.TrayPanel == null ? Visibility.Hidden : Visibility.Visible;
			}
		}
		private DisplayUtils _dispUtils;
		private ToolbarSize _size;
		private Storyboard _activeTrayOpacityAnimation;
		private Storyboard _trayArrivalAnimation;
		private Storyboard _trayDepartureAnimation;
		private bool ignoreCompletedEvent = false;

		private void CreateArrivalAndDepartureAnimations( DisplayUtils dispUtils, ToolbarSize size ) {
			// Old storyboards are unhooked before being replaced, so repeated sizing calls never
			// leave extra Completed handlers behind.
			if (_trayArrivalAnimation != null)
				_trayArrivalAnimation.Completed -= _animation_Completed;
			if (_trayDepartureAnimation != null)
				_trayDepartureAnimation.Completed -= _animation_Completed;

			var duration = (double)dispUtils.GetResource(size, "doubleTrayArrivalAnimationDurationMs");

			// Arrival is built with target 1 and departure with target 0, both with the same
			// resource-defined duration.
			_trayArrivalAnimation = new ElementOpacityStoryboard(this, 1, duration);
			_trayDepartureAnimation = new ElementOpacityStoryboard(this, 0, duration);

			_trayArrivalAnimation.Completed += _animation_Completed;
			_trayDepartureAnimation.Completed += _animation_Completed;
		}

		private void _animation_Completed(object sender, EventArgs e) {
			// Both arguments carry the current state, because the transition itself was already
			// reported when the animation began.
			if(!ignoreCompletedEvent && OnTrayStateChange != null) {
				OnTrayStateChange(InteractionState, InteractionState, true);
			}
			// The suppression flag covers a single Completed call and is reset whether or not the
			// event was skipped.
			ignoreCompletedEvent = false;
		}

		public event TrayStateChangeDelegate OnTrayStateChange;
		public delegate void TrayStateChangeDelegate(InteractionState oldState, InteractionState newState, bool animationComplete);
		private double _shadowAllowance = 6;
		private double _shadowThickness = 2;
		private double _shadowOffset = 4;
		public TrayControl() {
			this.InitializeComponent();
		}
		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size) {
			this.gridTray.FlowDirection = dispUtils.FlowDirection;
			_dispUtils = dispUtils;
			_size = size;

			var style = dispUtils.GetResource(size, "TrayStyle");
			if (style != null && style is Style) {
				gridTray.Style = style as Style;
			}

			var connectorVWidth = (double)dispUtils.GetResource(size, "TrayControlConnectorVWidth");
			polyConnectorV.Width = connectorVWidth;
			// The connector's height is half its width. For a width of 20 the points are (0,0),
			// (20,0) and (10,10), and the last point closes the path back to the origin, giving a
			// downward-pointing triangle.
			polyConnectorV.Height = connectorVWidth/2;
			var points = new List<Point>();
			points.Add(new Point(0,0));
			points.Add(new Point(connectorVWidth,0));
			points.Add(new Point(connectorVWidth/2,connectorVWidth/2));
			points.Add(new Point(0,0));
			polyConnectorV.Points = new PointCollection(points);
			polyConnectorV.Fill = (Brush) dispUtils.GetResource(size, "TrayPanelBackgroundBrush");

			SetPolyConnectorMargin();
			CreateArrivalAndDepartureAnimations( dispUtils, size );

			// The hosted panel is resized along with the tray so both use the same size resources.
			if(_currentComponent != null && _currentComponent.TrayPanel != null) {
				_currentComponent.TrayPanel.UpdateComponentSize(dispUtils, size);
			}

			SetShadowBrush((SolidColorBrush)dispUtils.GetResource(size,"brushShadowBrush"));
			SetShadowProperties((double)(_dispUtils.GetResource(_size, "doubleShadowAllowance")), (double)(_dispUtils.GetResource(_size, "doubleShadowOffset")), (double)(_dispUtils.GetResource(_size, "doubleShadowWidthNormal")));
		}
		private void SetPolyConnectorMargin(double wheelLeftOffset = 0) {
			polyConnectorV.Visibility = _currentComponent == null || _currentComponent.TrayPanel == null ? Visibility.Hidden : Visibility.Visible;
			double left = 0;
			var vWidth = (double)_dispUtils.GetResource(_size, "TrayControlConnectorVWidth");

			//Setting left alignment where appropriate for the content of the panel
			if(_currentComponent == null || _currentComponent.TrayPanel == null || !_currentComponent.TrayPanel.ShouldLeftAlignArrow()) {
				// The default arrow centres its tip on the resource offset, shifted by
				// wheelLeftOffset. With offset 40, width 20 and no shift, left is 30 and the tip
				// sits at 40.
				left = (double)_dispUtils.GetResource(_size, "doublePolyConnectorOffset") - vWidth / 2 + wheelLeftOffset;
			} else {
				// The left-aligned arrow is centred over a span of the help font size that starts
				// 2 units in. With font size 24 and width 20, left is 4.
				left = 2 + ((double)_dispUtils.GetResource(_size, "doubleHelpFontSize") - vWidth) / 2;
			}
			// A negative bottom margin of half the width lets the triangle hang below the grid by
			// its full height.
			this.polyConnectorV.Margin = new Thickness(left, 0, 0, 0 - (vWidth / 2));

		}

		internal void RefreshConnectorMargin(double leftOffset) {
			SetPolyConnectorMargin(leftOffset);
		}

		public void RefreshComponentSize() {
			UpdateComponentSize(_dispUtils, _size);
		}

		public InteractionState InteractionState {
			get { return (InteractionState) GetValue(InteractionStateProperty); }
			set { SetValue(InteractionStateProperty, value); }
		}

		public static readonly DependencyProperty InteractionStateProperty = DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(TrayControl), new UIPropertyMetadata(InteractionState.Hidden, OnInteractionStatePropertyChanged));

		private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			var unknown = obj as TrayControl;
			if(unknown != null)
				unknown.OnInteractionStateChanged(args);
		}

		private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args) {
			var oldState = (InteractionState)args.OldValue;
			var newState = (InteractionState)args.NewValue;

			// Only crossings of the Extended boundary animate. Moves between other states only
			// notify subscribers.
			if (oldState != InteractionState.Extended && newState == InteractionState.Extended) { // Tray arrives
				if (_activeTrayOpacityAnimation != null) {
					// Removing a storyboard mid-run sets the flag so that the next Completed call
					// does not report a finished animation.
					ignoreCompletedEvent = true;
					_activeTrayOpacityAnimation.Remove();
				}
				_activeTrayOpacityAnimation = _trayArrivalAnimation;
				_activeTrayOpacityAnimation.Begin();
			}
			if (oldState == InteractionState.Extended && newState != InteractionState.Extended) { // Tray leaves
				if (_activeTrayOpacityAnimation != null) {
					ignoreCompletedEvent = true;
					_activeTrayOpacityAnimation.Remove();
				}
				_activeTrayOpacityAnimation = _trayDepartureAnimation;
				_activeTrayOpacityAnimation.Begin();
			}
			if(OnTrayStateChange != null) {
				OnTrayStateChange(oldState, newState, false);
			}
		}
		public void SetShadowBrush(Brush brush) {
			shadowBorder.BorderBrush = brush;
		}
		private void SetShadowProperties(double allowance, double offset, double width) {
			_shadowAllowance = allowance;
			_shadowOffset = offset;
			// The row height is kept at zero because the bottom shadow comes from
			// EnableBottomShadow's border edge and margin, not from a grid row.
			shadowRow.Height = new GridLength(0);
			shadowCol.Width = new GridLength(allowance);
			ShadowWidth = width;
		}
		private double _leftMargin;
		/// <summary>
		/// The left margin doubles as the switch for the bottom shadow. A non-zero value enables
		/// the bottom border and a -3 bottom margin.
		/// </summary>
		public void EnableBottomShadow(bool bEnable, double leftMargin) {
			// An enable with a margin of zero or less behaves like a disable. For
			// EnableBottomShadow(true, 12) with thickness 2, allowance 6 and offset 4, the border
			// becomes (0,0,2,2) and the margin (12,4,4,-3). When disabled, they are (0,0,2,0) and
			// (0,4,4,0).
			_leftMargin = bEnable ? leftMargin : 0;
			ShadowWidth = _shadowThickness;
			shadowBorder.BorderThickness = new Thickness(0, 0, _shadowThickness, _leftMargin > 0 ? _shadowThickness : 0);
			shadowRow.Height = new GridLength(0);
			SetShadowMargin();
		}
		/// <summary>
		/// Offset horizontal and vertical margins based on visibility
		/// </summary>
		private void SetShadowMargin() {
			shadowBorder.Margin = new Thickness(_leftMargin, _shadowOffset, _shadowAllowance - _shadowThickness, _leftMargin > 0 ? -3 : 0);
		}
		protected override void OnShadowWidthChanged(DependencyPropertyChangedEventArgs args) {
			_shadowThickness = (double)args.NewValue;
			// The bottom edge is tied to _leftMargin so a change in width keeps the bottom shadow
			// state that EnableBottomShadow set.
			shadowBorder.BorderThickness = new Thickness(0, 0, _shadowThickness, _leftMargin > 0 ? _shadowThickness : 0);
			SetShadowMargin();
		}

	}
}

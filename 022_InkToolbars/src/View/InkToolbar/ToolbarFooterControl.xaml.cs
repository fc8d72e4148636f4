/*
 * Shows a footer strip whose background follows a pen colour, with a right and bottom shadow
 * border whose sizes come from display resources. Changes to InteractionState switch visibility
 * and opacity, then recompute the shadow margin. UpdateComponentSize loads the size-specific
 * brushes and shadow metrics, then reapplies the stored pen colour so a default colour can fall
 * back to the freshly loaded brush. Touch contacts on the inner grid are translated into this
 * control's coordinates and forwarded. A click drops the parent window from Active or Extended to
 * Idle, clears the drag flag and logs the click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;
using UTAPI;
namespace InkToolbars.View.InkToolbar {
	/// <summary>
	/// Interaction logic for ToolbarFooterControl.xaml
	/// </summary>
	public partial class ToolbarFooterControl : ShadowedBoardGrid, ISizingComponent {
		public static readonly DependencyProperty InteractionStateProperty = DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(ToolbarFooterControl), new UIPropertyMetadata(InteractionState.Hidden, OnInteractionStatePropertyChanged));
		public InteractionState InteractionState {
			get { return (InteractionState) GetValue(InteractionStateProperty); }
			set { SetValue(InteractionStateProperty, value); }
		}
		private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
			var unknown = obj as ToolbarFooterControl;
			unknown?.OnInteractionStateChanged(args);
		}

		private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args) {
			var oldState = (InteractionState)args.OldValue;
			var newState = (InteractionState)args.NewValue;
			// Idle and Hidden both hide the footer, but only Idle also zeroes Opacity; every other
			// state shows it at full opacity.
			if (newState == InteractionState.Idle) {
				Opacity = 0;
				Visibility = Visibility.Hidden;
			} else if (newState == InteractionState.Hidden) {
				Visibility = Visibility.Hidden;
			} else {
				Opacity = 1;
				Visibility = Visibility.Visible;
			}
			// The vertical shadow margin depends on whether the state is Idle, so it is recomputed
			// on every change.
			SetShadowMargin();
		}
		private Color _phsyicalPenColor;
		private Brush _defaultBackgroundBrush;
		private double _shadowAllowance = 6;
		private double _shadowThickness = 2;
		private double _shadowOffset = 4;
		public ToolbarFooterControl() {
			InitializeComponent();
		}
		private ExtendedToolbarWindow _parentWindow;
		private double _defaultAttributionTextBlockWidth;
		public void OnLoaded(object sender, RoutedEventArgs e) {
			_parentWindow = (ExtendedToolbarWindow)Window.GetWindow(this);
		}
		public void SetPhysicalPenColor(Color color) {
			this._phsyicalPenColor = color;

			// A default colour falls back to the resource brush only once UpdateComponentSize has
			// loaded it; before that, even the default colour becomes a SolidColorBrush.
			if (color == default(Color) && _defaultBackgroundBrush != null) {
				mainFooterGrid.Background = _defaultBackgroundBrush;
			} else {
				mainFooterGrid.Background = new SolidColorBrush(color);
			}
		}
		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size) {
			FlowDirection = dispUtils.FlowDirection;

			_defaultAttributionTextBlockWidth = (double) dispUtils.GetResource(size, "AttributionTextBlockWidth");
			this.attrDisplay.UpdateComponentSize(dispUtils, size);

			// This only collapses the icon; SelectedAttributionName is what makes it visible
			// again.
			if ( string.IsNullOrEmpty( attrDisplay.textBlockAttributionName.Text ) ) {
				attrDisplay.imageAttributionIcon.Visibility = Visibility.Collapsed;
			}

			_defaultBackgroundBrush = (SolidColorBrush)dispUtils.GetResource(size, "brushDefaultFooterBackground");
			// Reapplying the stored colour lets a default colour pick up the brush loaded on the
			// line above.
			SetPhysicalPenColor(_phsyicalPenColor);
			SetShadowBrush((SolidColorBrush) dispUtils.GetResource(size, "brushShadowBrush"));
			SetShadowProperties((double)dispUtils.GetResource(size, "doubleShadowAllowance"), (double)dispUtils.GetResource(size, "doubleShadowOffset"), (double)dispUtils.GetResource(size, "doubleShadowWidthNormal"));
		}
		private void BoardGrid_Click(object sender, EventArgs e) {
			if(_parentWindow != null) {
				// Only Active and Extended collapse to Idle; a click in any other state leaves the
				// window state unchanged.
				if(_parentWindow.InteractionState == InteractionState.Active || _parentWindow.InteractionState == InteractionState.Extended) {
					_parentWindow.InteractionState = InteractionState.Idle; 
				}
			}
			this.IsDragging = false;

			( new Event( UTEnum.Events.INTERACTION__INK_TOOLBAR_FOOTER, UTEnum.Methods.CLICK ) ).log();
		}
		
		public void SetShadowBrush(Brush brush) {
			shadowBorder.BorderBrush = brush;
		}
		private void SetShadowProperties(double allowance, double offset, double width) {
			_shadowAllowance = allowance;
			_shadowOffset = offset;
			shadowCol.Width = new GridLength(allowance);
			shadowRow.Height = new GridLength(allowance);
			ShadowWidth = width;
		}
		/// <summary>
		/// Offset horizontal and vertical margins based on visibility
		/// </summary>
		private void SetShadowMargin() {
			// Only Idle gets a top margin. With offset 4, allowance 6 and thickness 2, Idle gives
			// Thickness(4,4,4,4) and every other state gives (4,0,4,4).
			double vertMargin = InteractionState == InteractionState.Idle ? _shadowOffset : 0;
			shadowBorder.Margin = new Thickness(_shadowOffset, vertMargin, _shadowAllowance - _shadowThickness, _shadowAllowance - _shadowThickness);
		}
		protected override void OnShadowWidthChanged(DependencyPropertyChangedEventArgs args) {
			_shadowThickness = (double)args.NewValue;
			// The border is drawn on the right and bottom only, and the margin is refreshed
			// because it subtracts the new thickness.
			shadowBorder.BorderThickness = new Thickness(0, 0, _shadowThickness, _shadowThickness);
			SetShadowMargin();
		}
		private void mainFooterGrid_ContactDown(int contactId, System.Windows.Point pt, Size size) {
			// Points arrive relative to mainFooterGrid and are moved into this control's space
			// before the base grid receives them.
			SendContactDown(contactId, mainFooterGrid.TranslatePoint(pt, this), size);
		}

		private void mainFooterGrid_ContactUp(int contactId, System.Windows.Point pt, Size size) {
			SendContactUp(contactId, mainFooterGrid.TranslatePoint(pt, this), size);
		}

		private bool dragging = false;
		private bool IsDragging {
			get {
				return dragging;
			}
			set {
				dragging = value;
			}
		}
		
		private void mainFooterGrid_ContactMove(int contactId, System.Windows.Point pt, Size size) {
			// Any move marks the gesture as a drag; BoardGrid_Click clears the flag again.
			IsDragging = true;
		}

		/// <summary>
		/// This property is write-only. A null or empty name collapses the icon and any other name
		/// shows it.
		/// </summary>
		public string SelectedAttributionName {
			set {
				if (string.IsNullOrEmpty(value)) {
					attrDisplay.imageAttributionIcon.Visibility = Visibility.Collapsed;
				} else {
					attrDisplay.imageAttributionIcon.Visibility = Visibility.Visible;
				}
				attrDisplay.textBlockAttributionName.Text = value;
			}
		}

	}
}

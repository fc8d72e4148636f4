/*
 * Runs the toolbar's main wheel: a tool ring around a central pen display, with dock, help and
 * settings corner buttons and an optional connector triangle below. UpdateComponentSize pulls
 * sizes, brushes and durations from display resources and builds the opacity storyboards, so it
 * must run before any interaction-state change that starts them. Changes of the InteractionState
 * dependency property choose which storyboard runs, and when it completes the state is copied to
 * the ring and pen display. Raw touch contacts highlight the corner buttons. Click events are
 * routed by hit position to item selection, exit, help or launching the settings program.
 */
using System;
using DraveZo;
using SMARTInkWindowTracker;
using System.Windows;
using InkToolbars.Events;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar
{
	/// <summary>
	/// Interaction logic for MainWheelControl.xaml
	/// </summary>
	public partial class MainWheelControl : ShadowedBoardGrid, ISizingComponent
	{
		/// <summary>
		/// Raised for items picked on the ring and for taps on the center; center taps pass the
		/// ring's north item.
		/// </summary>
		internal event ToolbarItemSelectedHandler	ToolbarItemSelected;
		internal event EventHandler				ToolbarExit;
		internal event EventHandler				ToolbarHelp;

		/// <summary>
		/// Default radius, replaced from the doubleCentralCircleRadius resource on sizing. Clicks
		/// within this distance of the wheel center count as center taps.
		/// </summary>
		private double _circleInnerRadius = 36;
		/// <summary>
		/// These shadow values feed SetShadowMargin. The defaults apply until SetShadowProperties
		/// and the shadow-width callback replace them.
		/// </summary>
		private double _shadowAllowance = 6;
		private double _shadowThickness = 2;
		private double _shadowOffset = 4;

		/// <summary>
		/// Starts as Hidden, so the first change to Idle plays the idle-ball fade-in.
		/// </summary>
		public static readonly DependencyProperty InteractionStateProperty =
			DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(MainWheelControl),
				new UIPropertyMetadata(InteractionState.Hidden, OnInteractionStatePropertyChanged));

		public MainWheelControl()
		{
			InitializeComponent();
		}

		private ShadowedBoardGrid[]		    _dropShadowsToAnimate;

		private System.Windows.Media.Color    _physicalPenColor;
		private System.Windows.Media.Brush    _defaultFill;
		private bool						_bShowBottomConnector;
		private bool						_bIsRtoLLanguage;
		private bool						_isInteracting;

		private Storyboard					_activeWheelOpacityAnimation;
		private Storyboard					_idleBallArrivalAnimation;
		private Storyboard					_wheelArrivalAnimation;
		private Storyboard					_wheelDepartureAnimation;

		/// <summary>
		/// Write-only. It applies visibility at once, and UpdateComponentSize reapplies it.
		/// </summary>
		public bool ShowBottomConnector {set {_bShowBottomConnector = value; SetConnectorVisibility(); } }

		public void SetShadowsToAnimate(params ShadowedBoardGrid[] dropShadowsToAnimate)
		{
			_dropShadowsToAnimate = dropShadowsToAnimate;
		}

		public void SetPhysicalPenColor(System.Windows.Media.Color c)
		{
			_physicalPenColor = c;
			circleControl.SetPhysicalPenColor(c);
			centralPenDisplay.SetPhysicalPenColor(c);
		}

        public void SetCurrentTool(InkTool tool)
		{
			centralPenDisplay.SetCurrentTool(tool);
		}

		public void SetCurrentToolset(WindowEvaluationClass toolSet)
		{
			centralPenDisplay.SetCurrentToolset(toolSet);
		}

		public void SelectToolbarItemIfVisisble(ToolbarItem item)
		{
			circleControl.SelectToolbarItemIfVisisble(item);
		}

		/// <summary>
		/// Returns the background's center in screen coordinates divided by DPI, and its width
		/// divided by the horizontal DPI factor; for example, width 200 at DPIX 1.25 gives 160.
		/// </summary>
		public Point GetWheelCenterPointScreen(out double width)
		{
			width = wheelPanelBackgroundImage.Width / DPIUtils.DPIX;
			Point centerPt = new Point(wheelPanelBackgroundImage.Width / 2, wheelPanelBackgroundImage.Height / 2);
			return DPIUtils.DivideByDPI(wheelPanelBackgroundImage.PointToScreen(centerPt));
		}

		public void SetToolbarItems(ToolbarItem[] items)
		{
			circleControl.SetToolbarItems(items);
		}

		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			// Right-to-left is read from the current FlowDirection on every sizing.
			_bIsRtoLLanguage = this.FlowDirection == System.Windows.FlowDirection.RightToLeft;

			double doubleWheelImageSize        = (double)dispUtils.GetResource(size, "doubleWheelImageSize");
			wheelPanelBackgroundImage.Width  = doubleWheelImageSize;
			wheelPanelBackgroundImage.Height = doubleWheelImageSize;
			wheelPanelBackgroundImage.Fill = (System.Windows.Media.Brush)dispUtils.GetResource(size, "WheelBackgroundBrush");

			_defaultFill = (System.Windows.Media.Brush)dispUtils.GetResource(size, "SolidGreyBrush");

			centralPenDisplay.UpdateComponentSize(dispUtils, size);
			circleControl.UpdateComponentSize(dispUtils, size);

			double doubleCornerButtonMarginSize = (double)dispUtils.GetResource(size, "doubleCornerButtonMarginSize");
			double doubleCornerButtonSize       = (double)dispUtils.GetResource(size, "doubleCornerButtonSize");
			exitButton.Width = doubleCornerButtonSize;
			exitButton.Height = doubleCornerButtonSize;
			exitButton.Margin = new Thickness(doubleCornerButtonMarginSize);
			// Corner button images come from TryFindResource, not from the size-specific
			// resources. The keys dock, help and settings are the same ones the hot/normal helpers
			// extend.
			exitButton.Fill = (System.Windows.Media.Brush)TryFindResource("dock");

			helpButton.Width = doubleCornerButtonSize;
			helpButton.Height = doubleCornerButtonSize;
			helpButton.Margin = new Thickness(doubleCornerButtonMarginSize);
			helpButton.Fill = (System.Windows.Media.Brush)TryFindResource("help");

            settingButton.Width = doubleCornerButtonSize;
            settingButton.Height = doubleCornerButtonSize;
            settingButton.Margin = new Thickness(doubleCornerButtonMarginSize);
            settingButton.Fill = (System.Windows.Media.Brush)TryFindResource("settings");

			double doubleTrayControlConnectorVWidth = (double)dispUtils.GetResource(size, "TrayControlConnectorVWidth");
			polyConnectorV.Width = doubleTrayControlConnectorVWidth;
			// Builds a downward triangle of width w and height w/2, with its apex at the middle of
			// the bottom edge; for example, w = 20 gives (0,0), (20,0), (10,10), closing at (0,0).
			polyConnectorV.Height = doubleTrayControlConnectorVWidth / 2;
			var points = new List<Point>();
			points.Add(new Point(0,0));
			points.Add(new Point(doubleTrayControlConnectorVWidth,0));
			points.Add(new Point(doubleTrayControlConnectorVWidth/2, doubleTrayControlConnectorVWidth/2));
			points.Add(new Point(0,0));
			polyConnectorV.Points = new PointCollection(points);
			polyConnectorV.Fill = (System.Windows.Media.Brush)dispUtils.GetResource(size, "TrayPanelBackgroundBrush");
			// Subtracting half the width puts the apex at the resource offset. The negative bottom
			// margin of w/2 extends the triangle below its row.
			double doublePolyConnectorOffset = (double)dispUtils.GetResource(size, "doublePolyConnectorOffset") - doubleTrayControlConnectorVWidth / 2;
			polyConnectorV.Margin = new Thickness(doublePolyConnectorOffset, 0, 0, - doubleTrayControlConnectorVWidth / 2);

			SetConnectorVisibility();
			// Storyboards are rebuilt on every sizing so their durations follow the new size.
			CreateArrivalAndDepartureAnimations(dispUtils, size);
			SetShadowBrush((SolidColorBrush) dispUtils.GetResource(size, "brushShadowBrush"));
			SetShadowProperties((double) dispUtils.GetResource(size, "doubleShadowAllowance"), (double) dispUtils.GetResource(size, "doubleShadowOffset"), (double) dispUtils.GetResource(size, "doubleShadowWidthNormal"));
			// Until the first sizing, the default radius of 36 applies.
			_circleInnerRadius = (double)dispUtils.GetResource(size, "doubleCentralCircleRadius");
		}

		private void SetConnectorVisibility()
		{
			polyConnectorV.Visibility = _bShowBottomConnector ? Visibility.Visible : Visibility.Hidden;
		}
		private void CreateArrivalAndDepartureAnimations(DisplayUtils dispUtils, ToolbarSize size)
		{
			double animationDuration = (double)dispUtils.GetResource(size, "doubleWheelArrivalAnimationDurationMs");
			// The idle ball fades only the pen display, to full opacity. Arrival fades the
			// borders, connector, background, ring and corner buttons to 0.9, and departure fades
			// the same set to 0.
			_idleBallArrivalAnimation		= new ElementOpacityStoryboard(centralPenDisplay, 1, animationDuration);
			_wheelArrivalAnimation			= new MultipleElementsOpacityStoryboard(0.9, animationDuration, 
				HighlightBorder, LowlightBorder, shadowBorder, 
				polyConnectorV, wheelPanelBackgroundImage, circleControl, helpButton, 
				exitButton, settingButton);
			_wheelArrivalAnimation.Completed	+= _wheelArrivalAnimation_Completed;
			_wheelDepartureAnimation		= new MultipleElementsOpacityStoryboard(0, animationDuration,
				HighlightBorder, LowlightBorder, shadowBorder, 
				polyConnectorV, wheelPanelBackgroundImage, circleControl, helpButton,
				exitButton, settingButton);
			_wheelDepartureAnimation.Completed	+= _toolbarDepartureAnimation_Completed;
		}

		/// <summary>
		/// Both completion handlers pass the wheel's state at completion time, not the state that
		/// started the animation, to the pen display and ring.
		/// </summary>
		void _wheelArrivalAnimation_Completed(object sender, EventArgs e)
		{
			centralPenDisplay.InteractionState = this.InteractionState;
			circleControl    .InteractionState = this.InteractionState;
		}
		void _toolbarDepartureAnimation_Completed(object sender, EventArgs e)
		{
			centralPenDisplay.InteractionState = this.InteractionState;
			circleControl    .InteractionState = this.InteractionState;
		}

		/// <summary>
		/// True when this grid, the ring or the pen display reports a touch.
		/// </summary>
		public bool IsMidInteraction	{get { return IsTouched || circleControl.IsTouched || centralPenDisplay.IsTouched; }}

		public bool WindowIsTouched
		{
			get
			{
				return _isInteracting;
			}
			set
			{
				// The pen display's shadow effect changes only on a real transition, so setting
				// the same value again does nothing.
				if (_isInteracting != value)
				{
					if (value)
						centralPenDisplay.SetIdleballMovingShadowEffect();
					else
						centralPenDisplay.ResetShadowEffect();
					_isInteracting = value;
				}
			}
		}

		public InteractionState InteractionState
		{
			get { return (InteractionState)GetValue (InteractionStateProperty); }
			set { SetValue (InteractionStateProperty, value); }
		}

		static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as MainWheelControl).OnInteractionStateChanged(args);
		}

		void OnInteractionStateChanged (DependencyPropertyChangedEventArgs args)
		{
			InteractionState oldInteractionState = (InteractionState) args.OldValue;
			InteractionState newInteractionState = (InteractionState) args.NewValue;
			// Hidden to Idle fades in the idle ball and pushes the state to the children
			// immediately. The Idle to or from Active/Extended pairs push it only when their
			// storyboard completes.
			if (oldInteractionState == InteractionState.Hidden && newInteractionState == InteractionState.Idle)
			{
				if (_activeWheelOpacityAnimation != null)
					_activeWheelOpacityAnimation.Remove();
				_activeWheelOpacityAnimation = _idleBallArrivalAnimation;
				_activeWheelOpacityAnimation.Begin();
				centralPenDisplay.InteractionState = this.InteractionState;
				circleControl.InteractionState = this.InteractionState;
			}
			else if	(	(oldInteractionState == InteractionState.Idle && (newInteractionState == InteractionState.Active || newInteractionState == InteractionState.Extended))
					||	((newInteractionState == InteractionState.Idle) && (oldInteractionState == InteractionState.Active || oldInteractionState == InteractionState.Extended))
					)
			{
				// No other pair starts a storyboard. For example, Active to Extended, or any
				// change to Hidden, only updates the shadow margin below.
				if (newInteractionState == InteractionState.Active || newInteractionState == InteractionState.Extended)
				{
					if (_activeWheelOpacityAnimation != null)
						_activeWheelOpacityAnimation.Remove();
					// The pen display is forced to full opacity because the arrival storyboard
					// leaves it out; removing the running storyboard first leaves only one
					// controlling opacity.
					centralPenDisplay.Opacity = 1;
					_activeWheelOpacityAnimation = _wheelArrivalAnimation;
					_activeWheelOpacityAnimation.Begin();
				} 
				else
				{
					if (_activeWheelOpacityAnimation != null)
						_activeWheelOpacityAnimation.Remove();
					_activeWheelOpacityAnimation = _wheelDepartureAnimation;
					_activeWheelOpacityAnimation.Begin();
				}
			}
			SetShadowMargin();
		}

		protected override void OnShadowWidthChanged(DependencyPropertyChangedEventArgs args)
		{
			// The shadow is drawn as shadowBorder's right edge, so the shadow width becomes that
			// border's thickness.
			shadowBorder.BorderThickness = new Thickness(0, 0, (double) args.NewValue, 0);
			_shadowThickness = (double) args.NewValue;
			SetShadowMargin();
		}

		private void SetShadowMargin()
		{
			// Extended mode pulls the shadow's top up by 2. The right margin is allowance minus
			// thickness; for example, allowance 6 and thickness 2 give 4.
			double nudge = (InteractionState == InteractionState.Extended)? - 2 : _shadowOffset;
			shadowBorder.Margin = new Thickness(_shadowOffset, nudge, _shadowAllowance - _shadowThickness, 0);
		}

		internal void ResetState()
		{
			circleControl.ResetRotation();
		}

		public void SetShadowBrush(Brush brush)
		{
			shadowBorder.BorderBrush = brush;
		}
		
		private void SetShadowProperties(double allowance, double offset, double width)
		{
			_shadowAllowance = allowance;
			_shadowOffset = offset;
			shadowCol.Width = new GridLength(allowance);
			// Allowance and offset are stored before ShadowWidth, so any width-change handling
			// computes the margin with the new values.
			ShadowWidth = width;
		}

		private void circleControl_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e)
		{
			if (ToolbarItemSelected != null)
				ToolbarItemSelected(sender, e);
		}

		private void SetButtonHot(System.Windows.Shapes.Rectangle rc, string resourceId)
		{
			// Hot images are looked up under the normal key plus "_hot".
			rc.Fill = (System.Windows.Media.Brush) TryFindResource(resourceId + "_hot");
		}

		private void SetButtonNormal(System.Windows.Shapes.Rectangle rc, string resourceId)
		{
			rc.Fill = (System.Windows.Media.Brush) TryFindResource(resourceId);
		}

		/// <summary>
		/// Id of the contact pressing the wheel grid, where 0 means none. Moves from any other
		/// contact are ignored.
		/// </summary>
		int _currentWheelGridContact = 0;

		private void wheelGrid_ContactDown(int contactId, Point pt, Size size)
		{
			_currentWheelGridContact = contactId;
			// Each button's touch box runs 8 units past its right and bottom edges but not past
			// its left and top; for example, a 40-wide button accepts X from 0 up to 48.
			Point pt2 = this.TranslatePoint(pt, exitButton);
			if (pt2.X >= 0 && pt2.X < exitButton.Width + 8 &&
				pt2.Y >= 0 && pt2.Y < exitButton.Height + 8)
			{
				SetButtonHot(exitButton, "dock");
			}
			Point pt3 = this.TranslatePoint(pt, helpButton);
			if (pt3.X >= 0 && pt3.X < helpButton.Width + 8 &&
				pt3.Y >= 0 && pt3.Y < helpButton.Height + 8)
			{
				SetButtonHot(helpButton, "help");
			}
		    Point pt4 = this.TranslatePoint(pt, settingButton);
            if (pt4.X >= 0 && pt4.X < settingButton.Width + 8 && pt4.Y >= 0 && pt4.Y < settingButton.Height + 8)
		    {
                SetButtonHot(settingButton, "settings");
		    }
			// Only touches inside the background square set the touched flag; a corner-button
			// press outside it does not.
			Point pt1 = this.TranslatePoint(pt, wheelPanelBackgroundImage);
			if (pt1.X >= 0 && pt1.X < wheelPanelBackgroundImage.Width &&
				pt1.Y >= 0 && pt1.Y < wheelPanelBackgroundImage.Height)
			{
				WindowIsTouched = true;
			}
		}

		private void wheelGrid_ContactMove(int contactId, Point pt, Size size)
		{
			if (contactId == _currentWheelGridContact)
			{
				Point pt2 = this.TranslatePoint(pt, exitButton);
				if (pt2.X >= 0 && pt2.X < exitButton.Width + 8 &&
					pt2.Y >= 0 && pt2.Y < exitButton.Height + 8)
				{
					SetButtonHot(exitButton, "dock");
				} else { 
					SetButtonNormal(exitButton, "dock");
				}
				Point pt3 = this.TranslatePoint(pt, helpButton);
				if (pt3.X >= 0 && pt3.X < helpButton.Width + 8 &&
					pt3.Y >= 0 && pt3.Y < helpButton.Height + 8)
				{
					SetButtonHot(helpButton, "help");
				}
				else
				{
					SetButtonNormal(helpButton, "help");
				}
                Point pt4 = this.TranslatePoint(pt, settingButton);
                if (pt4.X >= 0 && pt4.X < settingButton.Width + 8 && pt4.Y >= 0 && pt4.Y < settingButton.Height + 8)
                {
                    SetButtonHot(settingButton, "settings");
                }
                else
                {
                    SetButtonNormal(settingButton, "settings");
                }
			}
		}
		private void wheelGrid_ContactUp(int contactId, Point pt, Size size)
		{
			// Lifting any contact resets all three buttons and the touch flag, whatever the
			// contact id.
			_currentWheelGridContact = 0;
			WindowIsTouched = false;
			SetButtonNormal(exitButton, "dock");
			SetButtonNormal(helpButton, "help");
			SetButtonNormal(settingButton, "settings");
		}

		private void centralPenDisplay_ContactDown(int contactId, Point pt, Size size)
		{
			WindowIsTouched = true;
			// Pen-display contacts are translated into this grid's coordinates before being
			// forwarded.
			SendContactDown(contactId, centralPenDisplay.TranslatePoint(pt, this), size);
		}


		private void centralPenDisplay_ContactUp(int contactId, Point pt, Size size)
		{
			WindowIsTouched = false;
			SendContactUp(contactId, centralPenDisplay.TranslatePoint(pt, this), size);
		}

		private void centralPenDisplay_Click(object sender, EventArgs e)
		{
			if (ToolbarItemSelected != null)
			{
                ToolbarItemSelectedEventArgs args = new ToolbarItemSelectedEventArgs(circleControl.NorthToolbarItem, true, true, GestureType.Tap, false);
				// Single taps on the pen are flagged as center-pen taps; the double-tap args below
				// are not.
				args.IsCenterPenTap = true;
				ToolbarItemSelected(this, args);
			}
		}

		private void centralPenDisplay_DoubleClick(object sender, EventArgs e)
		{
			if (ToolbarItemSelected != null)
			{
                ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(circleControl.NorthToolbarItem, true, true, GestureType.DoubleTap, false));
			}
		}

		private void wheelGrid_Click(object sender, EventArgs ea)
		{
			var ev = ea as BoardGridClickEventArgs;
			if (ev != null)
			{
				// Checks run in order: the center circle first, then dock, help and settings. For
				// example, with a 200-wide background and radius 36, a click at (130,100) is 30
				// from the center (100,100) and selects the north item.
				Point centerPt =  new Point(wheelPanelBackgroundImage.Width / 2, wheelPanelBackgroundImage.Height / 2);
				if (PointHelper.GetDistance(centerPt, ev.Location) <= _circleInnerRadius)
				{
					if (ToolbarItemSelected != null)
					{
                        ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(circleControl.NorthToolbarItem, true, true, GestureType.Tap, false));
					}

				}
				else if (IsPointInElement(ev.Location, exitButton, 0.5))
				{
					if (ToolbarExit != null)
					{
						ToolbarExit(sender, null);
					}
				}
				else if (IsPointInElement(ev.Location, helpButton, 0.5))
				{
					if (ToolbarHelp != null)
					{
						ToolbarHelp(this, EventArgs.Empty);
					}
				}
			    else if (IsPointInElement(ev.Location, settingButton, 0.5))
			    {
			        // If the launcher returns false, the settings executable in this application's
			        // base directory is started directly. Any exception from that start is logged,
			        // not thrown.
			        if (!SMARTAppLauncher.StartSMARTInkSettings(null))
			        {
			            // Ok, that didn't work! Try to start it another way
			            try
			            {
			                System.Diagnostics.Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SMARTInkSettings.exe"));
			            }
			            catch (Exception ex)
			            {
			                Logger.LogException("wheelGridClick:StartSMARTInkSettings", ex);
			            }
			        }
			    }
			}
		}

		private bool IsPointInElement(Point pt, FrameworkElement el, double gracePercentage = 0)
		{
			Point pt1 = this.TranslatePoint(pt, el);
			// Grace is a fraction of the element's actual size added on all sides. With the
			// default of 0 this is the plain bounds test, inclusive at the lower edges and
			// exclusive at the upper ones.
			if (pt1.X >= (-el.ActualWidth * gracePercentage) && (pt1.X < el.ActualWidth * (1 + gracePercentage)) &&
				pt1.Y >= (-el.ActualHeight * gracePercentage) && (pt1.Y < el.ActualHeight * (1 + gracePercentage)))
			{
				return true;
			}
			return false;
		}

		private void exitButton_Click(object sender, RoutedEventArgs e)
		{

		}
	}
}

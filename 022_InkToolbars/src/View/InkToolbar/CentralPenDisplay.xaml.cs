/*
 * Shows the current pen tool inside a toolbar, using one of two child displays (a pen one or a
 * finger one) chosen from the hosting window's toolbar type, plus a center circle that is visible
 * only in puppy-paw mode. Tool, toolset, drag and size calls are passed on to the child displays.
 * Clicks, double clicks and contacts coming back from the children are translated into this
 * control's coordinates and raised again. Edge and moving shadows are built once, cached, and
 * applied only in puppy-paw mode while flicking or touched. The finger/pen choice is re-evaluated
 * from several entry points, because the host window is not reachable while the constructor runs.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using DraveZo;
using SMARTInkWindowTracker;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar
{
	/// <summary>
	/// Interaction logic for CentralPenDisplay.xaml
	/// </summary>
	public partial class CentralPenDisplay : BoardGrid
	{
		/// <summary>
		/// Defaults to InteractionState.Hidden; each change is routed through the static callback
		/// to the instance handler.
		/// </summary>
		public static readonly DependencyProperty InteractionStateProperty = DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(CentralPenDisplay), new UIPropertyMetadata(InteractionState.Hidden, new PropertyChangedCallback(OnInteractionStatePropertyChanged)));

		/// <summary>
		/// Raised after every click from a child display, following the re-raised, translated
		/// click.
		/// </summary>
		internal event CentralPenDisplayClickedhandler CentralPenDisplayClicked;

		/// <summary>
		/// Filled by UpdateComponentSize; before that first call this and the stroke default below
		/// are null.
		/// </summary>
		private Brush _defaultCenterCircleBrush;
		private Brush _defaultCircleStrokeBrush;

		/// <summary>
		/// Set by StartFlick and EndFlick; while true, SetCurrentEffect keeps the glow even when
		/// nothing is touched.
		/// </summary>
		private bool _isFlicking;
		/// <summary>
		/// Decides which child receives tool calls and whose contacts and touched state are used.
		/// </summary>
		private bool _isFingerDisplay;
		private bool _isPuppyPaw;
		private DisplayUtils _dispUtils;
		private ToolbarSize _size;

		/// <summary>
		/// The glow most recently chosen by ShowGlow or the Set...Effect methods; it only reaches
		/// Effect through SetCurrentEffect.
		/// </summary>
		private Effect _currentEffect;
		private Effect _movingShadowEffect; 
		private Effect _rightEdgeEffect;
		private Effect _leftEdgeEffect;

		public Shape CenterCircle { get { return centerCircle; } }


		public bool IsPuppyPaw
		{
			get { return _isPuppyPaw; }
			// Both children get the "Puppy" context whatever the value is. The circles are hidden
			// through opacity, so they still take up layout space.
			set 
			{
				_isPuppyPaw = value;

				currentPenDisplay.SetContext("Puppy");
				currentFingerPenDisplay.SetContext("Puppy");

				
				centerCircle.Opacity = _isPuppyPaw ? 1 : 0;
				centerCircleStroke.Opacity = _isPuppyPaw ? 1 : 0;

				SetIsFingerIndicator();
			}
		}

		/// <summary>
		/// After InitializeComponent, assigning the drag properties to themselves pushes the base
		/// values down into the newly created children.
		/// </summary>
		public CentralPenDisplay()
		{
			InitializeComponent();
			centerCircle.Opacity = _isPuppyPaw ? 1 : 0;
			centerCircleStroke.Opacity = _isPuppyPaw ? 1 : 0;

			EnableMouseDrag = EnableMouseDrag;
			EnableWindowDrag = EnableWindowDrag;

			SetIsFingerIndicator();
		}

		/// <summary>
		/// Returns finger mode only when the host is an ExtendedToolbarWindow or IdleToolbarWindow
		/// whose ToolbarType is Finger; a null window or any other type means pen mode. Exactly one
		/// child is shown, and the other is Hidden rather than Collapsed.
		/// </summary>
		private void SetIsFingerIndicator()
		{
			ExtendedToolbarWindow toolbar = Window.GetWindow(this) as ExtendedToolbarWindow;
			_isFingerDisplay = false;

			if(toolbar != null)
			{
				_isFingerDisplay = toolbar != null && toolbar.ToolbarType == ToolbarType.Finger;
			}
			else
			{
				IdleToolbarWindow idleToolbar = Window.GetWindow(this) as IdleToolbarWindow;
				_isFingerDisplay = idleToolbar != null && idleToolbar.ToolbarType == ToolbarType.Finger;
			}

			currentFingerPenDisplay.Visibility = _isFingerDisplay ? Visibility.Visible : Visibility.Hidden;
			currentPenDisplay.Visibility = _isFingerDisplay ? Visibility.Hidden : Visibility.Visible;
		}

		/// <summary>
		/// default(Color) restores the sized default stroke brush, but only once
		/// UpdateComponentSize has stored it.
		/// </summary>
		public void SetPhysicalPenColor(Color c)
		{
			if (c == default(Color) && _defaultCircleStrokeBrush != null)
			{
				centerCircleStroke.Stroke = _defaultCircleStrokeBrush;
			}
			else
			{
				centerCircleStroke.Stroke = new SolidColorBrush(c);
			}

			SetIsFingerIndicator();
		}

		/// <summary>
		/// Only the child that is currently active gets the tool, so call SetIsFingerIndicator
		/// (directly or through other setters) after the control is placed in its window.
		/// </summary>
		public void SetCurrentTool(InkTool tool)
		{
			if (_isFingerDisplay) 
			{ 
				currentFingerPenDisplay.CurrentTool = tool;
				return; 
			}

			currentPenDisplay.CurrentTool = tool;
		}

		public void SetCurrentToolset(WindowEvaluationClass evaluationClass)
		{
			if(_isFingerDisplay) 
			{ 
				currentFingerPenDisplay.SetCurrentToolset(evaluationClass);
				return; 
			}
			currentPenDisplay.SetCurrentToolset(evaluationClass);
		}	

		/// <summary>
		/// The setter reaches both children whatever the mode; the null checks cover calls made
		/// before the named children exist.
		/// </summary>
		public override bool EnableWindowDrag
		{
			get
			{
				return base.EnableWindowDrag;
			}
			set
			{
				if (currentPenDisplay != null)
				{
					currentPenDisplay.EnableWindowDrag = value;
				}

				if (currentFingerPenDisplay != null)
				{
					currentFingerPenDisplay.EnableWindowDrag = value;
				}

				base.EnableWindowDrag = value;
			}
		}

		public override bool EnableMouseDrag
		{
			get
			{
				return base.EnableMouseDrag;
			}
			set
			{
				if (currentPenDisplay != null)
				{
					currentPenDisplay.EnableMouseDrag = value;
				}

				if (currentFingerPenDisplay != null)
				{
					currentFingerPenDisplay.EnableMouseDrag = value;
				}

				base.EnableMouseDrag = value;
			}
		}

		/// <summary>
		/// Resource values are looked up for the given size and then scaled. For example, radius
		/// 20, stroke 4 and factor 1.5 give a 60x60 circle and a 66x66 stroke ellipse with
		/// thickness 6. The radius key depends on IsPuppyPaw, so set that first.
		/// </summary>
		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			if((_dispUtils == null || _size != size))
			{
				SetIsFingerIndicator();

				double sizeFactor = dispUtils.GetSizeFactor(size);

				currentPenDisplay.UpdateComponentSize(dispUtils, size);
				currentFingerPenDisplay.UpdateComponentSize(dispUtils, size);										

				double doubleCentralCircleRadius;

				if(IsPuppyPaw) { doubleCentralCircleRadius = (double)dispUtils.GetResource(size, "doublePuppyCentralCircleRadius"); }

				else {doubleCentralCircleRadius = (double)dispUtils.GetResource(size, "doubleCentralCircleRadius"); }

				double doubleCenterCircleStrokeWidth = (double)dispUtils.GetResource(size, "doubleCenterCircleStrokeWidth");

				doubleCentralCircleRadius *= sizeFactor;
				doubleCenterCircleStrokeWidth *= sizeFactor;

				centerCircle.Width = doubleCentralCircleRadius * 2;
				centerCircle.Height = doubleCentralCircleRadius * 2;
				_defaultCenterCircleBrush = (SolidColorBrush)dispUtils.GetResource(size, "WheelBackgroundBrush");
				centerCircle.Fill = _defaultCenterCircleBrush;

				centerCircleStroke.Width = doubleCentralCircleRadius * 2 + doubleCenterCircleStrokeWidth;
				centerCircleStroke.Height = doubleCentralCircleRadius * 2 + doubleCenterCircleStrokeWidth;
				centerCircleStroke.StrokeThickness = doubleCenterCircleStrokeWidth;
				_defaultCircleStrokeBrush = (SolidColorBrush)dispUtils.GetResource(size, "brushDefaultFooterBackground");

				// Clears any effect on the inner circle; glows are applied to the whole control
				// instead.
				centerCircle.Effect = null;
			}

			
		}

		public InteractionState InteractionState
		{
			get { return (InteractionState)GetValue(InteractionStateProperty); }
			set { SetValue(InteractionStateProperty, value); }
		}

		private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((CentralPenDisplay)obj).OnInteractionStateChanged(args);
		}

		private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
		{
			InteractionState oldState = (InteractionState)args.OldValue;
			InteractionState newState = (InteractionState)args.NewValue;

		}

		/// <summary>
		/// The click location is converted from the child's coordinates to this control's before it
		/// is raised again, then subscribers are notified and a usage event is logged.
		/// </summary>
		private void currentPenDisplay_Click(object sender, EventArgs e)
		{
			var args = e as BoardGridClickEventArgs;
			if (args != null)
			{
				var control = sender as BoardGrid;
				if (control != null)
					RaiseClickEvent(control.TranslatePoint(args.Location, this), 0);
			}

			if (CentralPenDisplayClicked != null)
			{
				CentralPenDisplayClicked(this);
			}

			new UTAPI.Event(UTEnum.Events.idlecp_menu, UTEnum.Methods.click).log();
		}

        /// <summary>
        /// Logs the same event and method as a single click.
        /// </summary>
        private void currentPenDisplay_DoubleClick(object sender, EventArgs e)
        {
            var args = e as BoardGridClickEventArgs;
            if (args != null)
            {
                var control = sender as BoardGrid;
                if (control != null)
                    RaiseDoubleClickEvent(control.TranslatePoint(args.Location, this));
            }

			new UTAPI.Event(UTEnum.Events.idlecp_menu, UTEnum.Methods.click).log();
		}

        /// <summary>
        /// The point is translated from the active child, not from the sender argument.
        /// </summary>
        private void currentPenDisplay_ContactDown(int contactId, Point pt, Size size)
        {
			UIElement sender = !_isFingerDisplay ? (UIElement)currentPenDisplay : currentFingerPenDisplay;

			SendContactDown(contactId, sender.TranslatePoint(pt, this), size);

			
        }

        private void currentPenDisplay_ContactUp(int contactId, Point pt, Size size)
        {
			UIElement sender = !_isFingerDisplay ? (UIElement)currentPenDisplay : currentFingerPenDisplay;

			SendContactUp(contactId, sender.TranslatePoint(pt, this), size);

		}        

        /// <summary>
        /// Only changes what is shown in puppy-paw mode; see SetCurrentEffect.
        /// </summary>
        public void StartFlick()
        {
            _isFlicking = true;
            SetCurrentEffect();
        }

        public void EndFlick()
        {
            _isFlicking = false;
            SetCurrentEffect();
        }

        /// <summary>
        /// Right and Left give a cyan glow cast toward that edge (Direction 0 and 180). Any other
        /// edge gives the black moving shadow.
        /// </summary>
        public void ShowGlow(ScreenEdge edge)
        {
            if (edge == ScreenEdge.Right)
            {
                SetRightEdgeShadowEffect();
            }
            else if (edge == ScreenEdge.Left)
            {
                SetLeftEdgeShadowEffect();
            }
            else
                SetIdleballMovingShadowEffect();
        }
         
        /// <summary>
        /// Built once and reused. Direction -70 (that is, 290) casts the shadow mostly downward.
        /// The effect is reapplied only when the selection changes.
        /// </summary>
        public void SetIdleballMovingShadowEffect()
        {
            if (_movingShadowEffect == null)
            {
                var outShadow = new DropShadowEffect();

                outShadow.Color = Colors.Black;
                outShadow.Direction = -70;
                outShadow.Opacity = 0.6;
                outShadow.ShadowDepth = 6.0;

                _movingShadowEffect = outShadow;
            }
            if (_currentEffect != _movingShadowEffect)
            {
                _currentEffect = _movingShadowEffect;
                SetCurrentEffect();
            }
        }

        public void SetRightEdgeShadowEffect()
        {
            if (_rightEdgeEffect == null)
            {
                var outShadow = new DropShadowEffect();

                outShadow.Color = Color.FromArgb(200, 51 ,255, 255);
                outShadow.Direction = 0;
                outShadow.Opacity = 0.6;
                outShadow.ShadowDepth = 6.0;

                _rightEdgeEffect = outShadow;
            }
            if (_currentEffect != _rightEdgeEffect)
            {
                _currentEffect = _rightEdgeEffect;
                SetCurrentEffect();
            }
        }

        public void SetLeftEdgeShadowEffect()
        {
            if (_leftEdgeEffect == null)
            {
                var outShadow = new DropShadowEffect();

                outShadow.Color = Color.FromArgb(200, 51, 255, 255);
                outShadow.Direction = 180;
                outShadow.Opacity = 0.6;
                outShadow.ShadowDepth = 6.0;

                _leftEdgeEffect = outShadow;
            }
            if (_currentEffect != _leftEdgeEffect)
            {
                _currentEffect = _leftEdgeEffect;
                SetCurrentEffect();
            }
        }

        /// <summary>
        /// Clears the flags but does not reapply the effect; call ResetShadowEffect afterwards if
        /// the glow should update.
        /// </summary>
        public void ResetTouchedProperty()
        {
            IsTouched = false;
            currentPenDisplay.IsTouched = false;
            currentFingerPenDisplay.IsTouched = false;
        }

        public void ResetShadowEffect()
        {
            SetCurrentEffect();
        }

        /// <summary>
        /// Counts as touched if the argument is true, this control is touched, or the active child
        /// is touched; a false argument does not override the other two. For example, puppy-paw
        /// mode, not flicking, child touched gives _currentEffect, while outside puppy-paw mode the
        /// result is always null.
        /// </summary>
        private void SetCurrentEffect(bool? isTouched = null)
        {

            bool touched = (isTouched == true) || (IsTouched) || (_isFingerDisplay ? currentFingerPenDisplay.IsTouched : currentPenDisplay.IsTouched);

            Effect = _isPuppyPaw && (_isFlicking || touched) ? _currentEffect : null;
        }

        /// <summary>
        /// Passes the new touched value so the effect follows the change straight away.
        /// </summary>
        private void BoardGrid_IsTouchedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetCurrentEffect((bool)e.NewValue);
        }

    }
}

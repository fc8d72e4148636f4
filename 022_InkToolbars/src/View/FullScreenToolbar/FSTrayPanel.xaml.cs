/*
 * Hosts the tray of the current full-screen toolbar item, draws a downward connector triangle and
 * a border shadow, and fades itself in and out. UpdateComponentSize does the sizing. It styles the
 * tray, builds the connector and recreates the opacity storyboards, then refreshes the hosted tray
 * with a toolset chosen from the window's boards. Setting InteractionState runs the arrival
 * storyboard on entering Extended and the departure storyboard on leaving it, then raises
 * OnTrayStateChange. Handlers for the departure's Completed event are kept in a field so they
 * survive each storyboard rebuild.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using DraveZo;
using DraleRix;

namespace InkToolbars.View.FullScreenToolbar
{
    /// <summary>
    /// Interaction logic for FSTrayPanel.xaml
    /// </summary>

    public partial class FSTrayPanel : ShadowedBoardGrid, ISizingComponent
    {
        /// <summary>
        /// Raised after every InteractionState change with the previous and new values, including
        /// changes that start no fade.
        /// </summary>
        public delegate void TrayStateChangeDelegate(InteractionState oldState, InteractionState newState);
        public event TrayStateChangeDelegate OnTrayStateChange;

        #region Members
        /// <summary>
        /// Defaults to Active, but the constructor sets Hidden. The change callback therefore first
        /// runs with Active to Hidden, which starts no fade.
        /// </summary>
        public static readonly DependencyProperty InteractionStateProperty =
            DependencyProperty.Register(
                "InteractionState",
                typeof(InteractionState),
                typeof(FSTrayPanel),
                new UIPropertyMetadata(
                     InteractionState.Active, new PropertyChangedCallback(OnInteractionStatePropertyChanged))
                    );

        /// <summary>
        /// Backing field of ToolbarItem. Its TrayPanel is the control shown in fullScreenGridTray,
        /// and the one that UpdateComponentSize resizes and gives a toolset.
        /// </summary>
        private ToolbarItem _currentComponent;
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        /// <summary>
        /// The storyboard last started by OnInteractionStateChanged. It is removed before the next
        /// one starts, so the two fades never run together.
        /// </summary>
        private Storyboard _activeTrayOpacityAnimation;
        private Storyboard _trayArrivalAnimation;
        private Storyboard _trayDepartureAnimation;
        /// <summary>
        /// Combined delegate of every handler added through setDepartureAnimationCompletedHandler,
        /// attached again to each newly built departure storyboard.
        /// </summary>
        private EventHandler _departureCompletedHandlers;

        #endregion

        #region Properties
        public ToolbarItem ToolbarItem
        {
            get
            {
                return _currentComponent;
            }
            set
            {
                // The grid is cleared before adding, so at most one tray is shown. A null item, or
                // a TrayPanel that is not a UIElement, is still stored but leaves the tray empty.
                _currentComponent = value;
                fullScreenGridTray.Children.Clear();
                if (value != null && value.TrayPanel != null)
                {
                    if (value.TrayPanel is UIElement)
                    {
                        fullScreenGridTray.Children.Add(value.TrayPanel as UIElement);
                    }
                }
            }
        }

        internal void SetCommandButtonEnabled(string command, bool bEnabled)
        {
            // Only a PenToolsTrayControl tray takes command button changes; for any other tray, or
            // none, the call does nothing.
            if(_currentComponent!=null && _currentComponent.TrayPanel !=null &&  _currentComponent.TrayPanel is PenToolsTrayControl)
            {
                (_currentComponent.TrayPanel as PenToolsTrayControl).SetCommandButtonEnabled(command, bEnabled);
            }
        }

        #endregion

        #region Construction

        public FSTrayPanel()
        {
            InitializeComponent();
            InteractionState = InteractionState.Hidden;
        }
        #endregion

        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            this.FlowDirection = dispUtils.FlowDirection;

            // If the TrayStyle resource is missing or is not a Style, the grid keeps its previous
            // style.
            Object obj = dispUtils.GetResource(size, "TrayStyle");
            if (obj != null && obj is Style)
            {
                fullScreenGridTray.Style = obj as Style;
            }

            // Kept for SetShadowProperties, which reads the shadow resources through these fields.
            _dispUtils = dispUtils;
            _size = size;

            // Set connectors for the tray panel
            double polyWidth = (double)dispUtils.GetResource(size, "TrayControlConnectorVWidth");

            // The connector is a downward triangle w wide and w/2 tall, with points (0,0), (w,0)
            // and tip (w/2,w/2), closing back at (0,0).
            fsConnectorV.Width = polyWidth;
            fsConnectorV.Height = polyWidth / 2;
            List<Point> polyPointList = new List<Point>();
            polyPointList.Add(new Point(0, 0));
            polyPointList.Add(new Point(polyWidth, 0));
            polyPointList.Add(new Point(polyWidth / 2, polyWidth / 2));
            polyPointList.Add(new Point(0, 0));

            fsConnectorV.Points = new PointCollection(polyPointList);
            fsConnectorV.Fill = (Brush)dispUtils.GetResource(size, "TrayPanelBackgroundBrush");
            // Subtracting half the width centres the tip on the offset: w = 20 and offset 50 give
            // a left margin of 40 and a tip at x = 50. The negative bottom margin of w/2 lets the
            // triangle hang below the panel by its full height.
            double polyLeftMargin = (double)dispUtils.GetResource(size, "doublePolyConnectorOffset") - (polyWidth / 2);
            fsConnectorV.Margin = new Thickness(polyLeftMargin, 0, 0, -(polyWidth / 2));

            CreateArrivalAndDepartureAnimations(dispUtils, size);

            // Update the current tray if any
            if (_currentComponent != null && _currentComponent.TrayPanel != null)
            {
                _currentComponent.TrayPanel.UpdateComponentSize(dispUtils, size);
                // Becomes true when any board of the window is HID-only or mouse-only. It stays
                // false when the panel is not inside a FullScreenToolbarWindow.
                bool bIsPointerDisabled = false;
                FullScreenToolbarWindow fullScreenWindow = Window.GetWindow(this) as FullScreenToolbarWindow;
                if (fullScreenWindow != null)
                {
                    foreach (int boardId in fullScreenWindow.BoardIds)
                    {
                        bIsPointerDisabled |= (BoardInfo.GetInstance().IsHIDModeOnly(boardId) || BoardInfo.GetInstance().IsBoardOnlySupportMouse(boardId));


                    }
                }

                // The toolset is rebuilt on every resize from the pointer flag. It is passed only
                // to a PenToolsTrayControl tray, which also has its title hidden.
                ToolSet tools = ToolSet.CreatePPTFullScreenToolSet(bIsPointerDisabled);
                if (_currentComponent.TrayPanel is PenToolsTrayControl)
                {
                    (_currentComponent.TrayPanel as PenToolsTrayControl).SetCurrentToolset(tools);
                }

                if (_currentComponent.TrayPanel is PenToolsTrayControl)
                {//hide title in Full Screen
                    (_currentComponent.TrayPanel as PenToolsTrayControl).HideTitle();
                }
            }

            SetShadowBrush((SolidColorBrush)dispUtils.GetResource(size, "brushShadowBrush"));
            SetShadowProperties(((double)_dispUtils.GetResource(_size, "doubleShadowAllowance")),
                                ((double)_dispUtils.GetResource(_size, "doubleShadowOffset")),
                                ((double)_dispUtils.GetResource(_size, "doubleShadowWidthNormal")));

            // The animations are recreated after the shadow setup; handlers attached through
            // setDepartureAnimationCompletedHandler are carried over to the new storyboard.
            CreateArrivalAndDepartureAnimations(dispUtils, size);

        }

        private void CreateArrivalAndDepartureAnimations(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Both fades share one duration taken from the arrival resource. The arrival fades
            // this panel to opacity 1 and the departure fades it to 0.
            double duration = (double)dispUtils.GetResource(size, "doubleTrayArrivalAnimationDurationMs");

            _trayArrivalAnimation = new ElementOpacityStoryboard(this, 1, duration);
            _trayDepartureAnimation = new ElementOpacityStoryboard(this, 0, duration);
            // Handlers added earlier are attached to the freshly built departure storyboard.
            if (_departureCompletedHandlers != null)
            {
                _trayDepartureAnimation.Completed += _departureCompletedHandlers;
            }
        }

        public void setDepartureAnimationCompletedHandler(bool add, EventHandler handler)
        {
            // Before the first UpdateComponentSize there is no departure storyboard, so a handler
            // passed then is ignored and not remembered. A null handler is ignored as well.
            if (_trayDepartureAnimation == null || handler == null)
            {
                return;
            }
            if (add)
            {
                _trayDepartureAnimation.Completed += handler;
                // Recording the handler here is what lets CreateArrivalAndDepartureAnimations
                // reattach it after each rebuild.
                _departureCompletedHandlers += handler;
            }
            else
            {
                _trayDepartureAnimation.Completed -= handler;
                _departureCompletedHandlers -= handler;
            }
        }
        #endregion

        #region Animation
        public InteractionState InteractionState
        {
            get
            {
                return (InteractionState)GetValue(FSTrayPanel.InteractionStateProperty);
            }
            set
            {
                SetValue(FSTrayPanel.InteractionStateProperty, value);
            }
        }

        private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Routes the static dependency property callback to the panel whose state changed.
            FSTrayPanel owner = obj as FSTrayPanel;

            owner.OnInteractionStateChanged(args);
        }

        private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
        {
            InteractionState oldState = (InteractionState)args.OldValue;
            InteractionState newState = (InteractionState)args.NewValue;


            // Only moves into or out of Extended start a fade. Changes between other states, such
            // as Active to Hidden, only raise OnTrayStateChange.
            if (oldState != InteractionState.Extended && newState == InteractionState.Extended)
            {
                // The storyboard still running is removed so it stops before the opposite fade
                // begins.
                if (_activeTrayOpacityAnimation != null)
                {
                    _activeTrayOpacityAnimation.Remove();
                }
                // The arrival storyboard comes from CreateArrivalAndDepartureAnimations, so
                // UpdateComponentSize has to run before the panel first reaches Extended.
                _activeTrayOpacityAnimation = _trayArrivalAnimation;
                _activeTrayOpacityAnimation.Begin();

            }
            if (oldState == InteractionState.Extended && newState != InteractionState.Extended)
            {
                if (_activeTrayOpacityAnimation != null)
                {
                    _activeTrayOpacityAnimation.Remove();
                }
                _activeTrayOpacityAnimation = _trayDepartureAnimation;
                _activeTrayOpacityAnimation.Begin();

            }

            if (OnTrayStateChange != null)
            {
                OnTrayStateChange(oldState, newState);
            }
        }
        #endregion

        #region Shadow APIs
        public void SetShadowBrush(Brush brush)
        {
            ShadowBorder.BorderBrush = brush;
        }

        /// <summary>
        /// Defaults that stay in use until SetShadowProperties and the next ShadowWidth change
        /// replace them with display resources.
        /// </summary>
        private double _shadowAllowance = 6;
        private double _shadowThickness = 2;
        private double _shadowOffset = 4;
        /// <summary>
        /// Non-zero only while the bottom shadow is enabled. It also switches on the bottom border
        /// edge and the -3 bottom margin.
        /// </summary>
        private double _leftMargin;
        /// <summary>
        /// Stores allowance and offset for SetShadowMargin, collapses the shadow row and gives the
        /// shadow column the allowance width. The border width itself goes through ShadowWidth.
        /// </summary>
        private void SetShadowProperties(double allowance, double offset, double width)
        {
            _shadowAllowance = allowance;
            _shadowOffset = offset;
            shadowRow.Height = new GridLength(0);
            shadowCol.Width = new GridLength(allowance);
            ShadowWidth = width;
        }

        public void EnableBottomShadow(bool bEnable, double leftMargin)
        {
            // A disabled shadow gives no bottom border edge, and so does an enabled one whose
            // margin is zero or less.
            _leftMargin = bEnable ? leftMargin : 0;
            // The thickness in use is reapplied and the border refreshed for the new left margin.
            ShadowWidth = _shadowThickness;
            // Thickness 2 with left margin 10 gives a border thickness of (0,0,2,2); with margin 0
            // it is (0,0,2,0).
            ShadowBorder.BorderThickness = new Thickness(0, 0, _shadowThickness, _leftMargin > 0 ? _shadowThickness : 0);
            shadowRow.Height = new GridLength(0);
            SetShadowMargin();
        }

        private void SetShadowMargin()
        {
            // The right margin keeps the border inside the allowance column: allowance 6 and
            // thickness 2 leave 4. The -3 bottom margin appears only when the bottom shadow is on.
            ShadowBorder.Margin = new Thickness(_leftMargin,
                                                _shadowOffset,
                                                _shadowAllowance - _shadowThickness,
                                                _leftMargin > 0 ? -3 : 0);
        }

        /// <summary>
        /// Handles each ShadowWidth change, keeping the thickness field, the border thickness and
        /// the margin in step with the new width.
        /// </summary>
        protected override void OnShadowWidthChanged(DependencyPropertyChangedEventArgs args)
        {
            // The field is updated first so the border uses the new thickness.
            _shadowThickness = (double)args.NewValue;
            ShadowBorder.BorderThickness = new Thickness(0,
                                                         0,
                                                         _shadowThickness,
                                                         _leftMargin > 0 ? _shadowThickness : 0);
            SetShadowMargin();
        }
        #endregion
    }
}

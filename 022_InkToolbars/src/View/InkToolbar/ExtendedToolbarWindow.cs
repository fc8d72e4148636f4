using System;
using System.Windows;
using DraveZo;
using RalsaTra;
using SMARTInkWindowTracker;
using InkToolbars.Tracker;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;

namespace InkToolbars.View.InkToolbar
{
    /// <summary>
    /// The floating pen toolbar as ToolbarController creates it: the InkToolbarWindow wheel with the
    /// operations the controller drives (placement by wheel, z-order, tool sets per foreground
    /// window, the finger toolbar's stored tool, contacts on the toolbar).
    /// </summary>
    public class ExtendedToolbarWindow : InkToolbarWindow
    {
        private readonly ToolbarController _controller;
        private InkTool _storedTool;

        /// <summary>A board contact went down on this toolbar.</summary>
        public event MonitorTouchEventHandler ToolbarContactDown;

        public ExtendedToolbarWindow(string displayId, ToolbarType toolbarType, ToolbarController toolbarController,
                                     IOverlayHelper helper, IdleManager idleManager, PointerDownWindowTracker pointerDownTracker,
                                     ToolbarMapper toolbarMapper)
            : base(displayId, toolbarType, toolbarController, helper, idleManager, pointerDownTracker, new ScreenCaptureProvider(helper.GetSBSDKConnector()), toolbarMapper)
        {
            _controller = toolbarController;
            CountRemainingUntilForeground = -1;
            Loaded += (s, e) =>
            {
                if (_consumer != null)
                {
                    _consumer.MonitorContactDown += (w, contactId, pt, size) =>
                    {
                        if (ToolbarContactDown != null)
                            ToolbarContactDown(w, contactId, pt, size);
                    };
                }
            };
        }

        /// <summary>
        /// Passes left before the toolbar is forced into the foreground while it should be topmost;
        /// -1 when no retry is pending.
        /// </summary>
        public int CountRemainingUntilForeground { get; set; }

        /// <summary>The pointer whose tool the toolbar shows last.</summary>
        public int CurrentPointerId { get; private set; }

        public ToolbarController GetToolbarController()
        {
            return _controller;
        }

        /// <summary>This toolbar shows its idle ball itself, in its own window; there is no separate one.</summary>
        public IdleToolbarWindow GetIdleToolbar()
        {
            return null;
        }

        public void SetCurrentTool(InkTool tool, int pointerId, bool fromSoftware, bool fromInk)
        {
            CurrentPointerId = pointerId;
            SetCurrentTool(tool, fromSoftware, fromInk);
        }

        /// <summary>
        /// The tool set for the foreground window's class; a slide show in front hides the toolbar
        /// until another window comes to the front.
        /// </summary>
        public void SetCurrentToolset(WindowEvaluationClass evaluationClass, bool isPPTPresentationModeWindow = false)
        {
            pensPanel.CurrentToolSet = evaluationClass;
            wheelControl.SetCurrentToolset(evaluationClass);
            SetPPTFullScreenStatus(isPPTPresentationModeWindow);
        }

        public void ShowToolbar(double wheelCenterX, double wheelCenterY, bool shouldBeTopMost, int hwndBehind, bool forcePositionUpdate)
        {
            bool wasHidden = InteractionState == InteractionState.Hidden;
            ShowToolbar(wheelCenterX, wheelCenterY, shouldBeTopMost);
            if (forcePositionUpdate && !wasHidden)
            {
                SetPositionFromWheelCenter(new Point(wheelCenterX, wheelCenterY), false, true);
            }
            SetZOrder(shouldBeTopMost, hwndBehind);
        }

        public void ShowToolbar(bool shouldBeTopMost, int hwndBehind)
        {
            ShowToolbar(shouldBeTopMost);
            SetZOrder(shouldBeTopMost, hwndBehind);
        }

        private void SetZOrder(bool shouldBeTopMost, int hwndBehind)
        {
            SetTopMost(shouldBeTopMost);
            if (!shouldBeTopMost && hwndBehind != 0 && WindowHandle != IntPtr.Zero)
            {
                NativeInteropHelpers.MoveBehindWindow(WindowHandle, new IntPtr(hwndBehind));
            }
        }

        public void SetTopMost(bool topMost)
        {
            Topmost = topMost;
        }

        /// <summary>Hides the toolbar unless the toolbars are set to stay shown and no override is given.</summary>
        public void HideToolbarWithCheck(bool overrideAlwaysShowToolbars = false)
        {
            if (overrideAlwaysShowToolbars || !_controller.AlwaysShowToolbars)
            {
                HideToolbar();
            }
        }

        /// <summary>Closes the pen popout and, unless keepTrayOpen, folds an open tray back to the wheel.</summary>
        public void HidePanels(bool keepTrayOpen)
        {
            HidePenSelectionPanelPopout();
            if (!keepTrayOpen && InteractionState == InteractionState.Extended)
            {
                InteractionState = InteractionState.Active;
            }
        }

        public void HidePenSelectionPanelPopout()
        {
            pensPanel.HidePopout();
        }

        /// <summary>Going idle ends customizing, so the idle ball shows the tool received meanwhile.</summary>
        public void SetCurrentToolForIdleState()
        {
            if (Customizing.GetIsCustomizing(this))
            {
                Customizing.SetIsCustomizing(this, false);
            }
        }

        public void UndockToolbar()
        {
            if (IsDocked)
            {
                SetIsDocked(false);
                ShouldBeDock = false;
            }
            if (InteractionState == InteractionState.Docked)
            {
                InteractionState = InteractionState.Idle;
            }
        }

        /// <summary>
        /// The part of the screen the toolbar covers for overlap checks: the wheel, or the ball
        /// in the middle of it while idle.
        /// </summary>
        public Rect GetVisibleAvoidanceArea()
        {
            Size wheel = GetWheelSize();
            Point wheelTopLeft = GetWheelTopLeft();
            if (InteractionState == InteractionState.Idle)
            {
                Size ball = GetIdleBallSize();
                return new Rect(wheelTopLeft.X + (wheel.Width - ball.Width) / 2.0,
                                wheelTopLeft.Y + (wheelRow.Height.Value - ball.Height) / 2.0, ball.Width, ball.Height);
            }
            return new Rect(wheelTopLeft, wheel);
        }

        /// <summary>The window's top-left for a wheel whose top-left is at wheelTopLeft.</summary>
        public Point GetLocationFromWheelTopLeft(Point wheelTopLeft)
        {
            Point current = GetWheelTopLeft();
            return new Point(Left + wheelTopLeft.X - current.X, Top + wheelTopLeft.Y - current.Y);
        }

        private Point GetWheelTopLeft()
        {
            double wheelLeft = FlowDirection == FlowDirection.RightToLeft
                ? Left + ActualWidth - colMainToolbar.Width.Value
                : Left + WheelLeftOffset;
            return new Point(wheelLeft, Top + trayPanelRow.Height.Value);
        }

        public void SetWindowPosition(Point topLeft)
        {
            SetPosition(topLeft.X, topLeft.Y);
        }

        /// <summary>Moves the toolbar so its wheel is centred on wheelCenter.</summary>
        public void SetPositionFromWheelCenter(Point wheelCenter, bool allowDockChange, bool savePosition)
        {
            Point wheelTopLeft = new Point(wheelCenter.X - colMainToolbar.Width.Value / 2.0, wheelCenter.Y - wheelRow.Height.Value / 2.0);
            Point topLeft = GetLocationFromWheelTopLeft(wheelTopLeft);
            SetPosition(topLeft.X, topLeft.Y, ScreenEdge.None, allowDockChange);
            if (savePosition)
            {
                WindowPositionChangedEventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Finishes a move of the idle toolbar: it docks when dropped at an edge, a docked one
        /// keeps clear of the others on its edge, any other one moves out of overlaps.
        /// </summary>
        public void _idleToolbarWindow_DragCompleted(object sender, EventArgs e)
        {
            if (ShouldBeDock && !IsDocked)
            {
                DockToolbar(false, null);
            }
            else if (IsDocked)
            {
                AdjustDockingPos();
            }
            else
            {
                AdjustToolbarWhenOverlap();
            }
        }

        public bool IsStoringTool
        {
            get { return _storedTool != null; }
        }

        /// <summary>Keeps the current tool and selects the selection tool instead.</summary>
        public void StoreCurrentToolAndResetToSelection()
        {
            _storedTool = CurrentTool ?? new SelectionTool();
            DoSelectionClick();
        }

        /// <summary>Selects the tool kept by StoreCurrentToolAndResetToSelection again.</summary>
        public void RestoreStoredTool()
        {
            InkTool tool = _storedTool;
            _storedTool = null;
            if (tool != null)
            {
                ChangeTool(this, tool.ToXML());
            }
        }
    }
}

/*
 * Keeps toolbar windows inside the working area of their display and measures how far they
 * overshoot it. A single lazily created instance holds the DisplayUtils and ToolbarSize passed to
 * Init, plus a per-board cache of working rectangles that ResetCachedInfo clears. Each check takes
 * the display's working area from DisplayMapper and divides it by the DPI factor into window
 * units. InkToolbarWindow bounds then depend on its InteractionState and wheel size, and
 * FullScreenToolbarWindow bounds on its own width and height. Right-to-left layouts go through
 * ValidateScreenBoundaries instead. CheckScreenBoundaries moves the window and reports the edge,
 * while CheckRightEdge and CheckTopEdge only return overshoot amounts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using System.Windows.Forms;

using InkToolbars.View.InkToolbar;

using DraleRix;
using DraveZo;

namespace InkToolbars.View.BoardAwareControls
{
    public class WindowLocation
    {
        /// <summary>
        /// Margin, in window units, within which an idle, undocked toolbar already counts as
        /// touching the left or right edge.
        /// </summary>
        public const double DistanceCloseToEdge = 30.0;
        private static WindowLocation _instance;
        private DisplayUtils _displayUtils;
        private ToolbarSize _toolbarSize;
        /// <summary>
        /// Board rectangles clipped to their screen's working area, keyed by board id.
        /// </summary>
        private Dictionary<int, System.Drawing.Rectangle> _workingRects = new Dictionary<int, Rectangle>();

        private WindowLocation()
        {
        }
        
        /// <summary>
        /// Creates the shared instance on first call. Init is separate; until it runs,
        /// _displayUtils is null and the size-based checks fall back to the window's actual size.
        /// </summary>
        public static WindowLocation GetInstance()
        {
            if (null == _instance)
            {
                _instance = new WindowLocation();
            }
            return _instance;
        }

        public void Init(DisplayUtils dispUtils, ToolbarSize toolbarSize) 
        {
            _displayUtils = dispUtils;
            _toolbarSize = toolbarSize;
        }

        public void ResetCachedInfo()
        {
            _workingRects.Clear();
        }

        /// <summary>
        /// Returns Rect.Empty for any window that is not an InkToolbarWindow; otherwise returns the
        /// display's working area in window units.
        /// </summary>
        public Rect GetWorkingRectFromWindow(Window window)
        {
            var ret = Rect.Empty;
            if (window is InkToolbarWindow)
            {
                var inkToolbarWindow = (InkToolbarWindow)window;
                System.Drawing.Rectangle screen = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(inkToolbarWindow.DisplayId));
                ret = new Rect(screen.Left, screen.Top, screen.Width, screen.Height);
            }
            return ret;
        }

        /// <summary>
        /// On the first request for a board, computes the intersection of the board rectangle with
        /// the working area of the screen containing it. Later calls return the cached value until
        /// ResetCachedInfo.
        /// </summary>
        private System.Drawing.Rectangle GetWorkingRectForBoard(int boardId)
        {
            if (!_workingRects.ContainsKey(boardId))
            {
                System.Drawing.Rectangle boardRect = BoardInfo.GetInstance().GetBoardRect(boardId);
                var currScreen = Screen.FromRectangle(boardRect);
                _workingRects[boardId] = System.Drawing.Rectangle.Intersect(boardRect, currScreen.WorkingArea);
            }
            return _workingRects[boardId];
        }
        public System.Drawing.Rectangle GetWorkingRectForDisplay(String displayId)
        {
            return DisplayMapper.GetWorkingAreaForDisplayAsRectangle(displayId);
        }
        /// <summary>
        /// Returns ScreenEdge.None without moving anything for windows of other types.
        /// </summary>
        public ScreenEdge CheckScreenBoundaries(Window window)
        {
            ScreenEdge edge = ScreenEdge.None;
            if (window is InkToolbarWindow)
            {
                edge = CheckInkToolbarWindowBoundaries((InkToolbarWindow)window);
            }
            else if (window is FullScreenToolbar.FullScreenToolbarWindow)
            {
                edge = CheckFSInkToolbarWindowBoundaries((FullScreenToolbar.FullScreenToolbarWindow)window);
            }
            return edge;
        }
        /// <summary>
        /// Expects an InkToolbarWindow. The result is the gap between the window's left side and
        /// the working area's left edge, and it is negative when the window sticks out to the left.
        /// </summary>
        public double CheckDistanceToLeftEdge(Window window)
        {
            InkToolbarWindow inkToolbarWindow = null;
            if (window is InkToolbarWindow)
            {
                inkToolbarWindow = (InkToolbarWindow)window;
            }
            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(inkToolbarWindow.DisplayId));
            return inkToolbarWindow.Left - workingRectangle.Left;
        }

        /// <summary>
        /// Gap between the wheel's right side, taken as Left plus wheel width, and the working
        /// area's right edge; for example, right edge 1920, Left 1700 and wheel width 200 give 20.
        /// </summary>
        public double CheckDistanceToRightEdge(Window window)
        {
            InkToolbarWindow inkToolbarWindow = null;
            if (window is InkToolbarWindow)
            {
                inkToolbarWindow = (InkToolbarWindow)window;
            }
            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(inkToolbarWindow.DisplayId));
            var wheelSize = inkToolbarWindow.GetWheelSize();
            return workingRectangle.Right - wheelSize.Width - inkToolbarWindow.Left;
        }

        /// <summary>
        /// Clamps the window and returns the last edge it corrected. In the Extended and Active
        /// states the checks run left, right, top, bottom, so a window past both the right and
        /// bottom limits reports Bottom.
        /// </summary>
        private ScreenEdge CheckInkToolbarWindowBoundaries(InkToolbarWindow window)
        {
            ScreenEdge edge = ScreenEdge.None;
            var wheelSize = window.GetWheelSize();
            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(window.DisplayId));
            // A working area with no size leaves the window unchanged and returns None.
            if (0 >= (workingRectangle.Height + workingRectangle.Width))
            {
                return ScreenEdge.None;
            }

            // Right-to-left languages use the shared validation, which corrects only one edge per
            // call.
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                return ValidateScreenBoundaries(window,workingRectangle,wheelSize);
            }
           
            if (window.InteractionState == InteractionState.Extended)
            {
                // In the extended state the right limit uses the extended width rather than the
                // wheel width.
                var extendedSize = window.GetCurrentStateWindowSize(InteractionState.Extended);
                if (window.Left < workingRectangle.Left)
                {
                    window.Left = workingRectangle.Left;
                    edge = ScreenEdge.Left;
                }

                if (window.Left > (workingRectangle.Right - extendedSize.Width))
                {
                    window.Left = workingRectangle.Right - extendedSize.Width;
                    edge = ScreenEdge.Right;
                }

                // Top + ActualHeight - extendedSize.Height is the top of the extended content
                // measured up from the window's bottom, and that point must not rise above the
                // working area's top.
                if (window.Top + window.ActualHeight - extendedSize.Height < workingRectangle.Top)
                {
                    window.Top = workingRectangle.Top + extendedSize.Height - window.ActualHeight;
                    edge = ScreenEdge.Top;
                }

                if (window.Top > (workingRectangle.Bottom - window.Height))
                {
                    window.Top = workingRectangle.Bottom - window.Height;
                    edge = ScreenEdge.Bottom;
                }
            }
            else if (window.InteractionState == InteractionState.Active)
            {
                if (window.Left < workingRectangle.Left)
                {
                    window.Left = workingRectangle.Left;
                    edge = ScreenEdge.Left;
                }

                if (window.Left > (workingRectangle.Right - wheelSize.Width))
                {
                    window.Left = workingRectangle.Right - wheelSize.Width;
                    edge = ScreenEdge.Right;
                }

                if (window.Top + window.ActualHeight - wheelSize.Height < workingRectangle.Top)
                {
                    window.Top = workingRectangle.Top + wheelSize.Height - window.ActualHeight;
                    edge = ScreenEdge.Top;
                }

                if (window.Top > (workingRectangle.Bottom - window.Height))
                {
                    window.Top = workingRectangle.Bottom - window.Height;
                    edge = ScreenEdge.Bottom;
                }
            }
            else if (window.InteractionState == InteractionState.Idle)
            {
                var idleBallSize = window.GetIdleBallSize();

                // With a 200-wide wheel and a 60-wide idle ball, fOffsetLeft is 70 and
                // fOffsetRight is 130. Against a right edge of 1920, Right is reported once Left
                // exceeds 1760, but Left is clamped to 1790 only once it passes 1790.
                double fOffsetLeft = (wheelSize.Width - idleBallSize.Width) / 2.0;
                double fOffsetRight = wheelSize.Width / 2.0 + idleBallSize.Width / 2.0;

                // In the idle state the vertical checks run first, so a horizontal hit overrides
                // them in the returned edge.
                if (window.Top + window.ActualHeight - wheelSize.Height < workingRectangle.Top)
                {
                    edge = ScreenEdge.Top;
                    window.Top = workingRectangle.Top + wheelSize.Height - window.ActualHeight;
                }

                if (window.Top > (workingRectangle.Bottom - window.Height))
                {
                    edge = ScreenEdge.Bottom;
                    window.Top = workingRectangle.Bottom - window.Height;
                }

                // For undocked windows only, the edge is reported within DistanceCloseToEdge of
                // the limit, but the window is moved only once it actually passes the limit.
                if (window.Left > workingRectangle.Right - fOffsetRight - DistanceCloseToEdge && !window.IsDocked)
                {
                    edge = ScreenEdge.Right;
                    if (window.Left > workingRectangle.Right - fOffsetRight)
                    {
                        window.Left = (workingRectangle.Right - fOffsetRight);
                    }
                }

                if (window.Left < (workingRectangle.Left - fOffsetLeft + DistanceCloseToEdge) && !window.IsDocked)
                {
                    edge = ScreenEdge.Left;
                    if (window.Left < workingRectangle.Left - fOffsetLeft)
                    {
                        window.Left = workingRectangle.Left - fOffsetLeft;
                    }
                }
            }
            
            return edge;
        }
        /// <summary>
        /// Shifts the window by half the difference between the wheel width and the central pen
        /// display width, plus 10: to the right when moveRight is set, and to the left otherwise.
        /// </summary>
        private void AdjustDockedWindow(InkToolbarWindow inkWindow)
        {
            if (inkWindow.moveRight)
            {
                inkWindow.Left = inkWindow.Left + (inkWindow.GetWheelSize().Width - inkWindow.wheelControl.centralPenDisplay.ActualWidth) / 2.0 + 10;
            }
            else
            {
                inkWindow.Left = inkWindow.Left - (inkWindow.GetWheelSize().Width - inkWindow.wheelControl.centralPenDisplay.ActualWidth) / 2.0 - 10;
            }
        }
        /// <summary>
        /// Full-screen toolbars use the window's actual width and GetWindowHeight as the size. The
        /// first violated edge returns at once, so at most one edge is corrected per call.
        /// </summary>
        private ScreenEdge CheckFSInkToolbarWindowBoundaries(FullScreenToolbar.FullScreenToolbarWindow window)
        {
            Size wheelSize = new Size(window.ActualWidth, window.GetWindowHeight());
            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(window.DisplayId));

            if (0 >= (workingRectangle.Height + workingRectangle.Width))
            {
                return ScreenEdge.None;
            }

            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                return ValidateScreenBoundaries(window, workingRectangle, wheelSize);
            }

            if (window.Left < workingRectangle.Left)
            {
                window.Left = workingRectangle.Left;
                return ScreenEdge.Left;
            }

            if (window.Left > (workingRectangle.Right - wheelSize.Width))
            {
                window.Left = workingRectangle.Right - wheelSize.Width;
                return ScreenEdge.Right;
            }

            // The top limit lets the window rise above the working area by up to its own window
            // height.
            if (window.Top < workingRectangle.Top - wheelSize.Height)
            {
                window.Top = workingRectangle.Top - wheelSize.Height;
                return ScreenEdge.Top;
            }

            if (window.Top > (workingRectangle.Bottom - window.Height))
            {
                window.Top = workingRectangle.Bottom - window.Height;
                return ScreenEdge.Bottom;
            }

            return ScreenEdge.None;
        }
        //Need to fix the positon when the window is invisible.
        private ScreenEdge ValidateScreenBoundaries(Window window, System.Drawing.Rectangle workingRectangle, Size wheelSize)
        {
            // Left + Width - wheelSize.Width is where the last wheelSize.Width units of the window
            // begin, so the window may hang off the left by Width - wheelSize.Width; for example,
            // Width 500 and wheel width 200 allow Left down to the working left minus 300.
            if (window.Left + window.Width - wheelSize.Width < workingRectangle.Left)
            {
                window.Left = workingRectangle.Left - (window.Width - wheelSize.Width);
                return ScreenEdge.Left;
            }

            // On the right, the whole window width must stay inside the working area.
            if (window.Left + window.Width > (workingRectangle.Right))
            {
                window.Left = workingRectangle.Right - window.Width;
                return ScreenEdge.Right;
            }

            if (window.Top + window.ActualHeight - wheelSize.Height < workingRectangle.Top)
            {
                window.Top = workingRectangle.Top + wheelSize.Height- window.ActualHeight;
                return ScreenEdge.Top;
            }

            if (window.Top > (workingRectangle.Bottom - window.Height))
            {
                window.Top = workingRectangle.Bottom - window.Height;
                return ScreenEdge.Bottom;
            }

            return ScreenEdge.None;
        }
        /// <summary>
        /// Returns 0 for a null window, an empty working area or no overshoot.
        /// </summary>
        public double CheckRightEdge(InkToolbarWindow window)
        {
            if (null == window)
            {
                return 0.0;
            }
            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(window.DisplayId));
            if (0 >= (workingRectangle.Height + workingRectangle.Width))
            {
                return 0.0;
            }
            // After Init, the width is the tray's required size; before it, the window's actual
            // size. For example, Left 1800, width 200 and right edge 1920 give an overshoot of 80.
            var actualSize = _displayUtils != null ? window.trayControl.ToolbarItem.TrayPanel.GetRequiredSize(_displayUtils, _toolbarSize) : new Size(window.ActualWidth, window.ActualHeight);

            if (window.Left + actualSize.Width >= workingRectangle.Right)
            {
                return (window.Left + actualSize.Width - workingRectangle.Right);
            }

            return 0.0;
        }
        /// <summary>
        /// Returns 0 for windows of other types; both branches return how far the content rises
        /// above the working area's top.
        /// </summary>
        public double CheckTopEdge(Window window,InteractionState newState)
        {
            double edgeFix = 0.0;
            if (window is InkToolbarWindow)
            {
                edgeFix = CheckTopEdgeInkToolbar((InkToolbarWindow)window, newState);
            }
            else if (window is FullScreenToolbar.FullScreenToolbarWindow)
            {
                edgeFix = CheckTopEdgeFSInkToolbar((FullScreenToolbar.FullScreenToolbarWindow)window);
            }
            return edgeFix;
        }
        
        /// <summary>
        /// Returns 0 when the tray has no toolbar item or the working area is empty.
        /// </summary>
        private double CheckTopEdgeInkToolbar(InkToolbarWindow window,InteractionState newState)
        {
            if (null == window.trayControl.ToolbarItem)
            {
                return 0.0;
            }

            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(window.DisplayId));

            if (0 >= (workingRectangle.Height + workingRectangle.Width))
            {
                return 0.0;
            }

            // After Init, the height is the wheel height plus the tray's required height, but the
            // tray height is added only when switching to Extended; before Init, the window's
            // actual size is used.
            Size actualSize=new Size();
            if (_displayUtils != null)
            {
                if (newState == InteractionState.Extended)
                {
                    if (window.trayControl.ToolbarItem != null && window.trayControl.ToolbarItem.TrayPanel != null)
                        actualSize = window.trayControl.ToolbarItem.TrayPanel.GetRequiredSize(_displayUtils, _toolbarSize);
                }
                actualSize = new Size(actualSize.Width, actualSize.Height + window.GetWheelSize().Height );
            }
            else
            {
                actualSize = new Size(window.ActualWidth, window.ActualHeight);
            }
            // offsetY is how far the content top (window bottom minus content height) lies above
            // the working top. For example, working top 0, Top -150, ActualHeight 300 and content
            // height 200 give 50, while Top -50 gives -50 and so returns 0.
            var offsetY = workingRectangle.Y - window.Top - window.ActualHeight + actualSize.Height;

            if (offsetY > 0.0)
            {
                return offsetY;
            }

            return 0.0;
        }
        private double CheckTopEdgeFSInkToolbar(FullScreenToolbar.FullScreenToolbarWindow window)
        {
            System.Drawing.Rectangle workingRectangle = DPIUtils.DivideByDPI(GetWorkingRectForDisplay(window.DisplayId));

            if (0 >= (workingRectangle.Height + workingRectangle.Width))
            {
                return 0.0;
            }
            Size actualSize = new Size();
  
            // After Init, only the pen tools tray height counts, since actualSize starts at zero.
            // The offset is then measured up from the bottom given by GetWindowHeight, the same
            // way as for the ink toolbar.
            if (_displayUtils != null)
            {
                    actualSize = new Size(actualSize.Width, actualSize.Height + window.penToolsTrayControl.ActualHeight);
            }
            else
            {
                actualSize = new Size(window.ActualWidth, window.ActualHeight);
            }
            var offsetY = workingRectangle.Y - window.Top - window.GetWindowHeight() + actualSize.Height;

            if (offsetY > 0.0)
            {
                return offsetY;
            }

            return 0.0;
        }
    }
}

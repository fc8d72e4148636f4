/*
 * Moves the toolbar window while a contact drags it, keeping it within a board rectangle and
 * reporting which screen edge it nears. DragStart records the grab point and whether the contact
 * began on the wheel or footer, DragContinue repositions the window on each move, and DragEnd
 * applies the final point and clears that state. Drags by the wheel also shift WheelLeftOffset and
 * set DockMoving when the window is docked. The remaining methods measure or clamp positions
 * against the stored board rectangle and can be called outside a drag.
 */
using DraveZo;
using System;
using System.Windows;

namespace InkToolbars.View.InkToolbar.Components
{

    internal class ToolbarDragHelper
    {
        /// <summary>
        /// Minimum distance, in the window coordinates passed to DragContinue, that the contact
        /// must travel from the start point before the window moves, so a small jitter on a tap
        /// does not shift it.
        /// </summary>
        private const double DragStartThreshold = 11;

        public DockMovingStat DockMoving { get; set; }

        private Rect _boardRect;
        private InkToolbarWindow _toolbarWindow;
        /// <summary>
        /// Grab point used to turn each contact position back into a window top-left: window X and
        /// Y for ordinary drags, wheel-relative X and window Y for wheel drags.
        /// </summary>
        private Size offset ;
      

        internal ToolbarDragHelper(InkToolbarWindow toolbarWindow, Rect boardRect)
        {
            _toolbarWindow = toolbarWindow;
            _boardRect = boardRect;
            // The field is assigned before the check, but the exception still stops construction.
            if (_toolbarWindow == null)
                throw new ArgumentNullException();
            // DockMoving starts at Still and is only changed by docked wheel drags in
            // DragContinue.
            this.DockMoving = DockMovingStat.Still;
        }

        internal Rect BoardRect { set { _boardRect = value; } }

        /// <summary>
        /// Null means no drag is in progress, and DragContinue ignores calls while it is null; true
        /// marks a drag that began on the wheel or footer.
        /// </summary>
        private bool? _isWheelDrag;
        private Point ptDragStart;
        private bool _dragStarted;

        internal void DragStart(IContactHandler src, Point ptWindow)
        {
            // The board rectangle is refreshed from the window's working rect at each drag start,
            // replacing any value set through the constructor or BoardRect.
            _boardRect = BoardAwareControls.WindowLocation.GetInstance().GetWorkingRectFromWindow(_toolbarWindow); 

            _isWheelDrag = IsWheelComponent(src);
            if (_isWheelDrag == true && _isWheelDrag != null)
            {
                // For wheel drags the X offset is measured from the wheel control, so later moves
                // subtract WheelLeftOffset separately.
                var ptRelativeToWheel = _toolbarWindow.TranslatePoint(ptWindow, _toolbarWindow.WheelControl);
                offset = new Size(ptRelativeToWheel.X, ptWindow.Y);
            }
            else
            {
                offset = new Size(ptWindow.X , ptWindow.Y );
            }

            this.ptDragStart = ptWindow;
            // Clearing this makes each new drag pass the threshold check again.
            this._dragStarted = false;
        }

        internal void DragContinue(IContactHandler ich, Point ptWindow, bool bComplete = false)
        {
            if (_isWheelDrag.HasValue)
            {
                BoardAwareControls.ScreenEdge edge = BoardAwareControls.ScreenEdge.None;
                if (!_dragStarted)
                {
                    // Example: a start at (100,100) and a move to (105,105) gives a distance of
                    // about 7.1, under 11, so the window stays put.
                    if (PointHelper.GetDistance(ptWindow, ptDragStart) < DragStartThreshold)
                        return;

                    this._dragStarted = true;
                }
                Point ptTopLeft;

                #region static moving,
                if (_isWheelDrag == true && _isWheelDrag != null)
                {
                    var panelSize = _toolbarWindow.GetCurrentStateWindowSize(_toolbarWindow.InteractionState);
                    var wheelSize = _toolbarWindow.GetWheelSize();
                    var ballSize = _toolbarWindow.GetIdleBallSize();
                    var ptLocalFinal = new Point(ptWindow.X - offset.Width - _toolbarWindow.WheelLeftOffset, ptWindow.Y - offset.Height);
                    ptTopLeft = _toolbarWindow.PointToScreen(ptLocalFinal);
                    ptTopLeft = DPIUtils.DivideByDPI(ptTopLeft);

                    // Horizontal shift of the proposed top-left from the current window left; zero
                    // means no horizontal move, so the method returns without repositioning.
                    double distance = ptTopLeft.X - _toolbarWindow.Left;
                    // Half the width difference between wheel and idle ball; for a wheel of 100
                    // and a ball of 60 this is 20, the margin on each side of the centered ball.
                    double stationaryBallOffset = (wheelSize.Width - ballSize.Width) / 2;

                    if (distance == 0)
                    {
                        return;
                    }
                    #region dock moving
                    else if (_toolbarWindow.IsDocked)
                    {
                        // A window whose left lies outside the board is treated as docked on the
                        // left, otherwise on the right.
                        bool toLeft = _toolbarWindow.Left < _boardRect.Left;

                        bool moving = false;
                        if (toLeft)
                        {
                            // Moving counts only when the drag pulls the ball further off the
                            // board: leftward for a left dock, rightward for a right dock.
                            moving = distance < 0;
                        }
                        else
                        {
                            moving = distance > 0;
                        }
                        // rest is how far the ball has been pulled past the board edge. With a
                        // ball width of 50, the threshold is 20, so a rest of 15 gives LessHalf
                        // and 25 gives MoreThanHalf. DockMoving keeps its old value when the drag
                        // does not pull outward.
                        double rest = 0;
                        if (moving)
                        {
                            if (toLeft)
                            {
                                rest = _boardRect.Left - ptTopLeft.X - stationaryBallOffset;
                            }
                            else
                            {
                                rest = ((ptTopLeft.X + _toolbarWindow.WheelLeftOffset) + wheelSize.Width) - _boardRect.Right - stationaryBallOffset;
                            }

                            if (rest < (ballSize.Width * 0.4))
                            {
                                DockMoving = DockMovingStat.LessHalf;
                            }
                            else
                            {
                                DockMoving = DockMovingStat.MoreThanHalf;
                            }
                        }
                    }
                    #endregion
                    #region stationary moving
                    else
                    {
                        // A leftward drag first uses up WheelLeftOffset. Example: offset 40 and
                        // distance -10 leave the window in place with offset 30; distance -60
                        // gives diff -20, so the window moves 20 left and the offset drops to 0.
                        if (_toolbarWindow.WheelLeftOffset > 0 && distance < 0)
                        {
                            double diff = _toolbarWindow.WheelLeftOffset + distance;
                            if (diff < 0)
                            {
                                ptTopLeft = new Point(_toolbarWindow.Left + diff, ptTopLeft.Y);
                                _toolbarWindow.WheelLeftOffset = 0;
                            }
                            else
                            {
                                _toolbarWindow.WheelLeftOffset += distance;

                                ptTopLeft = new Point(_toolbarWindow.Left, ptTopLeft.Y);
                            }
                        }
                        if (distance > 0)
                        {
                            if (_toolbarWindow.InteractionState == BoardAwareControls.InteractionState.Idle)
                            {
                                // Only the local wheelSize copy shrinks, which raises the cap on
                                // WheelLeftOffset below for an idle ball.
                                wheelSize.Width -= stationaryBallOffset;
                            }

                            // When the panel would pass the board's right edge, the window is
                            // pinned at the edge and the overflow goes into WheelLeftOffset,
                            // capped so the wheel stays within the panel width.
                            if (ptTopLeft.X + _toolbarWindow.WheelLeftOffset + panelSize.Width > _boardRect.Right)
                            {
                                double diff = (ptTopLeft.X + panelSize.Width - _boardRect.Right);
                                ptTopLeft.X = _boardRect.Right - panelSize.Width;
                                if (_toolbarWindow.WheelLeftOffset + diff > panelSize.Width - wheelSize.Width)
                                    _toolbarWindow.WheelLeftOffset = panelSize.Width - wheelSize.Width;
                                else
                                    _toolbarWindow.WheelLeftOffset += diff;
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    ptTopLeft = new Point(ptWindow.X - offset.Width, ptWindow.Y - offset.Height);
                    ptTopLeft = _toolbarWindow.PointToScreen(ptTopLeft);
                    ptTopLeft = DPIUtils.DivideByDPI(ptTopLeft);
                }
                #endregion

                if (_toolbarWindow.InteractionState == BoardAwareControls.InteractionState.Idle)
                {
                    // An idle wheel whose right side comes within 30 of the board's right edge
                    // reports the Right edge; CheckLeftEdge may still change edge to Left
                    // afterwards.
                    if (ptTopLeft.X + _toolbarWindow.WheelLeftOffset + _toolbarWindow.GetWheelSize().Width > (_boardRect.Right - 30))
                    {
                        edge = BoardAwareControls.ScreenEdge.Right;
                    }
                }


                // In the Stationary state the window is not repositioned, so only WheelLeftOffset
                // changes made above take effect.
                if (_toolbarWindow.InteractionState != BoardAwareControls.InteractionState.Stationary)
                {
                    _toolbarWindow.SetPosition(CheckLeftEdge(ptTopLeft, ref edge),CheckTopBottomEdge(ptTopLeft), edge, true);
                }
            }

        }

        internal void DragEnd(IContactHandler ich, Point ptWindow)
        {
            // The final point goes through the same path as a move, so a release short of the
            // threshold leaves the window where it was.
            DragContinue(ich, ptWindow, true);
            this._isWheelDrag = null;
        }

        /// <summary>
        /// Returns the clamped left and sets edge to Left when within 30 of the allowed left. In
        /// Idle the limit moves left by the ball margin, so for a wheel of 100 and a ball of 60 the
        /// window may start 20 left of the board. Docked windows are not clamped.
        /// </summary>
        double CheckLeftEdge(Point ptTopLeft,ref BoardAwareControls.ScreenEdge edge)
        {
            double left = _boardRect.Left;
            if (_toolbarWindow.InteractionState == BoardAwareControls.InteractionState.Idle)
            {
                left -= (_toolbarWindow.GetWheelSize().Width - _toolbarWindow.GetIdleBallSize().Width) / 2;
            }


            if ((ptTopLeft.X - left) < 30)
            {
                edge = BoardAwareControls.ScreenEdge.Left;
            }

            if (ptTopLeft.X < left && !_toolbarWindow.IsDocked)
            {
                return left;
            }

            return ptTopLeft.X;
        }

        /// <summary>
        /// Computes how far down the window the visible top and bottom of the wheel or ball lie and
        /// clamps Y so they stay on the board. Example in Idle: ActualHeight 400, wheel height 100,
        /// ball height 60 give top 320 and bottom 380. The top check wins when both would apply.
        /// </summary>
        internal double CheckTopBottomEdge(Point ptTopLeft)
        {
            var top = 0.0;
            var bottom = _toolbarWindow.ActualHeight;
            if (_toolbarWindow.InteractionState == BoardAwareControls.InteractionState.Idle)
            {
                top = bottom - (_toolbarWindow.GetWheelSize().Height + _toolbarWindow.GetIdleBallSize().Height) / 2;
            }
            else
            {
                top = bottom - _toolbarWindow.GetWheelSize().Height;
            } 
            if (ptTopLeft.Y + top < _boardRect.Top)
            {
                return _boardRect.Top - top;
            }

            // check for bottom
            if (_toolbarWindow.InteractionState == BoardAwareControls.InteractionState.Idle)
            {
                bottom -= (_toolbarWindow.GetWheelSize().Height - _toolbarWindow.GetIdleBallSize().Height) / 2;
            }
            if (ptTopLeft.Y + bottom > _boardRect.Bottom)
            {
                return _boardRect.Bottom - bottom; ;
            }
            return ptTopLeft.Y;
        }

        // if the panel top for the given state is above the board edge, return the distance to move it down;
        // otherwise, if returnActual is true, return the distance of the panel top below the board edge
        internal double CheckTopEdgeSpace(BoardAwareControls.InteractionState interactionState, bool returnActual = false)
        {
            // Window bottom minus the state's panel height, which is the panel's top in screen
            // units.
            double distance = _toolbarWindow.Top + _toolbarWindow.ActualHeight - _toolbarWindow.GetCurrentStateWindowSize(interactionState).Height;
            if (distance < _boardRect.Top)
            {
                return _boardRect.Top - distance;
            }
            else if (returnActual)
            {
                return distance - _boardRect.Top;
            }
            return 0;
        }
        /// <summary>
        /// Returns how far a panel at the given left would overflow the board's right edge, or 0
        /// when it fits.
        /// </summary>
        internal double CheckRightEdgeSpaceForLeftValue(double left, Size panelSize)
        {
            if (left + panelSize.Width > _boardRect.Right)
            {
                return left + panelSize.Width - _boardRect.Right;
            }
            return 0;
        }
        internal double CheckRightEdgeSpace(Size panelSize)
        {
            return CheckRightEdgeSpaceForLeftValue(_toolbarWindow.Left, panelSize);
        }

        /// <summary>
        /// Distance from the wheel's right side to the board's right edge; it is negative when the
        /// wheel already extends past the edge.
        /// </summary>
        internal double GetDistanceToRightEdge()
        {
            var ballLeft = _toolbarWindow.Left + _toolbarWindow.WheelLeftOffset + _toolbarWindow.GetWheelSize().Width;
            return _boardRect.Right - ballLeft;
        }

        // returns the distance of the window left from the board's left edge
        internal double CheckLeftEdgeSpace()
        {
            return _toolbarWindow.Left - _boardRect.Left;
        }

        /// <summary>
        /// A contact counts as a wheel drag when its element has a MainWheelControl ancestor or,
        /// failing that, a ToolbarFooterControl ancestor.
        /// </summary>
        bool IsWheelComponent(IContactHandler src)
        {
            object srcControl = XAMLHelpers.FindParent<MainWheelControl>(src as DependencyObject);
            if (srcControl == null)
                srcControl = XAMLHelpers.FindParent<ToolbarFooterControl>(src as DependencyObject);
            return srcControl != null;
        }

        /// <summary>
        /// Clamps a proposed top-left to the board without moving the window; the edge found by
        /// CheckLeftEdge is discarded.
        /// </summary>
        internal Point AdjustToDisplay(Point target)
        {
            InkToolbars.View.BoardAwareControls.ScreenEdge edge = BoardAwareControls.ScreenEdge.None;
            double x = CheckLeftEdge(target, ref edge);
            // The right-edge clamp runs after the left one, so on a board narrower than the wheel
            // the right limit wins.
            if ((x + _toolbarWindow.GetWheelSize().Width) > _boardRect.Right)
            {
                x = _boardRect.Right - _toolbarWindow.GetWheelSize().Width;
            }
            double y = CheckTopBottomEdge(target);

            return new Point(x, y);
        }
    }
}

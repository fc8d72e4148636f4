using DraveZo;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace VellaNia
{
    /// <summary>
    /// Temporary ink. Once completed, a recognised circle or ellipse opens a spotlight, and a
    /// recognised rectangle opens a magnifier. Any other stroke fades out after a delay and is then
    /// removed.
    /// </summary>
    public class MagicInk : Ink
    {
        private const double DefaultFadeTimeSeconds = 6.0d;
        private const double DefaultFadeDurationMillis = 1000.0d;
        /// <summary>
        /// This is π/8. Orientations within π/8 of an axis count as axis-aligned.
        /// </summary>
        private const double EighthPI = 0.39269908169872414d;

        private double _fadeTimeSeconds = DefaultFadeTimeSeconds;
        private Storyboard _sb;
        private bool? _isSpotlight;
        private int _displayNum;
        private Rect _rcTargetScreen;

        public MagicInk(Color color, double penWidth, double fadeTimeS)
            : base(color, penWidth)
        {
            // The fade delay is clamped to at least 2 seconds, e.g. 0.5 becomes 2.
            _fadeTimeSeconds = Math.Max(2.0d, fadeTimeS);
            _eraseable = false;
            _groupable = false;
            _temporary = true;
            _hasActionOnCompleted = true;
            _shouldHaveClickHelper = false;
        }

        public double FadeTimeSeconds
        {
            get
            {
                return _fadeTimeSeconds;
            }
        }

        public bool? IsSpotlight
        {
            get
            {
                return _isSpotlight;
            }
        }

        public Rect RectTargetScreen
        {
            get
            {
                return _rcTargetScreen;
            }
        }

        public int DisplayNum
        {
            get
            {
                return _displayNum;
            }
        }

        #region override base function
        public override bool CompleteStroke(InkPoint point)
        {
            return base.CompleteStroke(point);
        }

        public override void RemoveFromCanvas(Canvas canvas, bool preserveData = false)
        {
            RemoveAnimation();
            foreach (UIElement u in _uiElements)
            {
                canvas.Children.Remove(u);
            }
        }

        /// <summary>
        /// Magic only runs for a finished stroke, so adding a stroke that is still being drawn just
        /// shows it.
        /// </summary>
        public override void AddToCanvas(Canvas canvas)
        {
            if (canvas != null)
            {
                foreach (UIElement u in _uiElements)
                {
                    if (!canvas.Children.Contains(u))
                    {
                        canvas.Children.Add(u);
                    }
                }

                if (!IsActiveStroke)
                {
                    ProcessMagic(canvas);
                }
            }
        }
        public override void InsertToCanvas(Canvas canvas, int index)
        {
            if (canvas != null)
            {
                // An index outside the current children falls back to appending.
                if (index >= 0 && index < canvas.Children.Count)
                {
                    foreach (UIElement u in _uiElements)
                    {
                        if (!canvas.Children.Contains(u))
                        {
                            canvas.Children.Insert(index, u);
                        }
                    }

                    if (!IsActiveStroke)
                    {
                        ProcessMagic(canvas);
                    }
                }
                else
                {
                    AddToCanvas(canvas);
                }
            }
        }

        /// <summary>
        /// The spotlight or magnifier is raised only when ProcessMagic recognised a shape.
        /// _isSpotlight stays null otherwise.
        /// </summary>
        public override void PerformCompletedAction(IInkLayer layer)
        {
            if (_isSpotlight != null)
            {
                layer.RaiseSpotlightMagnifierTriggered(_isSpotlight.Value, _displayNum, _rcTargetScreen, _color);
            }
            base.PerformCompletedAction(layer);
        }
        #endregion

        #region private methods
        private void ProcessMagic(Canvas c)
        {
            // remember whether or not the Magic Ink result will be a Spotlight or Magnifier Ink annatation
            bool bProcessAnimation = true;
            // This is reset first so a stroke re-added to a canvas is not treated as an earlier
            // result.
            _isSpotlight = null;

            List<InkBase> inkList = new List<InkBase>();
            inkList.Add(this);

            IInkLayer layer = c as IInkLayer;
            // Recognition runs only when something listens for spotlight or magnifier events. It
            // also runs when the canvas is not an IInkLayer.
            if (layer == null || layer.HasSpotlightMagnifierListener())
            {
                var result = HWRUtils.GetInstance().RecognizeShapeFromStrokes(inkList);
                if (result != null)
                {
                    // found circle
                    if (result as HWRUtils.EllipseFromHWR != null)
                    {
                        var ellipse = result as HWRUtils.EllipseFromHWR;
                        if (ellipse.type != null && (ellipse.type == "circle" || ellipse.type == "ellipse"))
                        {
                            double ornt = ellipse.Orientation;
                            bool? bIsVerticalAxisLarger = null;
                            // The orientation is normalised into 0..2π so the quadrant tests below
                            // can assume that range.
                            if (ornt < 0)
                            {
                                ornt += (Math.PI * 2);
                            }

                            // An orientation near 0 or π keeps MaxRadius on the horizontal axis.
                            // One near π/2 or 3π/2 swaps the radii for the box below. Orientations
                            // in between leave the value null, and those ellipses are not
                            // processed.
                            if ((ornt >= 0d && ornt <= EighthPI)
                                || (ornt > (2 * Math.PI - EighthPI) && ornt <= 2 * Math.PI))
                            {
                                bIsVerticalAxisLarger = false;
                            }
                            else if (ornt > (Math.PI - EighthPI) && ornt <= (Math.PI + EighthPI))
                            {
                                bIsVerticalAxisLarger = false;
                            }
                            else if (ornt > (Math.PI / 2 - EighthPI) && ornt <= Math.PI / 2 + EighthPI)
                            {
                                bIsVerticalAxisLarger = true;
                            }
                            else if (ornt > (3 * Math.PI / 2 - EighthPI) && ornt <= (3 * Math.PI / 2 + EighthPI))
                            {
                                bIsVerticalAxisLarger = true;
                            }

                            // do not process vertical / horizontal ellipse
                            if (bIsVerticalAxisLarger != null)
                            {
                                double minorRadius = bIsVerticalAxisLarger.Value ? ellipse.MinRadius : ellipse.MaxRadius;
                                double majorRadius = bIsVerticalAxisLarger.Value ? ellipse.MaxRadius : ellipse.MinRadius;

                                // The bounding box is built in canvas coordinates and converted to
                                // screen. It is then made relative to the display found from the
                                // rectangle, e.g. a box at screen x 2000 on a display starting at
                                // 1920 gets x 80.
                                Point leftTop = new Point(ellipse.CenterX - minorRadius, ellipse.CenterY - majorRadius);
                                Point rightBottom = new Point(ellipse.CenterX + minorRadius, ellipse.CenterY + majorRadius);
                                leftTop = c.PointToScreen(leftTop);
                                rightBottom = c.PointToScreen(rightBottom);

                                int display = DisplayMapper.GetDisplayNumForScreenPoint(leftTop);
                                Rect rcResult = new Rect(new Point(Math.Min(leftTop.X, rightBottom.X), Math.Min(leftTop.Y, rightBottom.Y)),
                                                            new Size(Math.Abs(rightBottom.X - leftTop.X), Math.Abs(rightBottom.Y - leftTop.Y)));
                                Rect rcScreen = DisplayMapper.GetScreenBoundsForDisplay(DisplayMapper.MapRectToDisplay(rcResult));
                                rcResult.Offset(-rcScreen.X, -rcScreen.Y);

                                _isSpotlight = true;
                                _displayNum = display;
                                _rcTargetScreen = rcResult;

                                // execute the spotlight/magnifier on idle as a stop gap
                                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(RaiseAnnotationCompletedActionRequired), new object[] { });
                                bProcessAnimation = false;
                            }
                        }
                    }
                    else   // rectangle
                    {
                        var rect = result as HWRUtils.PolyLineFromHWR;
                        // Only a five-point polyline is handled here. The bounding box is taken
                        // over all five points.
                        if (rect.Points.Count == 5)
                        {
                            // we need some accuracy
                            var pt = Extensions.AveragePoint(rect.Points);
                            double minX = double.MaxValue;
                            double maxX = double.MinValue;
                            double minY = double.MaxValue;
                            double maxY = double.MinValue;
                            for (int i = 0; i < 5; ++i)
                            {
                                Point pointer = rect.Points[i];
                                minX = Math.Min(minX, pointer.X);
                                maxX = Math.Max(maxX, pointer.X);
                                minY = Math.Min(minY, pointer.Y);
                                maxY = Math.Max(maxY, pointer.Y);
                            }

                            Point leftTop = c.PointToScreen(new Point(minX, minY));
                            Point rightBottom = c.PointToScreen(new Point(maxX, maxY));
                            Rect rcResult = new Rect(new Point(Math.Min(leftTop.X, rightBottom.X), Math.Min(leftTop.Y, rightBottom.Y)),
                                                     new Size(Math.Abs(rightBottom.X - leftTop.X), Math.Abs(rightBottom.Y - leftTop.Y)));
                            int display = DisplayMapper.GetDisplayNumForScreenPoint(rcResult.TopLeft);
                            Rect rcScreen = DisplayMapper.GetScreenBoundsForDisplay(DisplayMapper.MapRectToDisplay(rcResult));
                            rcResult.Offset(-rcScreen.X, -rcScreen.Y);

                            _isSpotlight = false;
                            _displayNum = display;
                            _rcTargetScreen = rcResult;

                            // execute the spotlight/magnifier on idle as a stop gap
                            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(RaiseAnnotationCompletedActionRequired), new object[] { });
                            bProcessAnimation = false;
                        }
                    }
                }
            }

            if (bProcessAnimation)
            {
                StartAnimation();
            }
            else
            {
                // A recognised shape removes the ink at once instead of fading it.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(RaiseTemporaryAnnotationShouldBeRemoved), new object[] { });
            }
        }
        private void RemoveAnimation()
        {
            if (_sb != null)
            {
                // _sb is cleared before Remove so sb_Completed, which checks _sb, will not raise
                // removal for a storyboard that was discarded.
                Storyboard sbDiscard = _sb;
                _sb = null;
                sbDiscard.Remove();
            }
        }

        private void StartAnimation()
        {
            RemoveAnimation();

            Storyboard sb = new Storyboard();
            // Every element holds full opacity for the delay, then fades to 0 over one second.
            // Completion then requests removal.
            sb.BeginTime = TimeSpan.FromSeconds(_fadeTimeSeconds);

            foreach (UIElement u in _uiElements)
            {
                DoubleAnimation da = new DoubleAnimation(0.0d, TimeSpan.FromMilliseconds(DefaultFadeDurationMillis));
                Storyboard.SetTarget(da, u);
                Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));
                sb.Children.Add(da);
            }

            sb.Completed += new EventHandler(sb_Completed);
            _sb = sb;
            sb.Begin();
        }

        void sb_Completed(object sender, EventArgs e)
        {
            if (_sb != null)
            {
                _sb = null;
                RaiseTemporaryAnnotationShouldBeRemoved();
            }
        }
        #endregion // private methods
    }
}

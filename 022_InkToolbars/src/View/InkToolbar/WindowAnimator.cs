/*
 * Builds WPF storyboards that move or fade an ink toolbar window when it arrives or leaves, but
 * does not start them. AnimateTo picks the effect from a SummonType: Fade yields an opacity
 * storyboard, and every other value, including Zoom, Spin and None, falls through to the elastic
 * slide in ZipTo. Each animation targets the window passed in, so the caller must begin the
 * returned storyboard.
 */
using System;
using System.Windows.Media.Animation;

namespace InkToolbars.View.InkToolbar
{
  internal class WindowAnimator
  {
    #region Utility methods

    internal Storyboard AnimateTo(InkToolbarWindow window, System.Windows.Point ptFrom,
      System.Windows.Point ptTo, bool bArriving, SummonType summonType, double durationMs)
    {
      switch (summonType)
      {
        case SummonType.Fade:
          return FadeAt(window, ptTo, bArriving, durationMs);

        case SummonType.Zip:
        default:
          return ZipTo(window, ptFrom, ptTo, bArriving, durationMs);
      }
    }

    #endregion

    #region Public utility classes
    public enum SummonType
    {
      Fade,
      Zip,
      Zoom,
      Spin,
      None
    }
    #endregion

    #region Specific animation methods
    internal Storyboard FadeAt(InkToolbarWindow window, System.Windows.Point ptTo,
      bool bArriving, double duration)
    {
      // Arriving fades opacity from 0 to 1 and leaving fades it from 1 to 0; to is always the
      // complement of from.
      double from = bArriving ? 0.0 : 1.0;
      double to = 1.0 - from;
      var durationMs = duration;

      Storyboard sb = new Storyboard();
      var daOpac = new DoubleAnimation(from, to,
          TimeSpan.FromMilliseconds(durationMs));
      sb.Children.Add(daOpac);
      Storyboard.SetTarget(daOpac, window);
      Storyboard.SetTargetProperty(daOpac, new System.Windows.PropertyPath("Opacity"));
      return sb;
    }

    internal Storyboard ZipTo(InkToolbarWindow window, System.Windows.Point ptFrom,
        System.Windows.Point ptTo, bool bArriving, double durationMs)
    {
      var duration = TimeSpan.FromMilliseconds(durationMs);
      Storyboard sb = new Storyboard();

      DoubleAnimation daX = null;
      // Only axes that change get an animation, so a move from (100,50) to (300,50) animates Left
      // alone.
      if (ptFrom.X != ptTo.X)
      {
        daX = new DoubleAnimation(ptFrom.X, ptTo.X, duration);
        sb.Children.Add(daX);
        Storyboard.SetTarget(daX, window);
        Storyboard.SetTargetProperty(daX, new System.Windows.PropertyPath("Left"));

        ElasticEase zip = new ElasticEase();
        zip.Oscillations = 3;
        zip.Springiness = 15;
        zip.EasingMode = EasingMode.EaseOut;
        daX.EasingFunction = zip;
        // Stop drops the animated value once the storyboard ends, so Left falls back to its local
        // value rather than holding at ptTo.
        daX.FillBehavior = FillBehavior.Stop;
      }

      DoubleAnimation daY = null;
      if (ptFrom.Y != ptTo.Y)
      {
        daY = new DoubleAnimation(ptFrom.Y, ptTo.Y, new System.Windows.Duration(duration));
        sb.Children.Add(daY);
        Storyboard.SetTarget(daY, window);
        Storyboard.SetTargetProperty(daY, new System.Windows.PropertyPath("Top"));

        ElasticEase zip = new ElasticEase();
        zip.Oscillations = 3;
        zip.Springiness = 15;
        zip.EasingMode = EasingMode.EaseOut;
        daY.EasingFunction = zip;
        daY.FillBehavior = FillBehavior.Stop;
      }

      // Returns null when both points are equal, so callers must check for null before beginning
      // it.
      if (sb.Children.Count > 0) return sb;
      else return null;
    }
    #endregion
  }
}

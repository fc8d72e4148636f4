/*
 * Swaps the displayed tool behind a fade in two chained storyboards. The first fades the pen
 * display's element to transparent and holds it there. Its Completed handler applies the pending
 * tool update, starts the second storyboard to fade the element back in, and then removes the
 * first. The second storyboard removes itself when it completes, so a caller only needs Start.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InkToolbars.View.InkToolbar;
using InkToolbars.View.InkToolbar.Components;

namespace InkToolbars.View.InkToolbar.Animations
{
    internal class CurrentToolFlipAnimation
    {
        private const double FlipDurationMs = 200;
        
        ICurrentPenDisplay _penDisplay;
        Storyboard _beginStoryboard;
        Storyboard _endStoryboard;

        /// <summary>
        /// A null display throws ArgumentException. The element's RenderTransform is replaced with
        /// an identity ScaleTransform centred on the element.
        /// </summary>
        internal CurrentToolFlipAnimation(ICurrentPenDisplay penDisplay)
        {
            if (penDisplay == null)
            {
                throw new ArgumentException();
            }

            _penDisplay = penDisplay;
            penDisplay.Element.RenderTransformOrigin = new Point(.5, .5);
            penDisplay.Element.RenderTransform = new ScaleTransform(1, 1);
            _beginStoryboard = new Storyboard();
            _endStoryboard = new Storyboard();

            // Each fade runs for 100 ms.
            DoubleAnimation opacityOutAnim = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromMilliseconds(100)));
            DoubleAnimation xAnim = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromMilliseconds(100)));
            DoubleAnimation yAnim = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromMilliseconds(100)));
        
            DoubleAnimation opacityInAnim = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(100)));
            DoubleAnimation xAnimIn = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(100)));
            DoubleAnimation yAnimIn = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(100)));

            xAnimIn.BeginTime = TimeSpan.FromMilliseconds(100);
            yAnimIn.BeginTime = TimeSpan.FromMilliseconds(100);
            // The fade-in waits 100 ms after the second storyboard begins, so that phase takes 200
            // ms in all.
            opacityInAnim.BeginTime = TimeSpan.FromMilliseconds(100);
            
            _beginStoryboard.Children.Add(opacityOutAnim);

            _endStoryboard.Children.Add(opacityInAnim);

            // HoldEnd keeps the opacity at 0 after the fade-out until that storyboard is removed.
            // Stop makes the fade-in give up its value at the end, so the opacity falls back to
            // the element's own value.
            _beginStoryboard.FillBehavior = FillBehavior.HoldEnd;
            _endStoryboard.FillBehavior = FillBehavior.Stop;
            _beginStoryboard.Completed += new EventHandler(_beginStoryboard_Completed);
            _endStoryboard.Completed += new EventHandler(_endStoryboard_Completed);

            Storyboard.SetTarget(xAnim, penDisplay.Element);
            Storyboard.SetTargetProperty(xAnim, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(yAnim, penDisplay.Element);
            Storyboard.SetTargetProperty(yAnim, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));

            Storyboard.SetTarget(opacityOutAnim, penDisplay.Element);
            Storyboard.SetTargetProperty(opacityOutAnim, new PropertyPath("Opacity"));

            Storyboard.SetTarget(xAnimIn, penDisplay.Element);
            Storyboard.SetTargetProperty(xAnimIn, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(yAnimIn, penDisplay.Element);
            Storyboard.SetTargetProperty(yAnimIn, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));

            Storyboard.SetTarget(opacityInAnim, penDisplay.Element);
            Storyboard.SetTargetProperty(opacityInAnim, new PropertyPath("Opacity"));
        }

        /// <summary>
        /// Removing the finished fade-in detaches it from the element.
        /// </summary>
        void _endStoryboard_Completed(object sender, EventArgs e)
        {
            _endStoryboard.Remove();
        }

        /// <summary>
        /// Begins the chain; the update and the fade-in follow from the Completed handlers.
        /// </summary>
        internal void Start()
        {
            _beginStoryboard.Begin();
        }

        /// <summary>
        /// The tool is updated only while the element is held transparent. The fade-in is started
        /// before the held fade-out value is removed.
        /// </summary>
        void _beginStoryboard_Completed(object sender, EventArgs e)
        {
            _penDisplay.ApplyPendingToolUpdate();
            _endStoryboard.Begin();
            _beginStoryboard.Remove();
        }

    }
}

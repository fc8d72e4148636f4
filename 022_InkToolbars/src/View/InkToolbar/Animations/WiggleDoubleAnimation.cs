/*
 * Animation whose output ignores the origin and destination values and wanders between Min and Max
 * instead. Each clock draws a random start value r, rises to Max, falls to Min and returns to r
 * over one run, so elements that share the animation move out of step. The value r is cached per
 * clock and dropped when that clock completes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

namespace InkToolbars.View.InkToolbar.Animations
{
    public class WiggleDoubleAnimation : DoubleAnimationBase
    {
        /// <summary>
        /// One random start value per running clock; clock_Completed removes the entry.
        /// </summary>
        private Dictionary<Clock, double> _randomSeedValues = new Dictionary<Clock, double>();

        protected override Clock AllocateClock()
        {
            // Hooking Completed on every allocated clock lets its cached value be freed when the
            // run ends.
            Clock clock = base.AllocateClock();
            clock.Completed += clock_Completed;

            return clock;
        }

        void clock_Completed(object sender, EventArgs e) 
        {
            Clock clock = sender as Clock;
            if (clock != null && _randomSeedValues.ContainsKey(clock))
            {
                _randomSeedValues.Remove(clock);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable calls this to create the new instance when the animation is cloned.
            return new WiggleDoubleAnimation();
        }



        /// <summary>
        /// Static, so every instance draws from the same generator.
        /// </summary>
        private static Random _random = new Random();

        public static readonly DependencyProperty MinProperty =
                            DependencyProperty.Register("Min", typeof(double), typeof(WiggleDoubleAnimation), new PropertyMetadata(0d, new PropertyChangedCallback(OnMinPropertyChanged)));

        public static readonly DependencyProperty MaxProperty =
                            DependencyProperty.Register("Max", typeof(double), typeof(WiggleDoubleAnimation), new PropertyMetadata(0d, new PropertyChangedCallback(OnMaxPropertyChanged)));

        private void SetRandoms()
        {
        }


        protected static void OnMinPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            WiggleDoubleAnimation owner = obj as WiggleDoubleAnimation;

            owner.OnMinChanged(args);
        }

        protected void OnMinChanged(DependencyPropertyChangedEventArgs e)
        {
            SetRandoms();
        }



        protected static void OnMaxPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            WiggleDoubleAnimation owner = obj as WiggleDoubleAnimation;

            owner.OnMaxChanged(args);
        }

        protected void OnMaxChanged(DependencyPropertyChangedEventArgs e)
        {
            SetRandoms();

        }

        public double Min
        {
            get
            {
                return (double)GetValue(MinProperty);
            }

            set
            {
                SetValue(MinProperty, value);
            }
        }

        public double Max
        {
            get
            {
                return (double)GetValue(MaxProperty);
            }

            set
            {
                SetValue(MaxProperty, value);
            }
        }

        private double GetXForClock(Clock c)
        {
            if (!_randomSeedValues.ContainsKey(c))
            {
                // r is uniform in [Min, Max); for example, Min 0 and Max 10 give a value from 0 up
                // to but not including 10.
                _randomSeedValues[c] = _random.NextDouble() * (Max - Min) + Min;
            }
            return _randomSeedValues[c];
        }
        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue, AnimationClock animationClock)
        {
            double ret = 0;

            double randomMax = GetXForClock(animationClock);

            // p is the progress at which Max is reached and lies above 0 and at most 0.5. The fall
            // to Min then takes exactly half the run, and the return to r takes the rest.
            double p = ((Max - randomMax) / (Max - Min)) / 2.0;


            // Trace with Min 0, Max 10 and r 6: p = 0.2, so x = 0 gives 6, x = 0.2 gives 10, x =
            // 0.7 gives 0 and x = 1 gives 6 again.
            double x = animationClock.CurrentProgress.Value;
            if (x < p)
            {
                ret = (x / p) * (Max - randomMax) + randomMax;
            }
            else if (x < 0.5 + p)
            {
                ret = ((x - p) / 0.5) * (Min - Max) + Max;
            }
            else
            {
                ret = ((x - (p + 0.5)) / (0.5 - p)) * (randomMax - Min) + Min;
            }
            return ret;
        }
    }
}

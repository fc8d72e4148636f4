using System;
using System.Windows;
using System.Windows.Controls;

namespace VellaNia.EE
{
    /// <summary>
    /// Class for managing a single animation instance
    /// </summary>
    class AnimationInstance
    {
        /// <summary>
        /// The animation to be played
        /// </summary>
        public InkAnimationData animation
        {
            get;
            set;
        }

        /// <summary>
        /// The offset for this animation instance
        /// </summary>
        public Point offset
        {
            get;
            set;
        }

        /// <summary>
        /// Is set to true when the animation instance has started
        /// </summary>
        public bool started
        {
            get;
            set;
        }

        /// <summary>
        /// When the animation started
        /// </summary>
        private long startTicks;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="animation"></param>
        public AnimationInstance(Point offset, InkAnimationData animation)
        {
            this.offset = offset;
            // The instance works on its own copy of the data shifted by offset, so playback state
            // is never written to the shared source.
            this.animation = animation.Clone(offset);
            this.started = false;
        }

        /// <summary>
        /// Starts the animation instance
        /// </summary>
        public void Start()
        {
            animation.InitForAnimation();
            // DateTime.Now follows wall-clock changes, so a clock or daylight-saving jump during
            // playback shifts the elapsed time.
            startTicks = DateTime.Now.Ticks;
            started = true;
        }

        /// <summary>
        /// Gets the interval since the animation started in milliseconds
        /// </summary>
        public double GetMsInterval()
        {
            //10000 ticks per millisecond
            return ((DateTime.Now.Ticks - startTicks) / 10000.0);
        }

        /// <summary>
        /// Gets the current "time" for this animation
        /// </summary>
        public double GetTimeValue()
        {
            // Elapsed time is measured from the first stroke's StartTime, so playback begins at
            // the first stroke. Example: 250 ms elapsed with a first StartTime of 1000 gives 1250.
            // Strokes must not be empty, or the index throws.
            return (GetMsInterval() + animation.Strokes[0].StartTime);
        }

        /// <summary>
        /// True if this instance is complete, false otherwise
        /// </summary>
        public Boolean IsComplete
        {
            get
            {
                // Starts as true, so an animation with no strokes counts as complete.
                Boolean complete = true;
                foreach (TimedStrokeData sd in animation.Strokes)
                    complete &= sd.AnimationComplete;
                return complete;
            }
        }
    }
}

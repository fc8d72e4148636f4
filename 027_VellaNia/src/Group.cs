using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Threading;

namespace VellaNia
{
    public class Group
    {
        List<InkBase> _strokes = new List<InkBase>();
        private Rect bounds;
        private Color color;
        private double opacity;
        DateTime lastUpdated = DateTime.Now;
        int _groupId = -1;
        private const int timeoutMs = 1800;
        private static int LastGroupId = 0;
        bool ignoreLeftOffset, ignoreRightOffset, ignoreVerticalOffset;
        int leftOffset, rightOffset, verticalOffset;

        // Constructor.  Creates a new group containing the given stroke.
        public Group(InkBase theStroke)
        {
            ReadRegistrySettings();
            // Interlocked makes ids unique across threads; the first group gets 1, and -1 is only
            // the field default before assignment.
            _groupId = Interlocked.Increment(ref LastGroupId);
            _strokes.Add(theStroke);
            lastUpdated = DateTime.Now;
            bounds = theStroke.GetBounds();
            color = theStroke.Color;
            opacity = theStroke.Opacity;
        }

        // read-only group identifier.  No public setter.
        public int Id
        {
            get
            {
                return _groupId;
            }
        }

        // Returns a reference to the strokes in the group.  This can
        // be used (for instance) to erase the group.
        public List<InkBase> Strokes
        {
            get
            {
                return _strokes;
            }
        }

        /// <summary>
        /// Replaces a stroke with a new stroke.  This is used by the stroke recognition process
        /// to replace the original unrecognized stroke with one or more recognized strokes.
        /// </summary>
        /// <param name="stroke">the stroke to be replaced</param>
        /// <param name="strokes">the new stroke or strokes which will be included in the group</param>
        public void Replace(InkBase stroke, List<InkBase> strokes)
        {
            if (_strokes.Contains(stroke))
            {
                _strokes.Remove(stroke);
                _strokes.AddRange(strokes);
            }
        }

        // Returns the rect bounds of the group.  Note that bounds
        // is calculated from the stroke bounds, not the playing
        // area.  This is because we are concerned with how the
        // groups are related to each other, not how they are written
        // on the playing area.
        //
        // Projecting bounds into the board space does not guarantee
        // a square.
        public Rect Bounds
        {
            // Recomputed from every stroke on each read and written back into the cached bounds
            // used by ShouldAdd; with no strokes the result is an empty rect at 0,0.
            get
            {
                Rect rect = new Rect(0, 0, 0, 0);
                int counter = 0;
                foreach (InkBase stroke in _strokes)
                {
                    if (counter == 0)
                    {
                        rect = stroke.GetBounds();
                        counter++;
                    }
                    // For the first stroke this unions its bounds with themselves, which leaves
                    // the rect unchanged.
                    rect.Union(stroke.GetBounds());
                }
                bounds = rect;
                return bounds;
            }
        }

        public Rect TransformedBounds
        {
            get
            {
                Rect rect = new Rect(0, 0, 0, 0);
                int counter = 0;
                foreach (InkBase stroke in _strokes)
                {
                    if (counter == 0)
                    {
                        rect = stroke.GetTransformedBounds();
                        counter++;
                    }
                    rect.Union(stroke.GetTransformedBounds());
                }
                // This overwrites the untransformed cache with transformed bounds, so a later
                // ShouldAdd compares against those until Bounds or AddStroke resets them.
                bounds = rect;
                return bounds;
            }
        }

        // returns or sets the Ink colour of the Group.  Strokes may only be added to the
        // Group if their color is the same as the group's color
        public Color StrokeColor
        {
            get
            {
                return color;
            }
            set
            {
                this.color = value;
            }
        }

        // returns or sets the Ink opacity of the Group.  Strokes may only be added to the
        // Group if their opacity is the same as the group's opacity
        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        // Determines whether a Group should be defined as "complete" (and thus no longer
        // accepting new strokes) based on the current time and whether it is longer than
        // timeoutMs since the last update
        public bool ShouldTimeOut(int timeoutTime = timeoutMs)
        {
            TimeSpan elapsed = DateTime.Now.Subtract(lastUpdated);
            if (elapsed.TotalMilliseconds > timeoutTime)
                return true;
            return false;
        }

        // Reads the auto grouping offsets from the settings
        public void ReadRegistrySettings()
        {
            DraveZo.IRegistry reg = null;
            object tmp = DraveZo.Settings.GetSettingValue("AutoGrouping", "AutoGroupingLeftOffset", reg);
            object tmp2 = DraveZo.Settings.GetSettingValue("AutoGrouping", "AutoGroupingRightOffset", reg);
            object tmp3 = DraveZo.Settings.GetSettingValue("AutoGrouping", "AutoGroupingVerticalOffset", reg);
            object tmp4 = DraveZo.Settings.GetSettingValue("AutoGrouping", "AutoGroupingCheckLanguage", reg);

            // set fallback to "old" default settings 
            leftOffset = 50;
            rightOffset = 50;
            verticalOffset = 50;
            bool checkLang = false;
            if (tmp != null && tmp is int)
                leftOffset = (int)tmp;
            if (tmp2 != null && tmp2 is int)
                rightOffset = (int)tmp2;
            if (tmp3 != null && tmp3 is int)
                verticalOffset = (int)tmp3;
            if (tmp4 != null && tmp4 is int)
                checkLang = (int)tmp4 == 0 ? false : true;
            // With language checking on, the stored left and right values stop deciding which side
            // is ignored: right-to-left languages ignore the left edge and left-to-right ones the
            // right edge. Otherwise an offset of 0 means that edge is not checked.
            bool isLangRtoL = DraveZo.LocalizationUtils.GetInstance().CheckLangRtoL();
            ignoreLeftOffset = checkLang ? isLangRtoL : (leftOffset == 0);
            ignoreRightOffset = checkLang ? !isLangRtoL : (rightOffset == 0);
            ignoreVerticalOffset = (verticalOffset == 0);
        }

        /// <summary>
        /// This is the method called by the ink editor when a new stroke is detected.  It will
        /// add the stroke to the group IF it satisfies the "neighbouring" test - that is either
        /// 1) the stroke bounds overlap with the group bounds or 2) the stroke bounds are within
        /// a threshold of the group bounds.  See ShouldAdd(), below.  If the stroke is added, the
        /// group's dimensions are enlarged to include the new stroke bounds.
        /// </summary>
        /// <param name="theStroke">the new stroke to add</param>
        /// <returns>true if the stroke was added, false otherwise</returns>
        public bool AddStroke(InkBase theStroke, bool forceAddToGroup = false)
        {
            if (theStroke == null)
                return false;

            // Forcing skips every ShouldAdd check, including colour, opacity and type, but a
            // stroke already in the group is never added twice.
            if (ShouldAdd(theStroke) || forceAddToGroup)
            {
                if (!_strokes.Contains(theStroke))
                {
                    _strokes.Add(theStroke);
                }
                if (_strokes.Count == 1)
                {
                    bounds = theStroke.GetBounds();
                }
                else
                {
                    Rect newStrokeBounds = theStroke.GetBounds();
                    bounds.Union(newStrokeBounds);
                }

                // Every accepted stroke restarts the timeout window.
                lastUpdated = DateTime.Now;
                return true;
            }
            return false;
        }

        public bool ShouldAdd(InkBase theStroke)
        {

            if (theStroke.IsGroupable == false)
                return false;

            if (color.Equals(theStroke.Color) == false)
            {
                return false;
            }

            if (opacity != theStroke.Opacity)
            {
                return false;
            }
            // All strokes in a group must share the first stroke's runtime type.
            if (_strokes.Count > 0 && _strokes[0].GetType() != theStroke.GetType())
            {
                return false;
            }

            // Measured from the stroke's own timestamp, so a stroke drawn more than 1800 ms after
            // the last update is refused even if it arrives late.
            TimeSpan elapsed = theStroke.TimeStamp - lastUpdated;
            if (elapsed.TotalMilliseconds > timeoutMs)
                return false;

            // clauses short-circuit in the order given and all comparisons must be true
            // to return true
            Rect theStrokeBounds = theStroke.GetBounds();
            // Each rect grows by 10 on every side, so strokes up to about 20 apart still count as
            // touching.
            Rect testTl = Rect.Inflate(theStrokeBounds, 10, 10);
            Rect testGroup = Rect.Inflate(bounds, 10, 10);
            testTl.Intersect(testGroup);
            if (testTl.IsEmpty == false)
            {
                return true;
            }

            // Otherwise the left and right edges must both be within their offsets, and then any
            // one top or bottom pairing within verticalOffset is enough. For example, with offsets
            // of 50, a stroke whose left edge is 30 from the group's and whose top is 40 below the
            // group's bottom is accepted.
            if (ignoreLeftOffset || (Math.Abs(theStrokeBounds.Left - bounds.Left) < leftOffset))
            {
                if (ignoreRightOffset || (Math.Abs(theStrokeBounds.Right - bounds.Right) < rightOffset))
                {
                    if (ignoreVerticalOffset || (Math.Abs(theStrokeBounds.Top - bounds.Bottom) < verticalOffset))
                        return true;
                    if (ignoreVerticalOffset || (Math.Abs(theStrokeBounds.Bottom - bounds.Top) < verticalOffset))
                        return true;
                    if (ignoreVerticalOffset || (Math.Abs(theStrokeBounds.Bottom - bounds.Bottom) < verticalOffset))
                        return true;
                    if (ignoreVerticalOffset || (Math.Abs(theStrokeBounds.Top - bounds.Top) < verticalOffset))
                        return true;
                }
            }
            return false;
        }

        public void Poke()
        {
            lastUpdated = DateTime.Now;
        }

        public DateTime LastUpdatedTime
        {
            get
            {
                return lastUpdated;
            }
        }
    }


}

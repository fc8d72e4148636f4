using System;
using System.Windows;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs used for the SpotlightMagnifierTriggered event.
    /// </summary>
    public class SpotlightMagnifierTriggeredEventArgs : EventArgs
    {
        /// <summary>
        /// IsSpotlight and IsMagnifier are derived from this one flag, so they are always opposite.
        /// </summary>
        bool _isSpotlight = true;
        /// <summary>
        /// The display number is stored as given. No range is checked.
        /// </summary>
        int _displayNum;
        /// <summary>
        /// Rect.Empty is only a field default. The constructor always overwrites it.
        /// </summary>
        Rect _rcTarget = Rect.Empty;

        /// <summary>
        /// Null when no pen colour applied when the event was triggered.
        /// </summary>
        Nullable<System.Windows.Media.Color> _penColor;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal SpotlightMagnifierTriggeredEventArgs(bool isSpotlight, int displayNum, Rect rcTargetAreaScreen, Nullable<System.Windows.Media.Color> penColor)
        {
            // Only this assembly can create these arguments.
            _isSpotlight = isSpotlight;
            _displayNum = displayNum;
            _rcTarget = rcTargetAreaScreen;
            _penColor = penColor;
        }

        /// <summary>
        /// True if this is spotlight event, false if magnifier.
        /// </summary>
        public bool IsSpotlight { get { return _isSpotlight; } }

        /// <summary>
        /// True if magnifier event, false if spotlight.  Convenience parameter.
        /// </summary>
        public bool IsMagnifier { get { return !_isSpotlight; } }

        /// <summary>
        /// The display number where this monitor window occurs.
        /// </summary>
        public int DisplayNum { get { return _displayNum; } }

        /// <summary>
        /// The area which the user has selected, designated in screen coordinates.
        /// </summary>
        public Rect TargetRectScreen { get { return _rcTarget; } }

        /// <summary>
        /// The color of the pen when the magnifier/spotlight event was selected.
        /// Could be null.
        /// </summary>
        public Nullable<System.Windows.Media.Color> PenColor { get { return _penColor; } }
        
    }
}

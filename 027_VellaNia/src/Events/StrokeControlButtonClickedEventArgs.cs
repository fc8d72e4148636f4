using System;
using DraveZo;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs class containing info about the button clicked.
    /// </summary>
    internal class StrokeControlButtonClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Button identity is the only payload.
        /// </summary>
        private StrokeControlButtonType _buttonType;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StrokeControlButtonClickedEventArgs(StrokeControlButtonType buttonType)
        {
            // Public constructor on an internal class, so it is reachable only within the
            // assembly.
            _buttonType = buttonType;
        }

        /// <summary>
        /// The type of the clicked button.
        /// </summary>
        public StrokeControlButtonType ButtonType
        {
            get { return _buttonType; }
        }
    }
}

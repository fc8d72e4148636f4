using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when a stroke control button is clicked.
    /// </summary>
    internal delegate void ButtonClickedHandler(object sender, StrokeControlButtonClickedEventArgs e);
}

using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when a gesture is recognized.
    /// </summary>
    public delegate void GestureHandler(object sender, GestureEventArgs e);
}

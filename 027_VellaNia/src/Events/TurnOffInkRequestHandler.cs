using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised to ask for ink to be turned off.
    /// </summary>
    public delegate void TurnOffInkRequestHandler(object sender, TurnOffInkRequestEventArgs e);
}

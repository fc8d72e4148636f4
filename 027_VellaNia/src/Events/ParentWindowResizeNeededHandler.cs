using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when the parent window needs to be resized.
    /// </summary>
    public delegate void ParentWindowResizeNeededHandler(object sender, ParentWindowResizeNeededEventArgs e);
}

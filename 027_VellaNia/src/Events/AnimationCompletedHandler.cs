using System;
using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when an animation finishes.
    /// </summary>
    internal delegate void AnimationCompletedHandler(object sender, EventArgs e);
}

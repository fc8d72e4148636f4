using System.Runtime.Versioning;
using System.Windows;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when spotlight or magnifier mode is triggered.
    /// </summary>
    public delegate void SpotlightMagnifierTriggeredHandler(object sender, SpotlightMagnifierTriggeredEventArgs e);
}

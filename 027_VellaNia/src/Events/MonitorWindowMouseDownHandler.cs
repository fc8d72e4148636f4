using System.Runtime.Versioning;

namespace VellaNia.Events
{
  /// <summary>
  /// Raised on a mouse down in the monitor window.
  /// </summary>
  internal delegate void MonitorWindowMouseDownHandler(object sender, MonitorWindowMouseDownEventArgs e);
}

using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised to run a command named by its event data.
    /// </summary>
    internal delegate void ExecuteCommandHandler(object sender, ExecuteCommandEventArgs e);
}

namespace SnapShot
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using ScreenCaptureLib;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents the interface that a single-instance application must implement to participate
    /// usage of the WPF single-instance helper classes.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// Called from activating instances of the application other than this one, in order to
        /// activate the existing single instance.
        /// </summary>
        /// <param name="args">
        /// Command-line arguments of the activating instance.
        /// </param>
        /// <returns>
        /// Task that, once it completes, contains a value of true if activation succeeded, or false
        /// if activation failed in some way and further attempts should be made.
        /// </returns>
        Task<bool> SignalExternalCommandLineArgs(IList<string> args);
    }
}

using InkToolbars.View.InkToolbar.ToolbarItemPanel;

namespace InkToolbars
{
  /// <summary>
  /// Interface implemented by objects that provide the ability, when called to,
  /// run a screen capture process and return the results to the
  /// IScreenCaptureLaucher object specified in the structure.
  /// </summary>
  public interface IScreenCaptureProvider
  {
    /// <summary>
    /// Launches a capture mode process (such as by starting a new capture application window),
    /// returning a value indicating success or failure of the capture device to function.  If
    /// success is returned, the capture result image acquired will be delivered to the
    /// IScreenCaptureLaucher object.  If failure is returned, nothing will be delivered.
    /// </summary>
    /// <param name="toolbar">The receiving object assembling the returned capture.</param>
    /// <returns>True if success, otherwise false.</returns>
    bool LaunchCapture(IScreenCaptureLaucher toolbar);

    /// <summary>
    /// True if the capture system is functioning on this board.  Should not spend a lot of time
    /// scanning about for capture devices, but instead should configure a device during first use,
    /// or constructor, and keep that memory of the board.  Try to avoid even checking when the
    /// board is connected.  Boards are modular and could be hot-plugged.
    /// </summary>
    /// <returns>True if the capture system is available and working.</returns>
    bool IsCaptureAvailable();
  }
}

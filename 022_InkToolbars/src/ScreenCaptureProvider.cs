using System.Windows;
using DraleRix;
using DraveZo;

namespace InkToolbars
{
    /// <summary>
    /// Runs the capture of the toolbar's capture item: a rectangle capture. The toolbars hide and
    /// come back through ScreenCapture's state events, which ToolbarController follows.
    /// </summary>
    internal class ScreenCaptureProvider : IScreenCaptureProvider
    {
        private readonly SBSDKConnector _connector;

        public ScreenCaptureProvider(SBSDKConnector connector)
        {
            _connector = connector;
        }

        public bool LaunchCapture(IScreenCaptureLaucher toolbar)
        {
            ToolLaunchUtils.LaunchSpecialTool(toolbar as UIElement, FavoriteSpecialToolType.CaptureRectangle, _connector);
            return true;
        }

        public bool IsCaptureAvailable()
        {
            return true;
        }
    }
}

/*
 * Opens the special presentation tools (spotlight, magnifier, screen shade and four kinds of
 * screen capture) from a toolbar element, then reports the chosen tool to usage tracking when
 * tracking is enabled. LaunchSpecialTool works out which display the triggering element's window
 * belongs to and hands that display id to the three window launchers; the capture calls ignore it.
 * Each window launcher uses the display-specific constructor only when a display id is known. The
 * screen shade also disables edge gestures on its window once the window has loaded.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using InkToolbars.View.InkToolbar;
using MixpanelUsage;
using DraveZo;
using DraleRix;
using ScreenCaptureLib;
using SpotlightLib;

namespace InkToolbars
{
    class ToolLaunchUtils
    {
        /// <summary>
        /// Declared async void, so callers cannot await it. It returns to them at the first awaited
        /// capture or tracking call, and the capture tools finish later.
        /// </summary>
        public static async void LaunchSpecialTool(UIElement uiElement, FavoriteSpecialToolType specialToolType,
            SBSDKConnector connector = null)
        {
            string toolName = string.Empty;
            // Get owner display.
            ExtendedToolbarWindow sourceToolbar = null;
            IdleToolbarWindow sourceIdleToolbar = null;
            string displayId = string.Empty;
            // Only ExtendedToolbarWindow and IdleToolbarWindow carry a DisplayId. A null element
            // or any other host window leaves displayId empty, which makes the launchers use their
            // constructors without a display.
            if (uiElement != null)
            {
                var window = Window.GetWindow(uiElement);
                if (window is ExtendedToolbarWindow)
                {
                    sourceToolbar = window as ExtendedToolbarWindow;
                    if (sourceToolbar != null)
                    {
                        displayId = sourceToolbar.DisplayId;
                    }
                }
                else if (window is IdleToolbarWindow)
                {
                    sourceIdleToolbar = window as IdleToolbarWindow;
                    if (sourceIdleToolbar != null)
                    {
                        displayId = sourceIdleToolbar.DisplayId;
                    }
                }
            }

            switch (specialToolType)
            {
                case FavoriteSpecialToolType.Spotlight:
                    toolName = "Spotlight";
                    LaunchSpotlight(displayId, connector);
                    break;

                case FavoriteSpecialToolType.Magnifier:
                    toolName = "Magnifier";
                    LaunchMagnifier(displayId, connector);
                    break;

                case FavoriteSpecialToolType.ScreenShade:
                    toolName = "Screen Shade";
                    LaunchScreenShade(displayId, connector);
                    break;

                // Each capture case builds a new CaptureTargetSink and sends the result to
                // CaptureTarget.CloudStorage. All four capture cases report the same tracking
                // name.
                case FavoriteSpecialToolType.CaptureRectangle:
                    toolName = "Screen Capture";
                    CaptureTargetSink cts = new CaptureTargetSink();
                    await ScreenCapture.CaptureRectangle(connector, CaptureTarget.CloudStorage,
                        cts);
                    break;

                case FavoriteSpecialToolType.CaptureActiveWindow:
                    toolName = "Screen Capture";
                    CaptureTargetSink captureTargetSinkActiveWindow = new CaptureTargetSink();
                    await ScreenCapture.CaptureWindow(null, connector, CaptureTarget.CloudStorage,
                        captureTargetSinkActiveWindow);
                    break;

                case FavoriteSpecialToolType.CaptureEntireScreen:
                    toolName = "Screen Capture";
                    CaptureTargetSink captureTargetSink = new CaptureTargetSink();
                    await ScreenCapture.CaptureDisplay(null, connector, CaptureTarget.CloudStorage, captureTargetSink);
                    break;

                case FavoriteSpecialToolType.CaptureFreehand:
                    toolName = "Screen Capture";
                    CaptureTargetSink captureTargetSinkFreehand = new CaptureTargetSink();
                    await ScreenCapture.CaptureFreehand(connector, CaptureTarget.CloudStorage,
                        captureTargetSinkFreehand);
                    break;
            }
            // Check if tracking is enable.
            if (!string.IsNullOrEmpty(toolName) && MixpanelUtils.IsUsageTrackingEnabled())
            {
                await MixpanelUtils.GetInstance().SendToolChangeEvent(toolName);
            }
        }

        public static void LaunchSpotlight(string displayId, SBSDKConnector connector)
        {
            SpotlightWindow spotlight;
            // A null or empty display id selects the constructor that takes only the connector.
            if (String.IsNullOrEmpty(displayId))
            {
                spotlight = new SpotlightWindow(connector);
            }
            else
            {
                spotlight = new SpotlightWindow(displayId, connector);
            }
            spotlight.Show();
        }

        public static void LaunchMagnifier(string displayId, SBSDKConnector connector)
        {
            MagnifyWindow magnify;
            if (String.IsNullOrEmpty(displayId))
            {
                magnify = new MagnifyWindow(connector);
            }
            else
            {
                magnify = new MagnifyWindow(displayId, connector);
            }
            magnify.Show();
        }

        public static void LaunchScreenShade(string displayId, SBSDKConnector connector)
        {
            ScreenShadeWindow screenShade;
            if (String.IsNullOrEmpty(displayId))
            {
                screenShade = new ScreenShadeWindow(connector);
            }
            else
            {
                screenShade = new ScreenShadeWindow(displayId, connector);
            }

            // The handler is attached before Show so it is in place when the window raises its
            // Loaded event.
            screenShade.Loaded += screenShadeWindow_Loaded;
            screenShade.Show();
        }

        static void screenShadeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Window)
            {
                // EnsureHandle returns the window's native handle, creating it if needed, which
                // the edge-gesture call takes as its argument.
                NativeInterop.GetInstance().DisableEdgeGestureWhenFullScreen(
                    new WindowInteropHelper(sender as Window).EnsureHandle());
            }
        }
    }
}

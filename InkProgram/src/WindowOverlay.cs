using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using BrabeVan;
using DraleRix;
using DraveZo;
using RalsaTra;
using SMARTInkWindowTracker;
using VellaNia;
using VellaNia.Events;

namespace InkProgram
{
    /// <summary>
    /// The ink overlay of one application window: a VellaNia DefaultOverlayWindow over the window's
    /// client area, through the BrabeVan wrappers for browsers (IEOverlayWrapper on Internet
    /// Explorer's page window, DefaultOverlayWrapper for the others). It is owned by the window, so
    /// it stays just above it and is minimized with it.
    /// </summary>
    public class WindowOverlay : IOverlay
    {
        private static readonly string[] Browsers = { "chrome", "iexplore", "firefox", "msedge" };

        [DllImport("user32.dll")]
        private static extern bool IsZoomed(IntPtr hWnd);

        private IOverlayHelper _helper;
        private IntPtr _target;
        private DefaultOverlayWindow _window;
        private IBrowserOverlayWrapper _wrapper;
        private IntPtr _overlayHandle;
        private IProcessInfo _process;
        private bool _closed;

        /// <summary>The plug-in instance the manager asks for overlays.</summary>
        public WindowOverlay()
        {
        }

        public OverlayInfo GetOverlayInfo()
        {
            return new OverlayInfo("DefaultOverlay", 1.0);
        }

        /// <summary>
        /// helper is the overlay manager, which is also the tool source, tool changer and touch
        /// monitor of the overlay.
        /// </summary>
        public IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            WindowOverlay overlay = new WindowOverlay();
            overlay._helper = helper;
            overlay._target = windowTracker.WindowHandle;
            IToolSource toolSource = helper as IToolSource;
            ISBSDKToolChanger toolChanger = helper as ISBSDKToolChanger;
            ITouchMonitor touchMonitor = helper as ITouchMonitor;

            if (Browsers.Contains(processInfo.ProcessName, StringComparer.OrdinalIgnoreCase))
            {
                IntPtr ieServer = FindChild(overlay._target, "Internet Explorer_Server");
                if (ieServer != IntPtr.Zero)
                    overlay._wrapper = new IEOverlayWrapper(ieServer, touchMonitor, helper, toolSource, toolChanger);
                else
                    overlay._wrapper = new DefaultOverlayWrapper(overlay._target, touchMonitor, helper, toolSource, toolChanger);
                overlay._window = overlay._wrapper.GetOverlayWindow();
            }
            else
            {
                overlay._window = new DefaultOverlayWindow(toolSource, toolChanger);
                overlay._window.SetTouchMonitor(touchMonitor);
                overlay._window.SpotlightMagnifierTriggered += overlay.Window_SpotlightMagnifierTriggered;
            }

            overlay._process = processInfo;
            overlay._window.Closed += (s, e) => overlay._closed = true;
            overlay._window.TurnOffInkRequested += overlay.Window_TurnOffInkRequested;
            overlay._window.WindowCaptureTriggered += overlay.Window_WindowCaptureTriggered;
            overlay._window.VisibleInkStateChanged += (s, e) => helper.OverlayInkStateChanged(overlay._target, e.HasVisibleInk);
            overlay._window.ShowActivated = false;
            WindowInteropHelper interop = new WindowInteropHelper(overlay._window);
            interop.Owner = overlay._target;
            overlay._overlayHandle = interop.EnsureHandle();
            overlay.UpdateSize();
            overlay.UpdatePosition();
            overlay.Show();

            SBSDKConnector connector = helper.GetSBSDKConnector();
            connector.RegisterWindows(overlay._window.EventConsumer, new[] { overlay._overlayHandle.ToInt32(), overlay._target.ToInt32() });
            return overlay;
        }

        /// <summary>
        /// The overlay menu's turn-off: for the whole application (IsTrue) the process joins the
        /// user's exclusion list and its overlays close; otherwise only this window's overlay closes.
        /// </summary>
        private void Window_TurnOffInkRequested(object sender, TurnOffInkRequestEventArgs e)
        {
            if (e.IsTrue)
            {
                // A saved add is read back from the per-user file; a corporate install keeps it in
                // memory only, which a reload would drop.
                if (NullOverlay.UserAddProcessToNullOverlayList(_process))
                    NullOverlay.Reinitialize();
                _helper.RemoveOverlaysByRequest(_process);
            }
            else
            {
                Close();
            }
        }

        /// <summary>The overlay menu's capture: the window under the overlay, with its ink.</summary>
        private async void Window_WindowCaptureTriggered(object sender, EventArgs e)
        {
            System.Windows.Rect rect = NativeInteropHelpers.GetWindowRectEx(_target);
            await ScreenCaptureLib.ScreenCapture.CaptureRectangle(rect, _helper.GetSBSDKConnector(), ScreenCaptureLib.CaptureTarget.Notebook);
        }

        /// <summary>The magic pen's circle or rectangle: a spotlight or magnifier over that area, as 028's wrappers do.</summary>
        private void Window_SpotlightMagnifierTriggered(object sender, SpotlightMagnifierTriggeredEventArgs e)
        {
            SBSDKConnector connector = _helper.GetSBSDKConnector();
            if (e.IsSpotlight)
                new SpotlightLib.SpotlightWindow(e.DisplayNum, e.TargetRectScreen, connector, e.PenColor).Show();
            else
                new SpotlightLib.MagnifyWindow(e.DisplayNum, e.TargetRectScreen, connector, e.PenColor).Show();
        }

        /// <summary>A mouse down anywhere (screen pixels), for the overlay's menus.</summary>
        public void GlobalMouseDown(System.Windows.Point pt)
        {
            if (!_closed)
                _window.GlobalMouseDown(pt, false);
        }

        /// <summary>A capture started or ended: the overlay menu hides meanwhile.</summary>
        public void CaptureStateChanged(bool starting)
        {
            if (_closed)
                return;
            if (starting)
                _window.CaptureStarting();
            else
                _window.CaptureEnded();
        }

        private static IntPtr FindChild(IntPtr hWnd, string className)
        {
            foreach (int child in NativeInteropHelpers.GetChildWindows(hWnd))
            {
                if (NativeInteropHelpers.GetClassNameWrapper(new IntPtr(child)) == className)
                    return new IntPtr(child);
            }
            return IntPtr.Zero;
        }

        public IntPtr TargetWindow
        {
            get { return _target; }
        }

        /// <summary>
        /// Toolbar size of the boards under the window (the size override setting wins) and the
        /// height of its screen, for the overlay menu.
        /// </summary>
        public void UpdateSize()
        {
            System.Windows.Rect rect = NativeInteropHelpers.GetWindowRectEx(_target);
            ToolbarSize size = _helper.GetSBSDKConnector().GetMaxScaledToolbarSize(BoardInfo.GetInstance().WindowLocation(rect));
            object sizeOverride = Settings.GetSettingValue(null, "SizeOverride");
            if (sizeOverride != null)
                size = (ToolbarSize)sizeOverride;
            double screenHeight = System.Windows.Forms.Screen.FromHandle(_target).Bounds.Height;
            if (_wrapper != null)
                _wrapper.SetToolbarSize(size, screenHeight);
            else
                _window.SetToolbarSize(size, screenHeight);
        }

        /// <summary>Puts the overlay over the window's client area (WPF units).</summary>
        public void UpdatePosition()
        {
            if (_closed)
                return;
            IEOverlayWrapper ieWrapper = _wrapper as IEOverlayWrapper;
            if (ieWrapper != null)
            {
                ieWrapper.OnSize();
                return;
            }
            System.Windows.Rect rect = _target.GetClientRectEx();
            if (rect.IsEmpty)
                return;
            _window.SetWindowPosition((int)(rect.Left / DPIUtils.DPIX), (int)(rect.Top / DPIUtils.DPIY),
                (int)(rect.Width / DPIUtils.DPIX), (int)(rect.Height / DPIUtils.DPIY), IsZoomed(_target));
        }

        /// <summary>Makes the overlay take mouse and pen input while a tool that draws is picked.</summary>
        public void SetTool(InkTool tool)
        {
            _window.SetMouseInteractionStateForTool(tool);
        }

        public void Show()
        {
            if (_closed)
                return;
            if (_window.ShouldShow)
                _window.Show();
            else
                _window.Hide();
        }

        public void Hide()
        {
            if (!_closed)
                _window.Hide();
        }

        public void Close()
        {
            if (_closed)
                return;
            _helper.GetSBSDKConnector().UnregisterConsumer(_window.EventConsumer);
            if (_wrapper != null)
            {
                _wrapper.OnDispose();
            }
            else
            {
                _window.OverlayClosing = true;
                _window.Close();
            }
            _closed = true;
        }

        public void SetOverlayMode(OverlayMode mode)
        {
            if (_closed)
                return;
            _window.SetOverlayMode(mode);
            Show();
        }

        public void ClearInk()
        {
            _window.ClearAll();
        }

        public bool HasVisibleInk()
        {
            return _window.HasVisibleInk();
        }

        public void OnNBTransparentModeChanged()
        {
        }

        public void SettingUpdated(string settingSubtype, object newValue)
        {
        }

        public void Configure(SMARTInkSDK.OverlayOptions opts)
        {
            _window.Configure(opts);
        }

        public void SetViewport(System.Windows.Rect viewport)
        {
            _window.SetWindowPosition((int)viewport.Left, (int)viewport.Top, (int)viewport.Width, (int)viewport.Height);
        }

        public IntPtr GetWindowHandle()
        {
            return _overlayHandle;
        }

        public bool IsContextMenuShown()
        {
            return _window.IsContextMenuShown();
        }

        public bool IsClosed
        {
            get { return _closed; }
        }
    }
}

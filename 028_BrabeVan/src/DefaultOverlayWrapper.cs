/*
 * Wraps a DefaultOverlayWindow attached to one browser window handle, recording that window's
 * process id and whether the process is named chrome or iexplore. After construction, callers use
 * the getters and setters for the owner id, the z-order flag and the tools, and spotlight or
 * magnifier requests raised by the overlay become new windows here. GetMenuWindow finds a visible
 * popup menu parented to the browser window. OnDispose detaches the event handler, closes the
 * overlay and nulls the overlay reference.
 */
using VellaNia;
using VellaNia.Events;
using DraveZo;
using DraveZo.SBSDK;
using DraveZo.Tracker;
using SMARTInkWindowTracker;
using RalsaTra;
using SpotlightLib;
using System;

namespace BrabeVan
{
    public class DefaultOverlayWrapper : IBrowserOverlayWrapper
    {
        /// <summary>
        /// Set to null by OnDispose; of the forwarding methods, only setTool checks for null before
        /// using it.
        /// </summary>
        private DefaultOverlayWindow m_overlayWindow;
        private IntPtr   m_hwnd = IntPtr.Zero;
        private bool     m_bNeedSetZOrder = false;
        private int      m_processId = 0;
        /// <summary>
        /// Holds -1 until setOwner is called; this class only stores and returns it.
        /// </summary>
        private int      m_owner = -1;
        /// <summary>
        /// Set only from the process name, and GetMenuWindow searches only when it is true.
        /// </summary>
        private bool     m_bIsChrome;
        private bool     m_bIsIE;
        private IOverlayHelper m_helper;

        /// <summary>
        /// Builds its own overlay; the optional tool arguments default to null and can be replaced
        /// later through setTool.
        /// </summary>
        public DefaultOverlayWrapper(IntPtr hwnd, ITouchMonitor monitor, IOverlayHelper helper, IToolSource toolSource= null, ISBSDKToolChanger toolChanger = null)
        {
            m_hwnd = hwnd;
            ProcessInfo info = new ProcessInfo(hwnd);
            m_processId = info.ProcessId;
            m_bIsChrome = (null != info.ProcessName && info.ProcessName == "chrome");
            m_bIsIE = (null != info.ProcessName && info.ProcessName == "iexplore");

            // The fourth argument is true when the process is named chrome or iexplore, and false
            // for any other process.
            m_overlayWindow = new DefaultOverlayWindow(toolSource, toolChanger, null, m_bIsChrome || m_bIsIE ? true : false, false, false);
            m_overlayWindow.SetTouchMonitor(monitor);
            m_helper = helper;

            m_overlayWindow.SpotlightMagnifierTriggered += m_overlayWindow_SpotlightMagnifierTriggered;
        }

        /// <summary>
        /// Adopts an overlay created elsewhere, so m_bIsIE stays false and m_helper stays null,
        /// which means spotlight windows get a null connector.
        /// </summary>
        public DefaultOverlayWrapper(IntPtr hwnd, DefaultOverlayWindow overlayWindow)
        {
            m_hwnd = hwnd;
            m_overlayWindow = overlayWindow;
            ProcessInfo info = new ProcessInfo(hwnd);
            m_processId = info.ProcessId;
            m_bIsChrome = (null != info.ProcessName && info.ProcessName == "chrome");

            m_overlayWindow.SpotlightMagnifierTriggered += m_overlayWindow_SpotlightMagnifierTriggered;
        }

        /// <summary>
        /// Each trigger creates and shows a new window over e.TargetRectScreen on e.DisplayNum; no
        /// reference to it is kept here.
        /// </summary>
        void m_overlayWindow_SpotlightMagnifierTriggered(object sender, SpotlightMagnifierTriggeredEventArgs e)
        {
            if (e.IsSpotlight)
            {
                SpotlightWindow spotlight = new SpotlightWindow(e.DisplayNum, e.TargetRectScreen, m_helper != null ? m_helper.GetSBSDKConnector() : null, e.PenColor);
                spotlight.Show();
            }
            else
            {
                MagnifyWindow spotlight = new MagnifyWindow(e.DisplayNum, e.TargetRectScreen, m_helper != null ? m_helper.GetSBSDKConnector() : null, e.PenColor);
                spotlight.Show();
            }
        }

        public DefaultOverlayWindow GetOverlayWindow()
        {
            return m_overlayWindow;
        }
        public IntPtr GetAttachedHWND()
        {
            return m_hwnd;
        }
        public void OnDispose()
        {
            // Unsubscribes first so no spotlight request reaches this wrapper while the overlay
            // closes.
            m_overlayWindow.SpotlightMagnifierTriggered -= m_overlayWindow_SpotlightMagnifierTriggered;

            // OverlayClosing is set before Close so it is already true while Close runs.
            m_overlayWindow.OverlayClosing = true;
            m_overlayWindow.Close();
            m_overlayWindow = null;
        }
        public BrowserOverlayWrapperType GetWrapperType()
        {
            return BrowserOverlayWrapperType.Default;
        }

        public bool NeedSetZorder()
        {
            return m_bNeedSetZOrder;
        }
        public void setZorder(bool bSet)
        {
            m_bNeedSetZOrder = bSet;
        }

        public void setTool(IToolSource toolSource, ISBSDKToolChanger toolChanger)
        {
            if (null != m_overlayWindow)
            {
                m_overlayWindow.ToolSource = toolSource;
                m_overlayWindow.ToolChanger = toolChanger;
            }
        }
        public void setOwner(int id)
        {
            m_owner = id;
        }

        public int getOwner()
        {
            return m_owner;
        }
        public int GetProcessId()
        {
            return m_processId;
        }

        /// <summary>
        /// Returns IntPtr.Zero unless the process is named chrome and the first top-level window of
        /// class Chrome_WidgetWin_1 is visible and parented to hWndBrowser.
        /// </summary>
        public IntPtr GetMenuWindow(IntPtr hWndBrowser)
        {
            if (m_bIsChrome)
            {
                INativeInterop nativeInterop = NativeInterop.GetInstance();
                IntPtr hWndChromeMenu = nativeInterop.FindWindow("Chrome_WidgetWin_1", null);
                if (hWndChromeMenu != IntPtr.Zero &&
                    nativeInterop.IsWindowVisible(hWndChromeMenu) &&
                    nativeInterop.GetParent(hWndChromeMenu) == hWndBrowser)
                {
                    IntPtr hWndCanvas = nativeInterop.GetWindow(hWndChromeMenu, NativeInteropDefinitions.GetWindow_Cmd.GW_CHILD);

                    // A child of class wisptis_feedback_window is returned in place of the menu;
                    // otherwise the menu handle itself is returned.
                    if (NativeInteropHelpers.GetClassNameWrapper(hWndCanvas) == "wisptis_feedback_window")
                    {
                        return hWndCanvas;
                    }

                    return hWndChromeMenu;
                }
            }

            return IntPtr.Zero;
        }

        public void SetToolbarSize(ToolbarSize size, double screenHeight)
        {
            m_overlayWindow.SetToolbarSize(size, screenHeight);
        }
    }
}

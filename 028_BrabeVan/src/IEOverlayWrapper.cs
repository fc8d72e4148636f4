/*
 * Attaches an overlay to an MSHTML server window and keeps it in step with the page's scroll,
 * size, zoom and unload. Init gets the document by sending the registered WM_HTML_GETOBJECT
 * message and calling ObjectFromLresult, gets the window through IServiceProvider, and advises an
 * IEEventSink on its HTMLWindowEvents2 connection point. The sink posts OnScroll, OnSize and
 * OnUnload to the main thread, and these read offsets and zoom through GetIEScrollbarInfo before
 * calling into the overlay. OnDispose runs UnHookupIE so the sink is unadvised and its
 * back-reference cleared before the COM objects are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using mshtml;
using VellaNia;
using VellaNia.Events;
using DraveZo;
using DraveZo.SBSDK;
using DraveZo.Tracker;
using SMARTInkWindowTracker;
using RalsaTra;
using SpotlightLib;
using Microsoft.Win32;
using System.Windows.Threading;

namespace BrabeVan
{
    /// <summary>
    /// Receives window events from the hooked page; only scroll, load, resize and unload do work,
    /// and each posts the matching wrapper method through MainThreadInvoker.
    /// </summary>
    internal class IEEventSink : HTMLWindowEvents2
    {
        /// <summary>
        /// Cleared by Unhook, so events that still arrive after unhooking do nothing.
        /// </summary>
        private IEOverlayWrapper m_ieOverlayWindow = null;

        public IEEventSink(IEOverlayWrapper overlayWindow)
        {
            m_ieOverlayWindow = overlayWindow;
        }

        public void Unhook()
        {
            m_ieOverlayWindow = null;
        }

        public void onscroll(IHTMLEventObj pEvtObj)
        {
            // Copied to a local so an Unhook between the null check and the call cannot leave a
            // null target.
            IEOverlayWrapper overlayWindow = m_ieOverlayWindow;
            if (overlayWindow != null)
            {
                // Posted through MainThreadInvoker rather than called inline on the thread that
                // raised the COM event.
                MainThreadInvoker.BeginInvoke((Action)overlayWindow.OnScroll);
            }
        }

        public void onafterprint(IHTMLEventObj pEvtObj){}
        public void onbeforeprint(IHTMLEventObj pEvtObj){}
        public void onbeforeunload(IHTMLEventObj pEvtObj){}
        public void onblur(IHTMLEventObj pEvtObj){}
        public void onerror(string description, string url, int line){}
        public void onfocus(IHTMLEventObj pEvtObj){}
        public bool onhelp(IHTMLEventObj pEvtObj)
        {
            return false;
        }
        /// <summary>
        /// A page load reuses OnScroll so the overlay picks up the new page's scroll offsets and
        /// zoom.
        /// </summary>
        public void onload(IHTMLEventObj pEvtObj)
        {
            IEOverlayWrapper overlayWindow = m_ieOverlayWindow;
            if (overlayWindow != null)
            {
                MainThreadInvoker.BeginInvoke((Action)overlayWindow.OnScroll);
            }
        }
        public void onresize(IHTMLEventObj pEvtObj)
        {
            IEOverlayWrapper overlayWindow = m_ieOverlayWindow;
            if (overlayWindow != null)
            {
                MainThreadInvoker.BeginInvoke((Action)overlayWindow.OnSize);
            }
        }
        public void onunload(IHTMLEventObj pEvtObj)
        {
            IEOverlayWrapper overlayWindow = m_ieOverlayWindow;
            if (overlayWindow != null)
            {
                MainThreadInvoker.BeginInvoke((Action)overlayWindow.OnUnload);
            }
        }
    }

    public class IEOverlayWrapper : IBrowserOverlayWrapper
    {
        /// <summary>
        /// Lets HookupIE re-post itself to the dispatcher when a document was returned but hooking
        /// did not finish.
        /// </summary>
        private delegate bool HookupIEDelegate();

        static class NativeMethods
        {
            /// <summary>
            /// Passed to SendMessageTimeout so the call returns instead of waiting on a hung
            /// window.
            /// </summary>
            internal const int SMTO_ABORTIFHUNG = 0x0002;

            [DllImport("User32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
            public static extern int RegisterWindowMessage(string message);

            [DllImport("User32.dll")]
            internal static extern int SendMessageTimeout(IntPtr hWnd, int uMsg, int wParam, int lParam, int fuFlags, int uTimeout, out UIntPtr lpdwResult);

            [DllImport("oleacc.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
            internal static extern int ObjectFromLresult(int lResult, ref Guid riid, int wParam, out IHTMLDocument2 ppvObject);
        }

        /// <summary>
        /// Last zoom read from the registry, multiplied by the display scale; starts at 1 and is
        /// reported whenever the registry cannot be read.
        /// </summary>
        private float m_zoom = 1.0f;
        private IHTMLWindow2     m_ieWindow = null;
        private IHTMLDocument2   m_ieDocument = null;
        /// <summary>
        /// Cookie returned by Advise; UnHookupIE needs it to Unadvise the sink and then resets it
        /// to 0.
        /// </summary>
        private int              m_ieCookie;
        private IEEventSink      m_ieSink = null;
        private IntPtr           m_ieHwnd = IntPtr.Zero;
        /// <summary>
        /// Counts HookupIE attempts, including re-posted ones, and is never reset, so at most 101
        /// attempts pass the limit check over the wrapper's lifetime.
        /// </summary>
        private int              m_hookupCount;
        private bool             m_bNeedSetZOrder = false;
        private int              m_processId = 0;
        private DefaultOverlayWindow m_overlayWindow = null;
        private int              m_owner = -1;
        /// <summary>
        /// appVersion of the hooked window; empty until a hook gets that far, so IsIE10 is false
        /// before then.
        /// </summary>
        private string           m_IEversion = "";
        /// <summary>
        /// Popup handle set by SetAssociatedGoogleToolbarWindow; _hWndLastReported holds the value
        /// last returned, which is used to detect changes.
        /// </summary>
        private IntPtr           _hWndGoogleToolbarWindow = IntPtr.Zero;
        private IntPtr           _hWndLastReported = IntPtr.Zero;

        /// <summary>
        /// -1 means the lookup has not run, 0 means it ran and found no match, and a value above 0
        /// is the process id found.
        /// </summary>
        private int              _bingToolbarProcess = -1;
        private int              _googleToolbarProcess = -1;
        private IOverlayHelper m_helper;

        /// <summary>
        /// Creates its own overlay with the fourth argument fixed to true.
        /// </summary>
        public IEOverlayWrapper(IntPtr hwndInterneExplorer_Server, ITouchMonitor touchMonitor, IOverlayHelper helper, IToolSource toolSource = null, ISBSDKToolChanger toolChanger = null)
        {
            DefaultOverlayWindow overlayWindow = new DefaultOverlayWindow(toolSource, toolChanger, null, true, false, false);
            overlayWindow.SetTouchMonitor(touchMonitor);

            Init(hwndInterneExplorer_Server, overlayWindow);
            m_helper = helper;
        }

        /// <summary>
        /// m_helper stays null with this constructor, so spotlight windows get a null connector.
        /// </summary>
        public IEOverlayWrapper(IntPtr hwndInterneExplorer_Server, DefaultOverlayWindow overlayWindow)
        {
            Init(hwndInterneExplorer_Server, overlayWindow);
        }

        private void Init(IntPtr hwndInterneExplorer_Server, DefaultOverlayWindow overlayWindow)
        {
            m_overlayWindow = overlayWindow;
            m_overlayWindow.SpotlightMagnifierTriggered += m_overlayWindow_SpotlightMagnifierTriggered;

            m_ieHwnd = hwndInterneExplorer_Server;
            ProcessInfo info = new ProcessInfo(hwndInterneExplorer_Server);
            m_processId = info.ProcessId;

            // HookupIE also returns true when it only re-posted itself, so OnScroll is posted in
            // that case too; a false result posts nothing.
            if (HookupIE())
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnScroll));
        }

        /// <summary>
        /// Each trigger shows a new spotlight or magnifier window; no reference to it is kept.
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

        public void SetToolbarSize(ToolbarSize size, double screenHeight)
        {
            m_overlayWindow.SetToolbarSize(size, screenHeight);
        }

        public DefaultOverlayWindow GetOverlayWindow()
        {
            return m_overlayWindow;
        }
        public IntPtr GetAttachedHWND()
        {
            return m_ieHwnd;
        }
        public void OnDispose()
        {
            // Unhooks first so the sink stops forwarding events before the overlay is closed and
            // nulled.
            UnHookupIE();
            m_overlayWindow.OverlayClosing = true;
            m_overlayWindow.Close();
            m_overlayWindow = null;
        }
        public BrowserOverlayWrapperType GetWrapperType()
        {
            return BrowserOverlayWrapperType.IE;
        }
       
        /// <summary>
        /// Returns false, with no retry, when the overlay is gone, the attempt limit is passed, the
        /// server window returns no object, or a COM call throws. Returns true when the sink was
        /// advised or when the attempt was re-posted.
        /// </summary>
        private bool HookupIE()
        {
            try
            {
                // Post-increment: calls that see counts 0 through 100 pass, so the 102nd call is
                // the first one refused.
                if (m_overlayWindow == null || m_hookupCount++ > 100)
                    return false;
                // Re-hooking first unadvises the previous sink and releases the COM objects.
                if (m_ieWindow != null && m_ieSink != null)
                    UnHookupIE();

                Guid IID_IHTMLDocument2 = typeof(IHTMLDocument2).GUID;
                Guid IID_IHTMLWindow2 = typeof(IHTMLWindow2).GUID;
                bool bHooked = false;
                try
                {
                    int nMsg = NativeMethods.RegisterWindowMessage("WM_HTML_GETOBJECT");
                    UIntPtr lResultData = UIntPtr.Zero;
                    // Waits at most 10000 ms and gives up early on a hung window; a zero result
                    // means no document was returned, and the hook fails.
                    NativeMethods.SendMessageTimeout(m_ieHwnd, nMsg, 0, 0, NativeMethods.SMTO_ABORTIFHUNG, 10000, out lResultData);
                    if (lResultData.ToUInt32() != 0)
                    {
                        NativeMethods.ObjectFromLresult((int)lResultData.ToUInt32(), ref IID_IHTMLDocument2, 0, out m_ieDocument);
                        if (m_ieDocument != null)
                        {
                            // The window is obtained through the document's IServiceProvider,
                            // using the IHTMLWindow2 IID as both the service id and the interface
                            // id.
                            IServiceProvider serviceProvider = m_ieDocument as IServiceProvider;
                            if (serviceProvider != null)
                            {
                                object o;
                                serviceProvider.QueryService(ref IID_IHTMLWindow2, ref IID_IHTMLWindow2, out o);
                                m_ieWindow = o as IHTMLWindow2;
                                if (m_ieWindow != null)
                                {
                                    m_IEversion = m_ieWindow.clientInformation.appVersion;

                                    IConnectionPointContainer cpContainer = (IConnectionPointContainer)m_ieWindow;
                                    Guid IID_HTMLWindowEvents2 = typeof(HTMLWindowEvents2).GUID;
                                    if (cpContainer != null)
                                    {
                                        IConnectionPoint cp;
                                        cpContainer.FindConnectionPoint(ref IID_HTMLWindowEvents2, out cp);
                                        m_ieSink = new IEEventSink(this);
                                        // Advise registers the sink for HTMLWindowEvents2, and the
                                        // returned cookie is kept for UnHookupIE.
                                        cp.Advise(m_ieSink, out m_ieCookie);
                                        bHooked = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
                // When a document arrived but no window or container was found, the attempt is
                // re-posted to the dispatcher and still counts toward the limit.
                if (!bHooked)
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new HookupIEDelegate(HookupIE));
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions outside the inner try, such as those from UnHookupIE, are logged and
                // rethrown.
                Logger.LogException("IEOverlayWrapper:HookupIE", ex);
                throw;
            }
        }

        // Sigh, seems to be the only way to know in some cases
        public bool IsIE10()
        {
            // Substring match on appVersion; false while m_IEversion is still empty.
            return m_IEversion.Contains("MSIE 10");
        }

        private void UnHookupIE()
        {
            // Unadvise errors are ignored so the sink and the COM references below are still
            // released.
            if (m_ieWindow != null && m_ieSink != null)
            {
                try
                {
                    IConnectionPointContainer cpContainer = (IConnectionPointContainer)m_ieWindow;
                    IConnectionPoint cp;
                    Guid IID_HTMLWindowEvents2 = typeof(HTMLWindowEvents2).GUID;
                    cpContainer.FindConnectionPoint(ref IID_HTMLWindowEvents2, out cp);
                    cp.Unadvise(m_ieCookie);
                }
                catch { }
                m_ieCookie = 0;
            }
            if (m_ieSink != null)
            {
                // Clears the sink's back-reference so late events are dropped.
                m_ieSink.Unhook();
                m_ieSink = null;
            }
            if (m_ieWindow != null)
            {
                // FinalReleaseComObject drops every runtime reference to the object, so the field
                // is nulled right after and must not be used again.
                Marshal.FinalReleaseComObject(m_ieWindow);
                m_ieWindow = null;
            }
            if (m_ieDocument != null)
            {
                Marshal.FinalReleaseComObject(m_ieDocument);
                m_ieDocument = null;
            }
        }

        /// <summary>
        /// Reads scroll offsets and extents from the page and zoom from the registry. Returns false
        /// only when not hooked or when the DOM read throws; a failed zoom read still returns true.
        /// </summary>
        private bool GetIEScrollbarInfo(ref long left, ref long top, ref long width, ref long height, ref float zoom)
        {
            if (m_ieDocument == null || m_ieWindow == null)
                return false;

            Guid IID_IHTMLDocument3 = typeof(IHTMLDocument3).GUID;
            IHTMLElement2 element = null;
            try
            {
                IHTMLDocument3 document = (IHTMLDocument3)m_ieDocument;
                element = ((document.documentElement as IHTMLElement2));
                top = element.scrollTop;
                left = element.scrollLeft;
                // When the root element reports no scroll, offsets and extents come from the body,
                // so a page at the origin also uses the body's extents.
                if (top == 0 && left == 0)
                {
                    IHTMLElement2 element2 = ((IHTMLElement2)m_ieDocument.body);
                    top = element2.scrollTop;
                    left = element2.scrollLeft;
                    height = element2.scrollHeight;
                    width = element2.scrollWidth;
                }
                else
                {
                    height = element.scrollHeight;
                    width = element.scrollWidth;
                }
            }
            catch (Exception)
            {
                return false;
            }
            // Defaults to the last known zoom, which is kept if the registry key is missing or
            // reading it throws.
            zoom = m_zoom;
            try
            {
                uint dpiX, dpiY;
                DPIUtils.GetDPIForCurrentDisplayForWindow(m_ieHwnd, out dpiX, out dpiY);

                // Example: dpiX 144 gives a displayScale of 1.5.
                float displayScale = (float)dpiX / 96;

                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Zoom");
                if (registryKey != null)
                {
                    object zoomFactor = registryKey.GetValue("ZoomFactor");

                    if (zoomFactor == null)
                    {
                        zoom = 1.0f * displayScale;
                    }
                    else
                    {
                        // Throws if the value is not an int, and the catch then leaves zoom at
                        // m_zoom. Example: ZoomFactor 100000 with dpiX 144 gives 100000 / 100000 *
                        // 1.5 = 1.5.
                        int zmfactor = (int)zoomFactor;
                        zoom = zmfactor / 100000.0f * displayScale;
                    }
                    registryKey.Close();
                    // Stored only when the key exists; OnSize compares this value against the one
                    // it held before the read.
                    m_zoom = zoom;
                }
            }
            catch (Exception)
            {
            }
            return true;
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

        /// <summary>
        /// Runs from onresize on the main thread. Repositions the overlay over the server window's
        /// client area when that window is visible, then notifies the overlay only if the zoom
        /// changed.
        /// </summary>
        public void OnSize()
        {
            try
            {
                DefaultOverlayWindow overlayWindow = m_overlayWindow;
                if (overlayWindow == null)
                    return;

                if (NativeInterop.GetInstance().IsWindowVisible(m_ieHwnd))
                {
                    Rect rect = m_ieHwnd.GetClientRectEx();

                    // Each client-rect value is divided by DPIUtils.DPIX or DPIY and truncated to
                    // int when passed on.
                    double left = rect.Left / DPIUtils.DPIX;
                    double top = rect.Top / DPIUtils.DPIY;

                    double width = rect.Width / DPIUtils.DPIX;
                    double height = rect.Height / DPIUtils.DPIY;
                    
                    overlayWindow.SetWindowPosition((int)left, (int)top, (int)width, (int)height, false);
                    overlayWindow.UpdateLayout();
                }

                long left_ = 0, top_ = 0, width_ = 0, height_ = 0;
                // oldZoom is captured before GetIEScrollbarInfo updates m_zoom, so comparing the
                // two detects a zoom change since the last read.
                float oldZoom = m_zoom, zoom_ = 1.0f;
                if (GetIEScrollbarInfo(ref left_, ref top_, ref width_, ref height_, ref zoom_))
                {
                    // An unchanged zoom sends nothing, so a plain resize never calls
                    // OnBrowserZoomChanged.
                    if (oldZoom != m_zoom)
                    {
                        overlayWindow.OnBrowserZoomChanged((float)left_, (float)top_, (float)width_, (float)height_, zoom_);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("IEOverlayWrapper:OnSize", ex);
                throw;
            }
        }

        public void OnScroll()
        {
            try
            {
                DefaultOverlayWindow overlayWindow = m_overlayWindow;
                if (overlayWindow == null)
                    return;

                long left = 0, top = 0, width = 0, height = 0;
                float zoom = 1.0f;
                if (GetIEScrollbarInfo(ref left, ref top, ref width, ref height, ref zoom))
                {
                    uint dpiX, dpiY;
                    DPIUtils.GetDPIForCurrentDisplayForWindow(m_ieHwnd, out dpiX, out dpiY);

                    // Example: left 300 with dpiX 144 gives a scale of 1.5 and a scrollDistanceX
                    // of 200.
                    double dpiXScale = dpiX / 96.0, dpiYScale = dpiY / 96.0;
                    // Scroll distance is in the browser's coordinate system!
                    float scrollDistanceX = (float)(left / dpiXScale);
                    float scrollDistanceY = (float)(top / dpiYScale);

                    overlayWindow.OnScroll(scrollDistanceX, scrollDistanceY, zoom);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("IEOverlayWrapper:OnScroll", ex);
                throw;
            }
        }

        /// <summary>
        /// Clears the overlay when the page unloads; on a disposed wrapper it does nothing.
        /// </summary>
        public void OnUnload()
        {
            try
            {
                DefaultOverlayWindow overlayWindow = m_overlayWindow;
                if(overlayWindow != null)
                    overlayWindow.ClearAll();
            }
            catch (Exception ex)
            {
                Logger.LogException("IEOverlayWrapper:OnUnload", ex);
                throw;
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
        // When IE is squashed by a popup from Google Toolbar,
        // the popup is initially positioned at 0x0, and anything entered is dirtied by subsequent IE
        // repaint calls.  This is designed to give access when a handwriting gesture to the popup is
        // detected, until the popup disappears.
        internal void   SetAssociatedGoogleToolbarWindow(IntPtr hWndGoogleToolbarWindow)
        {
            _hWndGoogleToolbarWindow = hWndGoogleToolbarWindow;
        }
        /// <summary>
        /// Returns the stored popup only while it is visible, and IntPtr.Zero otherwise.
        /// </summary>
        internal IntPtr GetAssociatedGoogleToolbarWindow()
        {
            IntPtr hwnd = _hWndGoogleToolbarWindow != IntPtr.Zero
                ? NativeInterop.GetInstance().IsWindowVisible(_hWndGoogleToolbarWindow) ? _hWndGoogleToolbarWindow : IntPtr.Zero
                : IntPtr.Zero;

            // Each change in the returned value, whether appearing or disappearing, clears the
            // overlay once through its dispatcher; repeated calls with the same result clear
            // nothing.
            if (hwnd != _hWndLastReported)
            {
                if (null != m_overlayWindow)
                {
                    m_overlayWindow.Dispatcher.BeginInvoke((Action)m_overlayWindow.ClearAll);
                }
                _hWndLastReported = hwnd;
            }

            return _hWndLastReported;
        }
        /// <summary>
        /// Finds the first top-level window of class DUIListViewHost and returns it, or its
        /// wisptis_feedback_window child, only when it is visible and parented to hWndIETop;
        /// otherwise returns IntPtr.Zero.
        /// </summary>
        internal IntPtr GetAssociatedListViewPopup(IntPtr hWndIETop)
        {
            INativeInterop nativeInterop = NativeInterop.GetInstance();
            IntPtr hWndListViewPopup = nativeInterop.FindWindow("DUIListViewHost", null);
            if (hWndListViewPopup != IntPtr.Zero &&
                nativeInterop.IsWindowVisible(hWndListViewPopup) &&
                nativeInterop.GetParent(hWndListViewPopup) == hWndIETop)
            {
                IntPtr hWndCanvas = nativeInterop.GetWindow(hWndListViewPopup, NativeInteropDefinitions.GetWindow_Cmd.GW_CHILD);
                if (NativeInteropHelpers.GetClassNameWrapper(hWndCanvas) == "wisptis_feedback_window")
                {
                    return hWndCanvas;
                }

                return hWndListViewPopup;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns the first top-level window of class WingWindow only when it belongs to the
        /// process found by GetBingToolbarProcess; with no such process it returns IntPtr.Zero.
        /// </summary>
        internal IntPtr GetVisibleBingBarPopup(IntPtr hWndIETop)
        {
            int bingProcess = GetBingToolbarProcess(hWndIETop);
            if (bingProcess > 0)
            {
                IntPtr hWndBingBarPopup = NativeInterop.GetInstance().FindWindow("WingWindow", null);
                if (hWndBingBarPopup != IntPtr.Zero)
                {
                    uint wndProcessId = 0;
                    NativeInterop.GetInstance().GetWindowThreadProcessId(hWndBingBarPopup, out wndProcessId);
                    if (wndProcessId == bingProcess)
                    {
                        return hWndBingBarPopup;
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Find processes for popups
        private int GetBingToolbarProcess(IntPtr hWndIETop)
        {
            // The result is cached after the first run that finds any child windows; with no
            // children the value stays -1 and the search runs again on the next call.
            if (_bingToolbarProcess == -1)
            {
                List<int> childWindows = NativeInteropHelpers.GetChildWindows(hWndIETop);
                if (childWindows.Count > 0)
                {
                    // The loop does not stop at the first match, so with several matching children
                    // the last one's process id is kept.
                    foreach (int w in childWindows)
                    {
                        IntPtr hWndChild = new IntPtr(w);
                        if (NativeInteropHelpers.GetClassNameWrapper(hWndChild) == "BingToolBand")
                        {
                            uint bingBtProcessId = 0;
                            NativeInterop.GetInstance().GetWindowThreadProcessId(hWndChild, out bingBtProcessId);
                            _bingToolbarProcess = (int)bingBtProcessId;
                        }
                    }
                    if (_bingToolbarProcess == -1)
                        _bingToolbarProcess = 0;
                }
            }
            return _bingToolbarProcess;
        }

        /// <summary>
        /// Same pattern as GetVisibleBingBarPopup, using window class SysShadow, but a child with
        /// the class name checked below is returned in place of the popup itself.
        /// </summary>
        internal IntPtr GetVisibleGoogleBarPopup(IntPtr hWndIETop)
        {
            int googleProcess = GetGoogleToolbarProcess(hWndIETop);
            if (googleProcess > 0)
            {
                INativeInterop nativeInterop = NativeInterop.GetInstance();
                IntPtr hWndGoogleBarPopup = nativeInterop.FindWindow("SysShadow", null);
                if (hWndGoogleBarPopup != IntPtr.Zero)
                {
                    uint wndProcessId = 0;
                    nativeInterop.GetWindowThreadProcessId(hWndGoogleBarPopup, out wndProcessId);
                    if (wndProcessId == googleProcess)
                    {
                        IntPtr hWndCanvas = nativeInterop.GetWindow(hWndGoogleBarPopup, NativeInteropDefinitions.GetWindow_Cmd.GW_CHILD);
                        if (NativeInteropHelpers.GetClassNameWrapper(hWndCanvas) == "ATL:0F85A738")
                        {
                            return hWndCanvas;
                        }

                        return hWndGoogleBarPopup;
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Rather different process to other toolbars
        private int GetGoogleToolbarProcess(IntPtr hWndIETop)
        {
            // Caches in the same way as GetBingToolbarProcess, but searches for a child of class
            // Search Box.
            if (_googleToolbarProcess == -1)
            {
                List<int> childWindows = NativeInteropHelpers.GetChildWindows(hWndIETop);
                if (childWindows.Count > 0)
                {
                    foreach (int w in childWindows)
                    {
                        IntPtr hWndChild = new IntPtr(w);
                        if (NativeInteropHelpers.GetClassNameWrapper(hWndChild) == "Search Box")
                        {
                            uint googleBtProcessId = 0;
                            NativeInterop.GetInstance().GetWindowThreadProcessId(hWndChild, out googleBtProcessId);
                            _googleToolbarProcess = (int)googleBtProcessId;
                        }
                    }
                    if (_googleToolbarProcess == -1)
                        _googleToolbarProcess = 0;
                }
            }
            return _googleToolbarProcess;
        }
    }

}

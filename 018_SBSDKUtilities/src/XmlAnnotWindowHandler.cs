using Microsoft.Win32;
using SBSDKProxyCommon;
using VellaNia.Filters;
using DraveZo;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace SBSDKUtilities
{
    public partial class XmlAnnotWindowHandler : Window
    {
        /// <summary>
        /// Imported so the window message id in SBSDKMessageID can be obtained; the same name
        /// yields the same id for every process that registers it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageA")]
        public static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] String lpString);

        public event PointerTypeChangeHandler PointerTypeChanged;

        private SBSDKProxyClient proxyClient = null;
        private SBSDKProxyClient childProxyClient = null;
        private System.Windows.Forms.Timer proxyTimer;

        /// <summary>
        /// Recreated on every accepted contact down, so smoothing state never carries over from one
        /// stroke to the next.
        /// </summary>
        private AggregratePointProcessor _pointFilter;

        private IntPtr _hWnd;
        public IntPtr HWND
        {
            get { return _hWnd; }
        }

        private SBSDKHelper.ToolType m_lastToolType;

        private List<int> m_attachedBoardList;
        public List<int> AttachedBoardList
        {
            get { return m_attachedBoardList; }

            // Setting the list replays the stored tool change of the first listed board that has
            // one; only that one board's tool is replayed, because of the break.
            set
            {
                m_attachedBoardList = value;

                // Ensure that the toolchange gets applied for the first time
                // for the new boards
                if (m_attachedBoardList != null && m_attachedBoardList.Count > 0)
                {
                    foreach (int boardNumber in m_attachedBoardList)
                    {
                        if (_lastToolChangeForBoard.ContainsKey(boardNumber))
                        {
                            SbsdkEvents_OnXMLToolChange(boardNumber, _lastToolChangeForBoard[boardNumber]);
                            break;
                        }
                    }
                }
            }
        }

        public SMARTInkSDK.IOverlay InkOverlay { get; set; }
        public SMARTInkSDK.IOverlayEx InkOverlayEx { get; set; }

        /// <summary>
        /// Last window bounds for which the attached boards were worked out; starts as all zeros,
        /// so the first UpdateAttachedBoardList with a connected proxy always recomputes.
        /// </summary>
        private RECT previousRect;

        /// <summary>
        /// Shared by the SDK callbacks, which enqueue, and performActions, which dequeues; every
        /// Enqueue and Dequeue is made under a lock on this queue.
        /// </summary>
        Queue<SBSDKAction> _actionQueue = new Queue<SBSDKAction>();
        AutoResetEvent _actionQueueEvent = new AutoResetEvent(false);
        private static bool _bIsWindowsXP;

        private System.Windows.Forms.Timer m_timerToSendPoints;
        private Stroke m_bufferedStroke;
        private bool _isWin8_1;
        private bool _isWin10;
        private bool _isWin11;
        /// <summary>
        /// Starts signalled so that Disconnect before any Init does not wait; Init resets it and
        /// performActions sets it when it exits.
        /// </summary>
        ManualResetEvent disconnectQueueEvent = new ManualResetEvent(true);
        private bool _useScaleFactor;
        private bool _bConnected;
        /// <summary>
        /// Starts true so no worker runs until Init clears it; Disconnect sets it to make the
        /// worker leave its loop.
        /// </summary>
        bool threadStopping = true;

        /// <summary>
        /// Pause in milliseconds around tool changes and contacts; Office may override it with the
        /// OfficeInputDelayTime value, which is read as a DWORD through an int cast.
        /// </summary>
        int minimumDelayTimeMs = 250;

        private int SBSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");

        private Dictionary<int, string> _lastToolChangeForBoard = new Dictionary<int, string>();
        /// <summary>
        /// Keyed by pointer id, so a contact down from a different pointer can replay the tool that
        /// pointer last selected before its ink is sent.
        /// </summary>
        private Dictionary<int, SBSDKAction> _lastToolChangeActionForPointer = new Dictionary<int, SBSDKAction>();

        /// <summary>
        /// Divisors from physical to logical pixels; they stay 1 unless the window is not DPI aware
        /// on Windows 8.1 or later.
        /// </summary>
        double _scaleX = 1;
        double _scaleY = 1;
        List<int> registeredChildren = new List<int>();
        List<int> previouslyRegisteredChildren;
        private bool _interceptTouchEvents = true;
        private SBSDKHelper.ToolType _lastXMLAnnotToolType;

        /// <summary>
        /// Pointer of the last tool change that was handled; -1 until one has been.
        /// </summary>
        int _lastToolChangePointerId = -1;
        DateTime _lastXMLAnnotTime = DateTime.Now;
        private bool _disconnectedForLandingPage;

        public bool UseScaleFactor
        {
            get { return _useScaleFactor; }
            set { _useScaleFactor = value; }
        }

        /// <summary>
        /// The window exists only so there is a dispatcher and HWND for the SDK; it is shown once
        /// and hidden at an off-screen, fully transparent position, so it never appears.
        /// </summary>
        public XmlAnnotWindowHandler(IntPtr hWnd, bool interceptTouchEvents = true)
        {
            _useScaleFactor = true;

            _interceptTouchEvents = interceptTouchEvents;

            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\SMART Technologies\\SMART Ink");
            if (rk != null)
            {
                if (rk.GetValue("OfficeInputDelayTime") != null)
                    minimumDelayTimeMs = (int)rk.GetValue("OfficeInputDelayTime");
            }

            _bIsWindowsXP = SBSDKHelper.IsWindowsXP();
            _isWin8_1 = OSUtilities.IsWindows8_1();
            _isWin10 = OSUtilities.IsWindows10();
            _isWin11 = OSUtilities.IsWindows11();

            _hWnd = hWnd;

            InitializeComponent();

            Closing += XmlAnnotWindowHandler_Closing;

            // Hide the window and put it off-screen
            this.Opacity = 0; this.Left = -10000; this.Top = -10000;
            this.Show();
            this.Hide();
        }

        private void InitializeComponent()
        {
            this.Name = "XmlAnnotWindowHandler";
            Title = "XmlAnnotWindowHandler";
        }

        private void XmlAnnotWindowHandler_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// Does nothing while connected. The worker thread is started before the proxy so queued
        /// actions have a consumer, and children registered before the last Disconnect are attached
        /// again.
        /// </summary>
        public void Init()
        {
            if (!_bConnected)
            {
                threadStopping = false;
                disconnectQueueEvent.Reset();
                new Thread(performActions).Start();

                InitializeSBSDKProxyClient();
                BoardInfo.GetInstance(proxyClient).ResetBoardInfo();
                // With no proxy an empty rect is used, so the board lookup still runs and gives
                // whatever boards match that rect.
                System.Windows.Rect cr = proxyClient != null ? proxyClient.GetWindowRectEx(_hWnd) : new System.Windows.Rect();
                AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(RectHelpers.RectangleFromRect(cr));

                if (previouslyRegisteredChildren != null)
                {
                    foreach (int i in previouslyRegisteredChildren)
                        RegisterChildWindow(i);

                    previouslyRegisteredChildren.Clear();
                }

                if (!DPIUtils.IsWindowDPIAware(_hWnd))
                {
                    // With no proxy the scale is left as it is, as UpdateBoardForDisplayChange does.
                    if (proxyClient != null && (_isWin8_1 || _isWin10 || _isWin11))
                    {
                        SCALE sc = proxyClient.GetDisplayDPIFactor(_hWnd);
                        _scaleX = sc.scaleX;
                        _scaleY = sc.scaleY;
                    }
                }
            }
        }

        public void Connect()
        {
            Init();
        }

        /// <summary>
        /// Waits at most 3 s for the worker to exit; after a timeout teardown goes on anyway, so a
        /// thread stuck in a Sleep may still send input once.
        /// </summary>
        public void Disconnect()
        {
            threadStopping = true;
            _actionQueueEvent.Set();
            try
            {
                disconnectQueueEvent.WaitOne(3000);
            }
            catch (Exception) { }
            

            // Guard against the window being closed without disconnect being called        
            if (_bConnected)
            {
                // Kept so that the next Init can register these child windows again.
                previouslyRegisteredChildren = registeredChildren;
                registeredChildren = new List<int>();

                proxyTimer.Stop();

                if (childProxyClient != null)
                {
                    childProxyClient.Disconnect();
                    childProxyClient = null;
                }

                proxyClient.Disconnect();
                proxyClient = null;

                this._bConnected = false;
            }
        }

        /// <summary>
        /// Ignored while disconnected or for a window already registered. The child proxy client is
        /// created lazily on first use.
        /// </summary>
        public void RegisterChildWindow(int childWindow)
        {
            if (!registeredChildren.Contains(childWindow) && _bConnected)
            {
                SBSDKWindowOptions options = SBSDKWindowOptions.SBSDK_MAIN_WINDOW;
                if (!_interceptTouchEvents)
                    options |= SBSDKWindowOptions.SBSDK_PASS_TOUCH_MSGS;

                if (childProxyClient == null)
                {
                    InitChildProxyClient();
                }

                childProxyClient.AttachHWND(new IntPtr(childWindow), options);
                registeredChildren.Add(childWindow);
            }
        }

        /// <summary>
        /// Polls both proxy connections; a failing check counts as expired, and the connection is
        /// torn down and built again.
        /// </summary>
        private void proxyTimer_Tick(object sender, EventArgs e)
        {
            bool shouldExpire = false;
            try
            {
                shouldExpire = (childProxyClient != null) && childProxyClient.ConnectionShouldExpire();
            }
            catch (Exception)
            {
                shouldExpire = true;
            }
            
            if (shouldExpire)
            {
                Disconnect();
                Init();
            }

            try
            {
                shouldExpire = proxyClient.ConnectionShouldExpire();
            }
            catch (Exception)
            {
                shouldExpire = true;
            }

            if (shouldExpire)
            {
                Disconnect();
                Init();
            }
        }

        /// <summary>
        /// Called on an SDK thread. Coordinates are scaled to logical pixels and made relative to
        /// the screen; for example 300 at scale 1.5 becomes 200 before ClientToScreen.
        /// </summary>
        void proxy_OnMultiPointContact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            double x = fX;
            double y = fY;

            if (_useScaleFactor)
            {
                x = fX / _scaleX;
                y = fY / _scaleY;
            }

            // Truncated to int, so fractional positions are dropped.
            System.Drawing.Point p = new System.Drawing.Point((int)x, (int)y);
            NativeInterop.GetInstance().ClientToScreen(new IntPtr(hWnd), ref p);

            SBSDKAction action = new SBSDKAction(iState, iId, new Point(p.X, p.Y));

            lock (_actionQueue)
            {
                _actionQueue.Enqueue(action);
                _actionQueueEvent.Set();
            }
        }

        /// <summary>
        /// Worker loop. It replays queued actions as mouse input with one working contact at a
        /// time, and wakes at least every 300 ms to check threadStopping.
        /// </summary>
        void performActions()
        {
            DateTime lastContactTime = new DateTime();
            DateTime lastToolChangeTime = new DateTime();

            int workingContactId = -1;
            try
            {
                while (true)
                {
                    _actionQueueEvent.WaitOne(300);
                    if (threadStopping)
                        break;

                    // Count is read outside the lock; this is fine only because this thread is the
                    // single consumer.
                    while (_actionQueue.Count > 0 && !threadStopping)
                    {
                        DateTime now = DateTime.Now;

                        SBSDKAction action = null;

                        lock (_actionQueue)
                        {
                            action = _actionQueue.Dequeue();
                        }

                        try
                        {
                            if (action != null)
                            {
                                if (action.ActionType == ActionType.ToolChange)
                                {
                                    Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:performActions", "Removed {0} from queue ({1})", action.ToolXml, _actionQueue.Count);

                                    // Tool changes that arrive mid-stroke are dropped, not
                                    // deferred, so the tool cannot change under an active contact.
                                    if (workingContactId == -1)
                                        ProcessToolChangeAction(now, action, ref lastContactTime, ref lastToolChangeTime);
                                }
                                else if (action.ActionType == ActionType.Contact)
                                {
                                    if (action.ContactType == ContactType.FAKE_CLICK)
                                    {
                                        Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:performActions", "Sending Fake Click");
                                        // Only delay the fake click if we have recently changed the tool
                                        if ((now - lastToolChangeTime).TotalMilliseconds < minimumDelayTimeMs * 2)
                                            Thread.Sleep(minimumDelayTimeMs);
                                        SendInputUtils.DoSendLeftClick(action.Point);
                                    }
                                    else if (action.ContactType == ContactType.SBCSDK_CONTACT_DOWN)
                                    {
                                        Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:performActions", "Removed contact {0} from queue ({1})", action.ContactType, _actionQueue.Count);

                                        // A contact down from a pointer other than the last one to
                                        // change tools first replays that pointer's own last tool
                                        // change.
                                        if ((workingContactId == -1) && (_lastToolChangePointerId != -1) && (_lastToolChangePointerId != action.ContactId))
                                        {
                                            if (_lastToolChangeActionForPointer.ContainsKey(action.ContactId))
                                                ProcessToolChangeAction(now, _lastToolChangeActionForPointer[action.ContactId], ref lastContactTime, ref lastToolChangeTime);
                                        }

                                        // If the new contact id was recent enough then delay the contact down
                                        if ((now - lastToolChangeTime).TotalMilliseconds < minimumDelayTimeMs * 2)
                                            Thread.Sleep(minimumDelayTimeMs);

                                        // A second down while a contact is working is ignored
                                        // unless the last contact event is more than 200 ms old,
                                        // which treats the old contact as lost.
                                        if (workingContactId == -1 || (now - lastContactTime).TotalMilliseconds > 200)
                                        {
                                            workingContactId = action.ContactId;
                                            _pointFilter = new AggregratePointProcessor();

                                            _pointFilter.PointerDown(action.InkPoint);
                                            SendInputUtils.DoSendDown(action.Point);
                                        }
                                    }
                                    else if (action.ContactType == ContactType.SBCSDK_CONTACT_MOVE)
                                    {
                                        if (workingContactId == action.ContactId)
                                        {
                                            var points = _pointFilter.PointerMove(action.InkPoint);

                                            if (points != null)
                                            {
                                                foreach (var point in points)
                                                {
                                                    SendInputUtils.DoSendMove(PointHelper.PointToDrawingPoint(point.PointData));
                                                }
                                            }
                                        }
                                    }
                                    else if (action.ContactType == ContactType.SBCSDK_CONTACT_UP)
                                    {
                                        Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:performActions", "Removed contact {0} from queue ({1})", action.ContactType, _actionQueue.Count);

                                        if (workingContactId == action.ContactId)
                                        {
                                            SendInputUtils.DoSendUp(action.Point);
                                            workingContactId = -1;
                                        }
                                    }

                                    // Updated for every contact action, including fake clicks and
                                    // ignored moves.
                                    lastContactTime = now;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception) { }

            // Reached on every exit path, so Disconnect's wait ends as soon as the loop stops.
            disconnectQueueEvent.Set();
        }

        /// <summary>
        /// Runs on the worker thread and may sleep; the tool change itself is posted to the UI
        /// dispatcher, so it runs later and not in order with the input this thread sends.
        /// </summary>
        void ProcessToolChangeAction(DateTime now, SBSDKAction action, ref DateTime lastContactTime, ref DateTime lastToolChangeTime)
        {
            // If the toolchange we need to process is very soon after a contact then delay until 
            // Office has received the contact event
            if ((now - lastContactTime).TotalMilliseconds < minimumDelayTimeMs)
                Thread.Sleep(minimumDelayTimeMs);

            _lastToolChangePointerId = action.ContactId;
            this.Dispatcher.BeginInvoke(new Action<int, string, bool>(HandleOnXMLToolChange), action.BoardId, action.ToolXml, action.ForceToolChange);
            lastToolChangeTime = now;
        }

        /// <summary>
        /// Null or empty XML and board 0 are ignored. Every other tool change is stored per board
        /// before the attach check, so AttachedBoardList can replay it later.
        /// </summary>
        void SbsdkEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            if (string.IsNullOrEmpty(bstrXMLTool))
                return;

            // We must record the tool change, even if its not for a board we are currently attached to
            // When dragging between boards we need to restore the correct toolchange when reattaching the boards
            if (iBoardNumber == 0)
                return;

            _lastToolChangeForBoard[iBoardNumber] = bstrXMLTool;

            if (m_attachedBoardList == null || !m_attachedBoardList.Contains(iBoardNumber))
            {
                Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLToolChange", "Toolchange for board {0} being ignored", iBoardNumber);
                return;
            }

            int pointerId = ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool);
            // The pointer id is kept only when it differs from the board number; otherwise -1
            // marks a tool change for the board itself.
            SBSDKAction action = new SBSDKAction(iBoardNumber, bstrXMLTool, pointerId != iBoardNumber ? pointerId : -1);
            
            if (pointerId != iBoardNumber)
                _lastToolChangeActionForPointer[pointerId] = action;

            lock (_actionQueue)
            {
                _actionQueue.Enqueue(action);
                Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLToolChange", "Added {0} to queue ({1})", bstrXMLTool, _actionQueue.Count);
                _actionQueueEvent.Set();
            }
        }


        /// <summary>
        /// Runs on the UI thread. It maps the tool XML to a ToolType and raises PointerTypeChanged
        /// only when the type changes, when forced, or for a hardware pen change.
        /// </summary>
        void HandleOnXMLToolChange(int iBoardNumber, string bstrXMLTool, bool bForce = false)
        {
            SBSDKHelper.ToolType lastType = m_lastToolType;
            int pointerId = SBSDKHelper.GetPointerIDFromToolchange(bstrXMLTool);
            // isContact is true unless the XML mentions tool_contact; a forced change always
            // counts as a contact.
            bool isContact = bForce || !bstrXMLTool.Contains("tool_contact");

            if (bstrXMLTool.StartsWith("<no_tool"))
            {
                // A no_tool whose pointer id has a zero low byte is skipped when the XML contains
                // "tool contact", which is spelled with a space, unlike the tool_contact check
                // above.
                if ((bstrXMLTool.Contains("tool contact")) && (pointerId != -1) && (((uint)pointerId & 0xFF) == 0))
                    return;

                m_lastToolType = SBSDKHelper.ToolType.Selection;
                if (PointerTypeChanged != null && (bForce || lastType != m_lastToolType))
                    PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, System.Drawing.Color.Black, isContact);
            }
            else if (bstrXMLTool.StartsWith("<erase"))
            {
                m_lastToolType = SBSDKHelper.ToolType.Eraser;
                if (PointerTypeChanged != null && (bForce || lastType != m_lastToolType))
                    PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, System.Drawing.Color.Black, isContact);
            }
            else if (bstrXMLTool.StartsWith("<polyline"))
            {
                if (SBSDKHelper.IsToolHighLighter(bstrXMLTool))
                    m_lastToolType = SBSDKHelper.ToolType.Highlighter;
                else
                    m_lastToolType = SBSDKHelper.ToolType.Pen;

                if (PointerTypeChanged != null && (bForce || lastType != m_lastToolType || SBSDKHelper.IsHardwarePenToolChange(bstrXMLTool)))
                    PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, SBSDKHelper.GetPenColorFromToolChange(bstrXMLTool), isContact);
            }
            else if (bstrXMLTool.StartsWith("<g"))
            {
                m_lastToolType = SBSDKHelper.ToolType.Pen;
                if (PointerTypeChanged != null)
                {
                    if (bForce || lastType != m_lastToolType || SBSDKHelper.IsHardwarePenToolChange(bstrXMLTool))
                        PointerTypeChanged(iBoardNumber, pointerId, m_lastToolType, System.Drawing.Color.Black, isContact);
                }
            }
        }

        public void SetLastToolChangeType(SBSDKHelper.ToolType toolType)
        {
            m_lastToolType = toolType;
        }

        public SBSDKHelper.ToolType GetLastToolChangeType()
        {
            return m_lastToolType;
        }

        /// <summary>
        /// On a tool change, or after a gap of more than 4 s, a no_tool and a fake click are queued
        /// first (except for an eraser), then the annotation's tool, and the points are held for
        /// 300 ms. Otherwise the points are queued at once.
        /// </summary>
        void SbsdkEvents_OnXMLAnnotation(string bstrXMLAnnotation)
        {
            if (_hWnd != IntPtr.Zero)
            {
                DateTime now = DateTime.Now;

                Stroke s = Stroke.FromXml(bstrXMLAnnotation);
                if (s.ToolType == SBSDKHelper.ToolType.Eraser)
                    s.InterpolatePoints();

                if (_lastXMLAnnotToolType != s.ToolType || (now - _lastXMLAnnotTime).TotalMilliseconds > 4000)
                {
                    SBSDKAction noTool = new SBSDKAction(0, "<no_tool />", -1, true);
                    // Assumes the stroke has at least one point.
                    SBSDKAction fakeClick = new SBSDKAction(ContactType.FAKE_CLICK, 0, s.Points[0]);
                    SBSDKAction action = new SBSDKAction(0, bstrXMLAnnotation, -1, true);

                    lock (_actionQueue)
                    {
                        if (s.ToolType != SBSDKHelper.ToolType.Eraser)
                        {
                            _actionQueue.Enqueue(noTool);
                            _actionQueue.Enqueue(fakeClick);
                        }

                        _actionQueue.Enqueue(action);
                        Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLAnnotation", "Added {0} to queue ({1})", bstrXMLAnnotation, _actionQueue.Count);
                        _actionQueueEvent.Set();
                    }

                    // Only the latest stroke is buffered; a second stroke that also triggers a
                    // reset within 300 ms replaces the first, which is then never sent.
                    m_bufferedStroke = s;
                    if (m_timerToSendPoints == null)
                    {
                        m_timerToSendPoints = new System.Windows.Forms.Timer();
                        m_timerToSendPoints.Interval = 300;
                        m_timerToSendPoints.Tick += new EventHandler(timerSendPoints_Tick);
                    }
                    m_timerToSendPoints.Start();
                }
                else
                    QueuePointList(s);

                _lastXMLAnnotTime = now;
                _lastXMLAnnotToolType = s.ToolType;
            }
        }

        /// <summary>
        /// Turns a stroke into down, moves and up for contact id 0. With fewer than 4 points two
        /// extra moves are added at the first point, so a 1-point stroke gives down, move, move,
        /// up.
        /// </summary>
        private void QueuePointList(Stroke s)
        {
            Point[] ptList = s.Points;
            int totalPoints = ptList.Length;

            for (int i = 0; i < totalPoints; i++)
            {
                lock (_actionQueue)
                {
                    SBSDKAction action;

                    if (i == 0)
                    {
                        action = new SBSDKAction(ContactType.SBCSDK_CONTACT_DOWN, 0, ptList[i]);
                        _actionQueue.Enqueue(action);
                        if (totalPoints < 4)
                        {
                            action = new SBSDKAction(ContactType.SBCSDK_CONTACT_MOVE, 0, ptList[i]);
                            _actionQueue.Enqueue(action);
                            action = new SBSDKAction(ContactType.SBCSDK_CONTACT_MOVE, 0, ptList[i]);
                            _actionQueue.Enqueue(action);
                        }
                    }
                    if (i == totalPoints - 1)
                    {
                        action = new SBSDKAction(ContactType.SBCSDK_CONTACT_UP, 0, ptList[i]);
                        _actionQueue.Enqueue(action);
                    }
                    if (i > 0 && i < totalPoints - 1)
                    {
                        action = new SBSDKAction(ContactType.SBCSDK_CONTACT_MOVE, 0, ptList[i]);
                        _actionQueue.Enqueue(action);
                    }
                }
                _actionQueueEvent.Set();
            }
        }

        private void timerSendPoints_Tick(object sender, EventArgs e)
        {
            if (m_bufferedStroke != null)
            {
                QueuePointList(m_bufferedStroke);
                m_bufferedStroke = null;
            }

            m_timerToSendPoints.Stop();
        }

        /// <summary>
        /// Sends pts directly, with no queue or filter; the first point is a down and the last an
        /// up.
        /// </summary>
        private void InjectPointList(Point[] pts)
        {
            int totalPoints = pts.Length;
            for (int currentPoint = 0; currentPoint < totalPoints; currentPoint++)
            {
                if (currentPoint == 0)
                {
                    SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTDOWN, PointHelper.PointToDrawingPoint(pts[currentPoint]));
                }
                else if (currentPoint == totalPoints - 1)
                {
                    SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTUP, PointHelper.PointToDrawingPoint(pts[currentPoint]));
                }
                else
                {
                    SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_MOVE, PointHelper.PointToDrawingPoint(pts[currentPoint]));
                }
            }
        }

        /// <summary>
        /// While the host has a FullpageUIHost child, input is detached; it reattaches only if this
        /// method itself did the detaching.
        /// </summary>
        private void CheckForLandingPage()
        {
            if (NativeInterop.GetInstance().FindWindowEx(_hWnd, IntPtr.Zero, "FullpageUIHost", null) != IntPtr.Zero)
            {
                if (_bConnected)
                {
                    Disconnect();
                    _disconnectedForLandingPage = true;
                }
            }
            else
            {
                if (_disconnectedForLandingPage && !_bConnected)
                {
                    Connect();
                    _disconnectedForLandingPage = false;
                }
            }
        }

        public void UpdateBoardForDisplayChange()
        {
            Logger.Log(LogLevel.Info, "XmlAnnotWindowHandler:UpdateBoardForDisplayChange", "Update board info and scale factors");
            if (proxyClient != null)
            {
                BoardInfo.GetInstance(proxyClient).ResetBoardInfo();

                System.Windows.Rect cr = proxyClient.GetWindowRectEx(_hWnd);
                AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(RectHelpers.RectangleFromRect(cr));

                if (!DPIUtils.IsWindowDPIAware(_hWnd))
                {
                    if (_isWin8_1 || _isWin10 || _isWin11)
                    {
                        SCALE sc = proxyClient.GetDisplayDPIFactor(_hWnd);
                        _scaleX = sc.scaleX;
                        _scaleY = sc.scaleY;
                    }
                }
            }
        }
        
        /// <summary>
        /// Updates the list of touch display ids under the bounds of the ink overlay
        /// </summary>
        public void UpdateAttachedBoardList()
        {
            // Checked first because it may connect or disconnect, which changes proxyClient for
            // the rest of the method.
            CheckForLandingPage();

            System.Windows.Rect cr = proxyClient != null? proxyClient.GetWindowRectEx(_hWnd) : new System.Windows.Rect();
            RECT foRect = new RECT();
            foRect._Left = (int)cr.Left;
            foRect._Top = (int)cr.Top;
            foRect._Right = (int)cr.Right;
            foRect._Bottom = (int)cr.Bottom;

            //create a rect of our office window bounds and test against this rect for changes
            //if changes occurred we need to recheck the attached boards
			if (proxyClient != null)
			{
				if (foRect._Left != previousRect._Left || foRect._Top != previousRect._Top || foRect._Bottom != previousRect._Bottom || foRect._Right != previousRect._Right)
				{
					// Width and height use Math.Abs, so the size is never negative even if the
					// edges are swapped.
					AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(new System.Drawing.Rectangle(foRect._Left, foRect._Top, Math.Abs(foRect._Left - foRect._Right), Math.Abs(foRect._Top - foRect._Bottom)));
					foreach (int i in m_attachedBoardList)
						Logger.Log(LogLevel.Debug, "XmlAnnotWindowHandler:UpdateAttachedBoardList", "Board IDs are now: {0}", i);

					previousRect._Left = foRect._Left;
					previousRect._Top = foRect._Top;
					previousRect._Bottom = foRect._Bottom;
					previousRect._Right = foRect._Right;

					if (!DPIUtils.IsWindowDPIAware(_hWnd))
					{
						if (_isWin8_1 || _isWin10 || _isWin11)
						{
							SCALE sc = proxyClient.GetDisplayDPIFactor(_hWnd);
							_scaleX = sc.scaleX;
							_scaleY = sc.scaleY;
						}
					}
				}
			}
        }
        
    }
}

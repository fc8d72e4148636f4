#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using SBSDKComWrapperLib;
using DraveZo;
using DraveZo.SBSDK;
using DraleRix.Events;

#endregion

namespace DraleRix
{
    /// <summary>
    /// Bridges one SBSDK instance to windows registered by consumers and re-raises its tool, board
    /// and pen tray events. Most queries return false, 0, -1 or a default colour until an instance
    /// exists.
    /// </summary>
    public class SBSDKConnector
    {
        public const int RemoteBridgitPointID = -2;
        private SBSDKInstance _instance;
        private ToolManager _toolManagerInstance;
        private BoardInfo _boardInfoInstance;

        internal event ToolChangedHandler ToolChanged;
        public event ToolChangedExHandler OnToolChange;
        public event ToolChangedExHandler OnPenToolChange;
        public event PenTrayEventHandler OnPenTrayEvent;
        public event BoardNumberChangeHandler BoardNumberChanged;
        public event BoardStatusChangeHandler BoardStatusChanged;
        public event BoardDisconnectedHandler BoardDisconnected;
        public event WindowUnregisteredHandler WindowUnregistered;
        public event CalligraphicInkChangeHandler CalligraphicInkChanged;
        public event AttributionStateChangedHandler AttributionStateChanged;
        public event DViTMultiPointerModeHandler MultiPointerModeChanged;
        public event IsBoardHIDOnlyHandler IsBoardHIDOnly;

        /// <summary>
        /// Calling this again is harmless: once an instance is held it returns true and ignores the
        /// argument. BoardInfo must be initialised before ToolManager, because ToolManager.Init
        /// receives the BoardInfo singleton.
        /// </summary>
        private bool Init(SBSDKInstance sbsdkInstance)
        {
            if (_instance == null)
            {
                if (sbsdkInstance != null)
                {
                    _instance = sbsdkInstance;
                    _instance.Contact += SBSDKContact;
                    _instance.ToolChange += _instance_ToolChange;
                    _instance.XMLAnnot += _instance_XMLAnnot;
                    _instance.BoardStatusChange += _instance_BoardStatusChange;
                    _instance.WindowRegistrationUpdated += _instance_WindowRegistrationUpdated;
                    _instance.OnAttributionStateChanged += _instance_AttributionStateChange;
                    _instance.MultiTouchChanged += _instance_MultiTouchChanged;
                    _instance.IsBoardHIDOnly += _instance_IsBoardHIDOnly;
                    BoardInfo.Initialize(_instance);
                    _boardInfoInstance = BoardInfo.GetInstance();
                    ToolManager.Init(_instance, BoardInfo.GetInstance());
                    // The tool manager events are relayed only if ToolManager produced an
                    // instance. Without one, the tool queries further down cannot work.
                    if (ToolManager.GetInstance() != null)
                    {
                        _toolManagerInstance = ToolManager.GetInstance();
                        _toolManagerInstance.OnToolChange += SBSDKConnector_OnToolChange;
                        _toolManagerInstance.OnPenToolChange += _toolManagerInstance_OnPenToolChange;
                        _toolManagerInstance.OnPenTrayEvent += _toolManagerInstance_OnPenTrayEvent;
                    }

                    return true;
                }

                return false;
            }

            return true;
        }
        private void _instance_IsBoardHIDOnly(object sender, IsBoardHIDOnlyEventArgs e)
        {
            IsBoardHIDOnly?.Invoke(sender, e);
        }

        private void _instance_MultiTouchChanged(object sender, DViTMultiPointerModeEventArgs e)
        {
            MultiPointerModeChanged?.Invoke(sender, e);
        }

        private void _instance_AttributionStateChange(object sender, AttributionStateChangedEventArgs e)
        {
            AttributionStateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// A lighter setup. Only board status changes are subscribed, so contacts, tool changes and
        /// annotations are not routed to consumers. A new SBSDKInstance is built even when one is
        /// already held; in that case it is discarded and true is returned.
        /// </summary>
        public bool InitLess(IntPtr hWndEvents, bool bCompactInstance = true, bool bUseInkSettings = true)
        {
            var sbsdkInstance = new SBSDKInstance(hWndEvents.ToInt32(), bUseInkSettings, bCompactInstance);
            if (_instance == null)
            {
                if (sbsdkInstance != null)
                {
                    _instance = sbsdkInstance;
                    _instance.BoardStatusChange += _instance_BoardStatusChange;
                    BoardInfo.Initialize(_instance);
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        ///     Init with the window handle for the events
        /// </summary>
        public bool Init(IntPtr hWndEvents, bool bUseInkSettings = true, bool bPerMonitorAware = true)
        {
            Logger.Log(LogLevel.Trace, "SBSDKConnector:Init", "Initializing from HWND");
            if (_instance == null)
            {
                if (hWndEvents.ToInt32() == 0 || !Init(new SBSDKInstance(hWndEvents.ToInt32(),
                    bUseInkSettings,
                    bPerMonitorAware)))
                {
                    Logger.Log(LogLevel.Error, "SBSDKConnector:Init", "Unable to create an SBSDKInstance for window {0}", hWndEvents.ToInt32());
                    return false;
                }
            }
            

            return true;
        }

        public bool Ready { set { if (_instance != null) _instance.Ready = value; } }

        /// <summary>
        /// Expects a prior Init; with no instance or tool manager this throws. Handlers are removed
        /// before the instance is shut down, so no event reaches this object during teardown.
        /// </summary>
        public void Shutdown()
        {
            _instance.Contact -= SBSDKContact;
            _instance.ToolChange -= _instance_ToolChange;
            _instance.XMLAnnot -= _instance_XMLAnnot;
            _instance.BoardStatusChange -= _instance_BoardStatusChange;
            _instance.WindowRegistrationUpdated -= _instance_WindowRegistrationUpdated;
            _instance.MultiTouchChanged -= _instance_MultiTouchChanged;
            _instance.OnAttributionStateChanged -= _instance_AttributionStateChange;
            _instance.IsBoardHIDOnly -= _instance_IsBoardHIDOnly;
            _instance.Shutdown();
            _instance = null;
            BoardInfo.Shutdown();
            _boardInfoInstance = null;
            // The tool manager is fetched again from the singleton rather than taken from the
            // field, so its handlers are detached even if the field was cleared.
            _toolManagerInstance = ToolManager.GetInstance();
            _toolManagerInstance.OnToolChange -= SBSDKConnector_OnToolChange;
            _toolManagerInstance.OnPenToolChange -= _toolManagerInstance_OnPenToolChange;
            _toolManagerInstance.OnPenTrayEvent -= _toolManagerInstance_OnPenTrayEvent;
        }

        /// <summary>
        /// Unlike Shutdown, this leaves the SBSDK event handlers attached and only drops the
        /// references and resets both singletons.
        /// </summary>
        public void Reset()
        {
            if (_instance != null)
                _instance.Shutdown();
            _instance = null;
            _boardInfoInstance = null;
            _toolManagerInstance = null;
            ToolManager.Reset();
            BoardInfo.Reset();
        }

        internal bool IsTouchRecognitionEnabled(int boardNum)
        {
            return _instance != null && _instance.IsTouchRecognitionEnabled(boardNum);
        }

        internal byte GetModelNumber(int boardNum)
        {
            if (_instance == null)
                return 0;
            return _instance.GetModelNumber(boardNum);
        }

        public int GetBoardIdFromPointerId(int pointerId)
        {
            if (_instance == null)
                return -1;
            return _instance.GetBoardIdFromPointerId(pointerId);
        }

        public System.Windows.Rect GetBoardRectFromPointerId(int pointerId)
        {
            var boardId = GetBoardIdFromPointerId(pointerId);
            return GetBoardRect(boardId);
        }

        /// <summary>
        /// With no BoardInfo, or no board attached under this id, the primary screen bounds are
        /// used instead.
        /// </summary>
        public System.Windows.Rect GetBoardRect(int boardId)
        {
            BoardInfo bi = BoardInfo.GetInstance();
            if (bi?.IsBoardAttached(boardId) == true)
            {
                var socBoardRect = bi.GetBoardRect(boardId, false);
                return new Rect(socBoardRect.Left, socBoardRect.Top, socBoardRect.Width, socBoardRect.Height);
            }

            return PrimaryScreenRect;
        }

        /// <summary>
        /// Kept apart from GetBoardRect, so that the board path runs where PresentationFramework
        /// cannot load.
        /// </summary>
        private static Rect PrimaryScreenRect
        {
            get { return new Rect(0,0,SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight); }
        }

        public double GetBoardWidthCM(int boardNum)
        {
            if (_instance == null)
                return 0;
            return _instance.GetBoardWidthInCM(boardNum);
        }

        /// <summary>
        /// Falls back to 150 when the board reports no width, which avoids dividing by zero. The
        /// result is in device-independent units. For example, a 3840 px wide board of 190 cm at
        /// 192 dpi gives 3840 / 190 ≈ 20.2 px per cm, divided by a scale of 2 ≈ 10.1.
        /// </summary>
        public double GetPixelsPerCM(int boardNum)
        {
            var width = GetBoardWidthCM(boardNum);
            if (width == 0)
                return 150.0; //Default

            var boardRect = GetBoardRect(boardNum);

            var pixelsPerCM = boardRect.Width / width;

            DPIUtils.GetDPIForCurrentDisplayWithWPFPoint(new Point(boardRect.X + boardRect.Width / 2, boardRect.Y + boardRect.Height / 2), out uint xDpi, out uint yDpi);
            var scale = xDpi / 96.0;

            return pixelsPerCM / scale;
        }

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width, Color color, bool isHighlighter)
        {
            if (_instance != null)
                _instance.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
        }

        public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int width, Color color, bool isHighlighter)
        {
            if (_instance != null)
                _instance.SetSBSDKToolEx(boardNum, inputType, tool, width, color, isHighlighter);
        }

        public void SetSBSDKToolFromXML(int boardNum, string xmlTool)
        {
            if (_instance != null)
                _instance.SetSBSDKToolFromXML(boardNum, xmlTool);
        }

        private void SBSDKConnector_OnToolChange(object sender, ToolChangedExEventArgs e)
        {
            OnToolChange?.Invoke(sender, e);
        }

        private void _toolManagerInstance_OnPenToolChange(object sender, ToolChangedExEventArgs e)
        {
            OnPenToolChange?.Invoke(sender, e);
        }

        private void _toolManagerInstance_OnPenTrayEvent(object sender, PenTrayEventArgs e)
        {
            OnPenTrayEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// The owning consumer, if any, hears about every change. WindowUnregistered is raised only
        /// when the window lost its registration.
        /// </summary>
        private void _instance_WindowRegistrationUpdated(int hWnd, bool bWasRegistered)
        {
            SBSDKConsumer consumer = null;
            if (_registeredWindows.TryGetValue(hWnd, out consumer) && consumer != null)
                consumer.WindowRegistrationUpdated(hWnd, bWasRegistered);

            if (!bWasRegistered && WindowUnregistered != null)
            {
                WindowUnregistered.Invoke(this, new WindowUnregisteredEventArgs(hWnd));
            }
        }

        /// <summary>
        /// Status handling is queued to the main thread. The disconnect check runs at once on the
        /// calling thread, so BoardDisconnected can fire before the queued handler runs.
        /// </summary>
        private void _instance_BoardStatusChange(object sender, EventArgs e)
        {
            MainThreadInvoker.BeginInvoke(new Action(handleBoardStatusChange));
            if (BoardInfo.GetInstance().HasAttachedBoard() == false)
            {
                if (BoardDisconnected != null)
                {
                    BoardDisconnected(sender, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Exceptions are logged and then rethrown, so a failure still reaches the dispatcher.
        /// </summary>
        private void handleBoardStatusChange()
        {
            try
            {
                if (BoardInfo.GetInstance() != null)
                {
                    Int32 boardNum = 0;
                    var boardStatus = BoardInfo.GetInstance().CheckBoardChangedStatus(out boardNum);
                    switch (boardStatus)
                    {
                        // The last tool is resent for that board so the SBSDK applies it under the
                        // new touch recognition state.
                        case BoardChangedStatus.TouchRecognitionChanged:
                            if (_instance != null)
                                _instance.ResendLastToolChange(boardNum);
                            if (BoardStatusChanged != null)
                                BoardStatusChanged(this, EventArgs.Empty);
                            break;
                        case BoardChangedStatus.BoardCountChanged:
                        case BoardChangedStatus.BoardOrientChanged:
                            // Called for its side effect on BoardInfo; the result is not used.
                            BoardInfo.GetInstance().HasAttachedBoard();
                            if (BoardNumberChanged != null)
                                BoardNumberChanged(this, EventArgs.Empty);
                            break;
                        case BoardChangedStatus.CalligraphicInkChanged:
                            if (CalligraphicInkChanged != null)
                                CalligraphicInkChanged(this, new CalligraphicChangedEventArgs(BoardInfo.GetInstance().CalligraphicInk));
                            break;
                        case BoardChangedStatus.MultiTouchChanged:
                            if (!BoardInfo.GetInstance().IsBoardMultiTouch(boardNum))
                            {
                                // Board doesn't support multi-touch, so don't let the SBSDK run Touch ink, rather run single
                                // touch as regular contacts
                                SetSBSDKToolEx(boardNum, InputType.Touch, ToolType.Rewards, 0, new Color(), false);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            { 
                Logger.LogException("SBSDKConnector:handleBoardStatusChange",ex);
                throw;
            }
        }

        /// <summary>
        /// Annotations from the off drawer tool are dropped before any tool change is raised.
        /// </summary>
        private void _instance_XMLAnnot(object sender, XmlAnnotationEventArgs e)
        {
            var tool = InkTool.FromXML(e.XmlAnnotation);
            if (tool.ToolType == ToolType.SB3_8)
            {
                //don't log XML events for the off drawer
                return;
            }

            _instance.RaiseToolChange(-8, -8, tool.ToolType, e.XmlAnnotation);
            // The target window is the one under the first point. Coordinates are truncated to
            // int, and an annotation without points reaches no consumer.
            var points = XmlAnnotHelper.GetPointsFromXMLAnnotation(e.XmlAnnotation, tool.ToolType);
            if (points.Count > 0)
            {
                var hWnd = NativeInterop.GetInstance(e.Interop).WindowFromPoint(new System.Drawing.Point((int)points[0].X, (int)points[0].Y));
                SBSDKConsumer consumer = null;
                if (_registeredWindows.TryGetValue(hWnd.ToInt32(), out consumer) && consumer != null)
                    consumer.OnXMLAnnotation(hWnd.ToInt32(), points);
            }
        }

        
        /// <summary>
        /// A tool change for board 0 is raised once for each board under the mouse, with the same
        /// arguments each time. If no board is there, or the list is null, nothing is raised.
        /// </summary>
        private void _instance_ToolChange(object sender, ToolChangedEventArgs e)
        {
            if (ToolChanged != null)
            {
                if (e.BoardId == 0 && _boardInfoInstance != null)
                {
                    Point curPosition = NativeInteropHelpers.GetMouseLocationEx();
                    List<int> boardNumbers = _boardInfoInstance.WindowLocation(curPosition);
                    if (boardNumbers != null)
                    {
                        foreach (var boardId in boardNumbers)
                        {
                            ToolChanged(sender, e);
                        }
                    }
                }
                else
                {
                    ToolChanged(sender, e);
                }
            }
        }
        
        /// <summary>
        /// Contacts for windows without a consumer are dropped. States other than down, move and up
        /// are ignored.
        /// </summary>
        private void SBSDKContact(Int32 hWnd, Int32 contactId, _SBCSDK_CONTACT_STATE state, Point p, Size size)
        {
            SBSDKConsumer consumer = null;
            if (_registeredWindows.TryGetValue(hWnd, out consumer) && consumer != null)
            {
                if ((state == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_DOWN))
                    consumer.OnContactDown(hWnd, contactId, p, size);
                else if ((state == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_MOVE))
                    consumer.OnContactMove(hWnd, contactId, p, size);
                else if ((state == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_UP))
                    consumer.OnContactUp(hWnd, contactId, p, size);
            }
        }

        
        public bool RegisterWindow(SBSDKConsumer consumer, Int32 hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            // Fails only for a null consumer. A window that the SBSDK refuses is skipped silently,
            // yet this still returns true.
            if (RegisterConsumer(consumer))
            {
                RegisterSingleWindow(consumer, hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
                return true;
            }

            return false;
        }

        public bool RegisterWindows(SBSDKConsumer consumer, IEnumerable<Int32> windows, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            if (RegisterConsumer(consumer))
            {
                // Each window is registered on its own, so one refusal does not stop the others.
                foreach(var window in windows)
                    RegisterSingleWindow(consumer, window, bAcceptsXMLAnnot, contactProperties, gestureProperties);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unregistering first means a window never appears twice in a consumer's list, and
        /// re-registering moves it away from any previous owner. If the SBSDK refuses it, the
        /// window stays unregistered.
        /// </summary>
        private void RegisterSingleWindow(SBSDKConsumer consumer, Int32 hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            UnregisterWindow(consumer, hWnd);
            var registered = RegisterWindowInternal(hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
            if (registered)
            {
                lock (_registeredConsumers)
                {
                    if (!_registeredConsumers.ContainsKey(consumer))
                        _registeredConsumers[consumer] = new List<Int32>();

                    _registeredConsumers[consumer].Add(hWnd);
                    _registeredWindows[hWnd] = consumer;
                }
            }
        }

        /// <summary>
        /// A consumer receives an id only once. Ids come from a shared counter and start at 1.
        /// </summary>
        private bool RegisterConsumer(SBSDKConsumer consumer)
        {
            if (consumer == null)
                return false;

            if (!consumer.IsRegistered)
                consumer.InstanceId = NextInstanceId;

            return consumer.IsRegistered;
        }

        

        /// <summary>
        /// The window is removed from every consumer's list first. RegisterWindow then unregisters
        /// it from the SBSDK and hands it to the new consumer.
        /// </summary>
        public void RegisterNewConsumerForWindow(SBSDKConsumer consumer, Int32 hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            lock (_registeredConsumers)
            {
                foreach (var list in _registeredConsumers.Values)
                    if (list.Contains(hWnd))
                        list.Remove(hWnd);
            }
            RegisterWindow(consumer, hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
        }

        /// <summary>
        /// The consumer argument is not used. The window is removed from the SBSDK and from
        /// whichever consumer held it.
        /// </summary>
        public void UnregisterWindow(SBSDKConsumer consumer, Int32 hWnd)
        {
            UnregisterWindowInternal(hWnd);
            lock (_registeredWindows)
            {
                _registeredWindows.Remove(hWnd);
            }
            lock (_registeredConsumers)
            {
                foreach (var list in _registeredConsumers.Values)
                    if (list.Contains(hWnd))
                        list.Remove(hWnd);
            }
        }

        /// <summary>
        /// The id is reset to -1 even for a consumer that was never tracked, so the result reflects
        /// the consumer's own state.
        /// </summary>
        public bool UnregisterConsumer(SBSDKConsumer consumer)
        {
            if (consumer == null)
                return false;

            if (_registeredConsumers.ContainsKey(consumer))
            {
                lock (_registeredConsumers)
                {
                    // Each owned window is released in the SBSDK as well as in the map from
                    // windows to consumers.
                    foreach (var hWnd in _registeredConsumers[consumer])
                    {
                        if (_registeredWindows.ContainsKey(hWnd))
                            _registeredWindows.Remove(hWnd);
                        UnregisterWindowInternal(hWnd);
                    }
                    _registeredConsumers.Remove(consumer);
                }
            }

            consumer.InstanceId = -1;

            return !consumer.IsRegistered;
        }

        public bool IsWindowRegisteredByOther(Int32 hWnd)
        {
            return _instance != null && _instance.isAlreadySBSDKAttachedByOther(hWnd);
        }
        
        public bool IsWindowRegistered(Int32 hWnd)
        {
            return _instance != null && _instance.isAlreadySBSDKAttachedByInstance(hWnd);
        }


        public bool IsAttributionEnabled()
        {
            return _instance != null && _instance.IsAttributionEnabled();
        }

        public void SendAttributionTag(string name, int boardId, int pointerId)
        {
            if (_instance != null)
                _instance.SendAttributionTag(name, boardId, pointerId);
        }

        private bool RegisterWindowInternal(Int32 hWnd, bool bAcceptsXMLAnnot = true, SBSDKWindowContactProperties contactProperties = SBSDKWindowContactProperties.Default, SBSDKWindowGestureProperties gestureProperties = SBSDKWindowGestureProperties.Default)
        {
            return _instance != null && _instance.RegisterWindowInternal(hWnd, bAcceptsXMLAnnot, contactProperties, gestureProperties);
        }

        private void UnregisterWindowInternal(Int32 hWnd)
        {
            if (_instance != null)
                _instance.UnregisterWindowInternal(hWnd);
        }

        /// <summary>
        /// Two maps kept in step: each consumer maps to its windows, and each window maps back to
        /// its single owner.
        /// </summary>
        private Dictionary<SBSDKConsumer, List<Int32>> _registeredConsumers = new Dictionary<SBSDKConsumer, List<int>>();
        private Dictionary<Int32, SBSDKConsumer> _registeredWindows = new Dictionary<int, SBSDKConsumer>();

        private static long _nextInstanceId = 0;

        /// <summary>
        /// Interlocked makes ids unique across threads and across every connector, because the
        /// counter is static.
        /// </summary>
        private static long NextInstanceId
        {
            get
            {
                return Interlocked.Increment(ref _nextInstanceId);
            }
        }

        /// <summary>
        /// Needs a tool manager from Init; otherwise this throws.
        /// </summary>
        public InkTool GetToolForPointerId(int pointerId)
        {
            return _toolManagerInstance.GetTool(pointerId);
        }

        public InkTool GetPenToolForPointerId(int pointerId)
        {
            return _toolManagerInstance.GetPenTool(pointerId);
        }

        /// <summary>
        /// Checked in order, so the tool manager is asked only for an attached board that has a pen
        /// tray and is not Sympodium-related.
        /// </summary>
        public bool PenOutOfTray(int pointerId)
        {
            var boardId = GetBoardIdFromPointerId(pointerId);
            var bi = BoardInfo.GetInstance();
            return bi.HasAttachedBoard() && bi.HasPenTray(boardId)
                                         && bi.IsSympodiumRelatedBoards(boardId) == false
                                         && _toolManagerInstance.PenOutOfTray(pointerId);

        }

        public bool SupportsTouchInput(int boardId)
        {
            if (_boardInfoInstance != null)
                return _boardInfoInstance.SupportsTouchInput(boardId);
            return false;
        }

        public bool SupportsTouchRecognition(int boardId)
        {
            if (_boardInfoInstance != null)
                return _boardInfoInstance.SupportsTouchRecognition(boardId);
            return false;
        }

        public bool SupportsPenId(int boardId)
        {
            if (_boardInfoInstance == null) 
                return false;
            return _boardInfoInstance.SupportsPenId(boardId);
        }

        public bool SupportsOneTouchReward(int boardId)
        {
            if (_boardInfoInstance != null)
                return _boardInfoInstance.SupportsOneTouchReward(boardId);
            return false;
        }

        public bool GetBoardDriversCalligraphicInkSetting()
        {
            if (_instance != null) 
                return _instance.GetBoardDriversCalligraphicInkSetting();

            return false;
        }

        public Color GetPenHWColorFromPointerId(int pointerId)
        {
            return _instance == null ? new Color() : _instance.GetPenHWColorFromPointerId(pointerId);
        }

        /// <summary>
        /// A size override is returned only when no given board is attached. With attached boards,
        /// the largest of the per-board sizes is returned.
        /// </summary>
        public ToolbarSize GetMaxScaledToolbarSize(IEnumerable<Int32> boardIds)
        {
            ToolbarSize maxScaledSize = ToolbarSize.ExtraSmall;
            ToolbarSize? result = null;
            object sizeVal = Settings.GetSettingValue(null, "SizeOverride");
            if (sizeVal != null)
            {
                var val = (ToolbarSize)sizeVal;
                result = val;
            }

            // The log says Medium, but with no override the value returned is Small.
            if (boardIds == null || boardIds.Count() == 0)
            {
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "No attached boards, using Medium");
                return result.HasValue ? result.Value : ToolbarSize.Small;
            }

            var bi = BoardInfo.GetInstance();
            var hasAttatchedBoards = false;

            foreach (Int32 boardId in boardIds)
            {
                if (bi.IsBoardAttached(boardId))
                {
                    hasAttatchedBoards = true;
                    Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "Checking size for board {0}", boardId);
                    result = GetScaledToolbarSize(boardId);
                    if (DisplayUtils.CompareTo(result.Value, maxScaledSize) > 0)
                    {
                        maxScaledSize = result.Value;
                    }
                }
            }
                
            if (!hasAttatchedBoards)
                return result.HasValue ? result.Value : ToolbarSize.Small;
            return maxScaledSize;
        }

        /// <summary>
        /// The override wins outright. Otherwise the size comes from the physical width and the
        /// density in scaled pixels.
        /// </summary>
        public ToolbarSize GetScaledToolbarSize(Int32 boardId)
        {
            object sizeVal = Settings.GetSettingValue(null, "SizeOverride");
            if (sizeVal != null)
            {
                var val = (ToolbarSize)sizeVal;
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "SizeOverride exists in the registry, using {0}", val);
                return val;
            }

            Double boardWidthCM = GetBoardWidthCM(boardId); // cm
            ToolbarSize size = ToolbarSize.Small;
            var boardRect = GetBoardRect(boardId);

            // DPI is taken at the centre of the board in physical coordinates, and the rectangle
            // is scaled to 96 dpi units.
            DPIUtils.GetDPIForCurrentDisplayWithPoint(new System.Drawing.Point((int)(boardRect.Left + boardRect.Right) / 2, (int)(boardRect.Top + boardRect.Bottom) / 2), out uint xDpi, out uint yDpi);

            double xScale = xDpi / 96.0;
            double yScale = yDpi / 96.0;
            var scaledRect = new Rect(boardRect.Left / xScale, boardRect.Top / yScale, boardRect.Width / xScale, boardRect.Height / yScale);

            // This is really pixels per ten centimetres. For example, 1920 px at 96 dpi on a 190
            // cm board gives 1920 / 190 × 10 ≈ 101, which falls in the Medium band.
            double calculatedPixelsPerCM = scaledRect.Width / boardWidthCM * 10;
            Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "boardWidthCm {0} - display width {1}", boardWidthCM, scaledRect.Width);

            // Checked first, so small boards never reach the density bands. A width of 0 also
            // lands here, which keeps an infinite density out of them.
            if (boardWidthCM < 75)
            {
                size = xScale >= 2 ? ToolbarSize.Medium : ToolbarSize.Small;
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "Board width < 75cm, using Medium");
            }
            else if (calculatedPixelsPerCM > 120 && calculatedPixelsPerCM <= 200 ) // 150 is typical
            {
                size = xScale >= 2 ? ToolbarSize.Medium : ToolbarSize.Small;
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "Choosing size {0} based on pixel density of {1}", size, calculatedPixelsPerCM);
            }
            else if (calculatedPixelsPerCM > 100 && calculatedPixelsPerCM <= 120) // 150 is typical
            {
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "Choosing size {0} based on pixel density of {1}", ToolbarSize.Large, calculatedPixelsPerCM);
                size = ToolbarSize.Medium;
            }
            else if (calculatedPixelsPerCM <= 100) // 150 is typical
            {
                size = xScale >= 2 ? ToolbarSize.Large : ToolbarSize.Medium;
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "Choosing size {0} based on pixel density of {1}", size, calculatedPixelsPerCM);
            }
            else if ((calculatedPixelsPerCM > 200 && calculatedPixelsPerCM <= 250) || xScale > 1)
            {
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "SPI Greater than 1.0.  Choosing size {0} based on pixel density of {1}", ToolbarSize.Small, calculatedPixelsPerCM);
                size = ToolbarSize.Small; // Small
            }
            else
            {
                Logger.Log(LogLevel.Info, "GetScaledToolbarSize", "Choosing size {0} based on pixel density of {1}", ToolbarSize.ExtraSmall, calculatedPixelsPerCM);
                size = ToolbarSize.ExtraSmall;
            }

            return size;
        }


        public void SetReplaceToolChange(Color c)
        {
            _toolManagerInstance.SetReplacedColor(c);
        }
    }
}

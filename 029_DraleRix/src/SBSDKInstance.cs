/*
 * Wraps one driver object, turning its callbacks into .NET events and into cached per-board state.
 * The constructor subscribes to the driver's public and private events, turns on multi-point
 * contacts and, when asked, XML tool changes, then hooks the events window and reads every board.
 * Data is pulled from the driver only through ProcessData, which runs while Ready is true, either
 * when Ready is set or when the events window receives the driver's message. Board settings that
 * the driver answers through callbacks land in _boards under a lock, and readers get copies.
 * Shutdown detaches this instance's windows and releases the driver; a second call returns at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using DraveZo;
using DraveZo.SBSDK;
using DraleRix.Events;
using SBSDKComWrapperLib;

namespace DraleRix
{
    /// <summary>
    /// One connection to the board driver: attaches windows, turns the driver's events into
    /// contacts, tool changes and annotations, and keeps what the driver reports per board.
    /// </summary>
    public class SBSDKInstance
    {
        /// <summary>
        /// Makes the driver object. The driver is a device; the stand-in stands for one board (see stubs/SBSDKDriver).
        /// </summary>
        internal static Func<SBSDKBaseClass2_4> CreateDriver = () => new SBSDKDriver.SBSDKBaseClass2_4Class();

        /// <summary>
        /// Set to null by Shutdown. ProcessData and Shutdown check for null; the other members
        /// expect the driver to be present.
        /// </summary>
        private SBSDKBaseClass2_4 _sbsdk;
        /// <summary>
        /// Handed to the driver with every attached window, so its data message goes here. When it
        /// is 0, no MessageWindow is hooked, and data is processed only when Ready is set to true.
        /// </summary>
        private readonly int _hWndEvents;
        private MessageWindow _messageWindow;
        private bool _ready;
        /// <summary>
        /// Last attribution and calligraphic-ink values reported by any board; the most recent
        /// answer from any board wins.
        /// </summary>
        private bool _attributionEnabled;
        private bool _calligraphicInk;
        /// <summary>
        /// Windows attached through this instance. It lets the class tell its own windows from
        /// other clients' windows, and Shutdown uses it to detach them all. It is locked on itself.
        /// </summary>
        private readonly HashSet<int> _attachedWindows = new HashSet<int>();
        /// <summary>
        /// Per-board settings keyed by the driver's board number, filled by RefreshBoards and the
        /// driver callbacks. Every access locks the dictionary.
        /// </summary>
        private readonly Dictionary<int, BoardProperty> _boards = new Dictionary<int, BoardProperty>();
        /// <summary>
        /// The last tool XML sent for each board number, after the board_id rewrite, so
        /// ResendLastToolChange can repeat it exactly. Key 0 holds tools sent for no particular
        /// board.
        /// </summary>
        private readonly Dictionary<int, string> _lastToolForBoard = new Dictionary<int, string>();

        public event SBSDKContactHandler Contact;
        public event ToolChangedHandler ToolChange;
        public event XmlAnnotationHandler XMLAnnot;
        public event EventHandler BoardStatusChange;
        public event WindowRegistrationUpdatedHandler WindowRegistrationUpdated;
        public event AttributionStateChangedHandler OnAttributionStateChanged;
        public event DViTMultiPointerModeHandler MultiTouchChanged;
        public event IsBoardHIDOnlyHandler IsBoardHIDOnly;

        /// <summary>
        /// hWndEvents receives the driver's data message; the driver's data is read on it.
        /// </summary>
        public SBSDKInstance(int hWndEvents, bool bUseInkSettings, bool bPerMonitorAware)
        {
            _hWndEvents = hWndEvents;
            _sbsdk = CreateDriver();
            _sbsdk.OnMultiPointContact += sbsdk_OnMultiPointContact;
            _sbsdk.OnXMLToolChange += sbsdk_OnXMLToolChange;
            _sbsdk.OnXMLAnnotation += sbsdk_OnXMLAnnotation;
            _sbsdk.OnBoardStatusChange += sbsdk_OnBoardStatusChange;
            _sbsdk.OnDViTMultiPointerMode += sbsdk_OnDViTMultiPointerMode;
            // The HID-only, hardware-parameter and pen-tray answers come through a second, private
            // event interface, so the object is cast to it. An explicit cast like this throws
            // InvalidCastException if the object lacks the interface.
            var privateEvents = (_ISBSDKBaseClass2_4PrivateEvents_Event)_sbsdk;
            privateEvents.OnGetDeviceIsHIDOnly += sbsdk_OnGetDeviceIsHIDOnly;
            privateEvents.OnGetIntHardwareParameter += sbsdk_OnGetIntHardwareParameter;
            privateEvents.OnPenTrayExists += sbsdk_OnPenTrayExists;
            // bUseInkSettings decides whether the driver is asked to send XML tool changes, which
            // feed ToolChange. Multi-point contacts are always requested.
            _sbsdk.SBSDKSetSendXMLToolChanges(bUseInkSettings);
            _sbsdk.SBSDKSendMultiPointContacts(true);
            if (hWndEvents != 0)
                _messageWindow = new MessageWindow(this, hWndEvents);
            // Boards are read last, after every handler above is attached, because RefreshBoards
            // asks for settings whose answers come back through those driver events.
            RefreshBoards();
        }

        /// <summary>
        /// Until the owner says it is ready, the driver's data waits in the driver.
        /// </summary>
        public bool Ready
        {
            // Setting true drains what the driver holds right away. Setting false only stops later
            // data messages from being processed.
            set
            {
                _ready = value;
                if (_ready)
                    ProcessData();
            }
        }

        public void Shutdown()
        {
            if (_sbsdk == null)
                return;
            // Iterates over a copy, because UnregisterWindowInternal removes from
            // _attachedWindows; each detach also raises WindowRegistrationUpdated with false.
            foreach (var hWnd in new List<int>(_attachedWindows))
                UnregisterWindowInternal(hWnd);
            // ReleaseHandle unhooks this listener from the events window without destroying it, so
            // the owner's window keeps working.
            if (_messageWindow != null)
                _messageWindow.ReleaseHandle();
            _messageWindow = null;
            _sbsdk.OnMultiPointContact -= sbsdk_OnMultiPointContact;
            _sbsdk.OnXMLToolChange -= sbsdk_OnXMLToolChange;
            _sbsdk.OnXMLAnnotation -= sbsdk_OnXMLAnnotation;
            _sbsdk.OnBoardStatusChange -= sbsdk_OnBoardStatusChange;
            _sbsdk.OnDViTMultiPointerMode -= sbsdk_OnDViTMultiPointerMode;
            // ReleaseComObject applies only to a runtime-callable wrapper; a managed object
            // returned by CreateDriver is simply dropped. Setting _sbsdk to null makes a later
            // Shutdown return at the first check.
            if (Marshal.IsComObject(_sbsdk))
                Marshal.ReleaseComObject(_sbsdk);
            _sbsdk = null;
        }

        /// <summary>
        /// Reached from the Ready setter and from MessageWindow on each data message.
        /// </summary>
        private void ProcessData()
        {
            if (_ready && _sbsdk != null)
                _sbsdk.SBSDKProcessData();
        }

        #region Boards

        public int GetBoardCount()
        {
            return _sbsdk.SBSDKGetBoardCount();
        }

        public bool IsBoardAttached(int boardNum)
        {
            return _sbsdk.SBSDKGetBoardStatus(boardNum) == _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_ATTACHED;
        }

        /// <summary>
        /// What the driver last reported for the board (a copy); an unknown board reads as empty.
        /// </summary>
        public BoardProperty GetBoardProperty(int boardNum)
        {
            // The copy is made under the lock, so callers never hold the cached object that driver
            // callbacks update.
            lock (_boards)
            {
                BoardProperty property;
                return _boards.TryGetValue(boardNum, out property) ? new BoardProperty(property) : new BoardProperty();
            }
        }

        /// <summary>
        /// Reads each board's model, rectangle and width again, and asks the driver for the
        /// settings it answers through events.
        /// </summary>
        private void RefreshBoards()
        {
            // The private interface is optional. Without it, model numbers stay 0 and no pen-tray
            // query is made.
            var priv = _sbsdk as ISBSDKBaseClass2_4_Private;
            // Board numbers run from the count down to 1; for example, a count of 3 visits 3, 2,
            // 1. A count of 0 or less does nothing, and board 0 is never filled here.
            for (int i = GetBoardCount(); i > 0; i--)
            {
                BoardProperty property = GetOrAddBoard(i);
                byte model = 0;
                if (priv != null)
                    priv.SBSDKGetBoardModelNumber(i, out model);
                int x, y, width, height;
                _sbsdk.SBSDKGetBoardOrientRect(i, out x, out y, out width, out height);
                double widthCM;
                _sbsdk.SBSDKGetBoardDoubleSetting(_SBCSDK_GET_BOARD_DOUBLE_SETTING.SBCSDK_GET_BOARD_DOUBLE_SETTING_WIDTH_CM, i, out widthCM);
                // The driver is queried before the lock is taken, so the lock covers only the
                // three assignments.
                lock (_boards)
                {
                    property.ModelNumber = model;
                    // Negative sizes are clamped to 0 because Rect throws on a negative width or
                    // height; for example, a width of -5 gives a rect of zero width at x.
                    property.BoardRect = new Rect(x, y, Math.Max(0, width), Math.Max(0, height));
                    property.WidthCM = widthCM;
                }

                // The return values are not used. The answers come through the HID-only,
                // multi-pointer and hardware-parameter callbacks, which store them on this same
                // board entry.
                _sbsdk.SBSDKIsDeviceHIDOnly(i);
                _sbsdk.SBSDKGetMultiPointerMode(i);
                _sbsdk.SBSDKGetIntHardwareParameter(i, _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_TOUCH_RECOGNITION);
                _sbsdk.SBSDKGetIntHardwareParameter(i, _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_PEN_ID);
                _sbsdk.SBSDKGetIntHardwareParameter(i, _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_CALLIGRAPHIC_INK);
                _sbsdk.SBSDKGetIntHardwareParameter(i, _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_ATTRIBUTION);
                if (priv != null)
                    priv.SBSDKGetPenTrayExists(i);
            }
        }

        /// <summary>
        /// Creates an empty entry the first time a board number is seen, so a callback for a board
        /// not yet read still has somewhere to store. Monitor locks are re-entrant, so callers that
        /// already hold _boards can call this.
        /// </summary>
        private BoardProperty GetOrAddBoard(int boardNum)
        {
            lock (_boards)
            {
                BoardProperty property;
                if (!_boards.TryGetValue(boardNum, out property))
                    _boards[boardNum] = property = new BoardProperty();
                return property;
            }
        }

        /// <summary>
        /// These read the cache, not the driver; an unknown board gives the defaults of a new
        /// BoardProperty.
        /// </summary>
        public bool IsTouchRecognitionEnabled(int boardNum)
        {
            return GetBoardProperty(boardNum).TouchRecognitionEnabled;
        }

        public byte GetModelNumber(int boardNum)
        {
            return GetBoardProperty(boardNum).ModelNumber;
        }

        public double GetBoardWidthInCM(int boardNum)
        {
            return GetBoardProperty(boardNum).WidthCM;
        }

        /// <summary>
        /// Asks the driver on every call; nothing is cached per pointer.
        /// </summary>
        public int GetBoardIdFromPointerId(int pointerId)
        {
            return _sbsdk.SBSDKGetBoardNumberFromPointerID(pointerId);
        }

        /// <summary>
        /// A single value shared by all boards, overwritten by the last board's answer; the
        /// per-board value is in GetBoardProperty.
        /// </summary>
        public bool GetBoardDriversCalligraphicInkSetting()
        {
            return _calligraphicInk;
        }

        public bool IsAttributionEnabled()
        {
            return _attributionEnabled;
        }

        /// <summary>
        /// Each channel keeps only its low byte through the cast; for example, 300 becomes 44.
        /// </summary>
        public Color GetPenHWColorFromPointerId(int pointerId)
        {
            int red, green, blue;
            _sbsdk.SBSDKGetToolColor(pointerId, out red, out green, out blue);
            return Color.FromRgb((byte)red, (byte)green, (byte)blue);
        }

        /// <summary>
        /// The pen tray tool the pointer holds; none while every pen is in the tray.
        /// </summary>
        public _SBCSDK_PEN_TRAY_TOOL GetPenTrayTool(int pointerId)
        {
            return _sbsdk.SBSDKGetPenTrayToolType(pointerId);
        }

        #endregion

        #region Windows

        public bool isAlreadySBSDKAttachedByInstance(Int32 hWnd)
        {
            lock (_attachedWindows)
                return _attachedWindows.Contains(hWnd);
        }

        /// <summary>
        /// Attached in the driver, but not through this instance.
        /// </summary>
        public bool isAlreadySBSDKAttachedByOther(Int32 hWnd)
        {
            // Windows this instance attached are checked first, so they never count as another
            // client's.
            if (isAlreadySBSDKAttachedByInstance(hWnd))
                return false;
            for (int i = _sbsdk.SBSDKGetAttachedWndCount() - 1; i >= 0; i--)
            {
                if (_sbsdk.SBSDKGetAttachedWndAtIndex(i) == hWnd)
                    return true;
            }
            return false;
        }

        public bool RegisterWindowInternal(Int32 hWnd, bool bAcceptsXMLAnnot, SBSDKWindowContactProperties contactProperties, SBSDKWindowGestureProperties gestureProperties)
        {
            // A window already attached by another client is refused. One this instance attached
            // passes and is attached again, and adding it to the set a second time changes
            // nothing.
            if (hWnd == 0 || isAlreadySBSDKAttachedByOther(hWnd))
                return false;

            // The driver's data message for this window goes to _hWndEvents, which MessageWindow
            // watches.
            _sbsdk.SBSDKAttachWithMsgWnd(hWnd, bAcceptsXMLAnnot, _hWndEvents);
            _sbsdk.SBSDKSetSendMouseEvents(hWnd, _SBCSDK_MOUSE_EVENT_FLAG.SBSDK_MOUSE_EVENT_FLAG_NONE, -1);
            // Only WGP_ALLGESTURES and SBSDK_PROPERTIES_SNAP turn gestures on; Default and any
            // other value give none.
            _sbsdk.SBSDKSendGestures(hWnd, GestureFlag(gestureProperties), -1);
            lock (_attachedWindows)
                _attachedWindows.Add(hWnd);
            // Raised after the window is recorded, so a handler already sees
            // isAlreadySBSDKAttachedByInstance return true.
            WindowRegistrationUpdated?.Invoke(hWnd, true);
            return true;
        }

        public void UnregisterWindowInternal(Int32 hWnd)
        {
            bool wasAttached;
            // The window is removed first, so a second call, or a window this instance never
            // attached, returns without detaching or raising the event.
            lock (_attachedWindows)
                wasAttached = _attachedWindows.Remove(hWnd);
            if (!wasAttached)
                return;
            _sbsdk.SBSDKDetach(hWnd);
            WindowRegistrationUpdated?.Invoke(hWnd, false);
        }

        private static _SBCSDK_GESTURE_EVENT_FLAG GestureFlag(SBSDKWindowGestureProperties gestureProperties)
        {
            switch (gestureProperties)
            {
                case SBSDKWindowGestureProperties.WGP_ALLGESTURES:
                    return _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_EVENT_FLAG_ALL;
                case SBSDKWindowGestureProperties.SBSDK_PROPERTIES_SNAP:
                    return _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_SNAP;
                default:
                    return _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_EVENT_FLAG_NONE;
            }
        }

        #endregion

        #region Tools

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width, Color color, bool isHighlighter)
        {
            // Board 0 means no particular board, so the XML is sent with no board_id.
            SetSBSDKToolEx(0, inputType, tool, width, color, isHighlighter);
        }

        public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int width, Color color, bool isHighlighter)
        {
            SetSBSDKToolFromXML(boardNum, ToolXml(inputType, tool, width, color, isHighlighter));
        }

        /// <summary>
        /// Sends the tool to the driver, naming the board in its tool_meta_data board_id (none for
        /// board 0, no particular board), and keeps it as the board's last tool.
        /// </summary>
        public void SetSBSDKToolFromXML(int boardNum, string xmlTool)
        {
            if (string.IsNullOrEmpty(xmlTool))
                return;
            // For example, boardNum 2 sets board_id="2" in tool_meta_data, while 0 or any negative
            // number removes a board_id the XML already had.
            xmlTool = boardNum > 0 ? ToolManagerHelper.SetToolMetaDataAttribute(xmlTool, "board_id", boardNum.ToString())
                : ToolManagerHelper.RemoveToolMetaDataAttribute(xmlTool, "board_id");
            // Stored before sending and keyed by boardNum as given, so
            // ResendLastToolChange(boardNum) repeats exactly this rewritten XML.
            lock (_lastToolForBoard)
                _lastToolForBoard[boardNum] = xmlTool;
            _sbsdk.SBSDKSetToolXMLStr(xmlTool);
        }

        /// <summary>
        /// Does nothing for a board that was never given a tool through SetSBSDKToolFromXML; tools
        /// reported by the driver are not kept here.
        /// </summary>
        public void ResendLastToolChange(int boardNum)
        {
            string xmlTool;
            lock (_lastToolForBoard)
            {
                if (!_lastToolForBoard.TryGetValue(boardNum, out xmlTool))
                    return;
            }
            _sbsdk.SBSDKSetToolXMLStr(xmlTool);
        }

        public void SendToolChangesForAllBoards()
        {
            // The interface is optional; without it the request is dropped without error.
            var sendToolChanges = _sbsdk as ISBSDKBaseClass2_4_SendToolChanges;
            if (sendToolChanges != null)
                sendToolChanges.SBSDKSendToolChanges(_SBCSDK_TOOL_CHANGE_TYPE.SBCSDK_TOOL_CHANGE_TYPE_ALL_BOARDS);
        }

        /// <summary>
        /// Public, so other code can raise ToolChange as if the driver had reported a tool;
        /// ToolManager, which subscribes to ToolChange, handles it the same way.
        /// </summary>
        public void RaiseToolChange(int boardId, int pointerId, ToolType toolType, string xmlTool)
        {
            ToolChange?.Invoke(this, new ToolChangedEventArgs(boardId, pointerId, toolType, xmlTool));
        }

        /// <summary>
        /// Tags the ink of the pointer with a name: its current tool goes back to the driver
        /// with the name in its tool_meta_data.
        /// </summary>
        public void SendAttributionTag(string name, int boardId, int pointerId)
        {
            // The tool is read from the driver for this pointer, not from ToolManager. An empty
            // answer means no tag is sent.
            string xmlTool = _sbsdk.SBSDKGetXMLToolStr(pointerId);
            if (string.IsNullOrEmpty(xmlTool))
                return;
            // Going through SetSBSDKToolFromXML also rewrites board_id and stores the tagged tool
            // as the board's last tool, so a resend keeps the tag.
            SetSBSDKToolFromXML(boardId, SetToolMetaData(xmlTool, pointerId, name));
        }

        /// <summary>
        /// The driver's tool XML, read back by InkTool.FromXML: a polyline for a pen, "erase" for
        /// the eraser, else an element named after the tool; the tool_meta_data mode is the contact
        /// kind the readers know ("pen", "eraser", "finger"; none for InputType.None).
        /// </summary>
        internal static string ToolXml(InputType inputType, ToolType tool, int width, Color color, bool isHighlighter)
        {
            string element;
            // Worked example: a pen of width 3, colour (255, 0, 16), as a highlighter, gives
            // <polyline stroke-width="3" stroke="#FF0010" hilighter="true"/>.
            if (tool == ToolType.stpePen)
                element = string.Format("<polyline stroke-width=\"{0}\" stroke=\"#{1:X2}{2:X2}{3:X2}\"{4}/>", width, color.R, color.G, color.B, isHighlighter ? " hilighter=\"true\"" : "");
            else
                element = string.Format("<{0} stroke-width=\"{1}\"/>", tool == ToolType.Erase ? "erase" : tool.ToString(), width);
            // Any input type other than pen, eraser (plain or HID) and None is written as finger.
            string mode = inputType == InputType.Pen || inputType == InputType.HIDPen ? "pen"
                : inputType == InputType.Eraser || inputType == InputType.HIDEraser ? "eraser"
                : inputType == InputType.None ? "" : "finger";
            // The result is a fragment of sibling elements with no root. The readers here load it
            // with XmlAnnotHelper.LoadToolChange, query it under /SMARTToolChange, and return
            // InnerXml, so the fragment shape is kept.
            return element + string.Format("<tool_meta_data mode=\"{0}\" source=\"SMARTInk\"/><meta source=\"SMARTInk\"/>", mode);
        }

        private static string SetToolMetaData(string xmlTool, int pointerId, string attributionName)
        {
            XmlDocument doc = XmlAnnotHelper.LoadToolChange(xmlTool);
            var meta = doc.SelectSingleNode("/SMARTToolChange/tool_meta_data") as XmlElement;
            if (meta == null)
                meta = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("tool_meta_data"));
            meta.SetAttribute("pointer_id", pointerId.ToString());
            // A null name is written as an empty attribution; the attribute is still added.
            meta.SetAttribute("attribution", attributionName ?? string.Empty);
            // InnerXml drops the wrapping root again, giving the same shape as the string the
            // driver supplied.
            return doc.DocumentElement.InnerXml;
        }

        #endregion

        #region Driver events

        private void sbsdk_OnMultiPointContact(int iCount)
        {
            // iCount is the number of contacts the driver holds for this callback. Each one is
            // read by index and raised right away, in index order.
            for (int i = 0; i < iCount; i++)
            {
                int hWnd, timeStamp, id;
                _SBCSDK_CONTACT_STATE state;
                float x, y, velocityX, velocityY, width, height, angle, intensity, pcaWidth, pcaHeight;
                _sbsdk.SBSDKGetContactData(i, out hWnd, out state, out timeStamp, out id, out x, out y, out velocityX, out velocityY, out width, out height, out angle, out intensity, out pcaWidth, out pcaHeight);
                // Negative width or height is clamped to 0 because Size throws on negative values.
                Contact?.Invoke(hWnd, id, state, new Point(x, y), new Size(Math.Max(0, width), Math.Max(0, height)));
            }
        }

        private void sbsdk_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            // Empty XML raises no ToolChange, so InkTool.FromXML never sees an empty string.
            if (string.IsNullOrEmpty(bstrXMLTool))
                return;
            var tool = InkTool.FromXML(bstrXMLTool);
            // The driver gives only the board number, so the pointer id is read from the XML
            // itself.
            RaiseToolChange(iBoardNumber, ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool), tool.ToolType, bstrXMLTool);
        }

        private void sbsdk_OnXMLAnnotation(string bstrXMLAnnotation)
        {
            if (!string.IsNullOrEmpty(bstrXMLAnnotation))
                XMLAnnot?.Invoke(this, new XmlAnnotationEventArgs(bstrXMLAnnotation));
        }

        private void sbsdk_OnBoardStatusChange()
        {
            // Boards are re-read before BoardStatusChange fires, so handlers see the new
            // rectangles and widths.
            RefreshBoards();
            BoardStatusChange?.Invoke(this, EventArgs.Empty);
        }

        private void sbsdk_OnDViTMultiPointerMode(int iBoardNumber, bool bOn)
        {
            // GetOrAddBoard takes the same lock again. This is allowed because the lock is
            // re-entrant, and the outer lock keeps the add and the assignment together.
            lock (_boards)
                GetOrAddBoard(iBoardNumber).MultiTouchEnabled = bOn;
            MultiTouchChanged?.Invoke(this, new DViTMultiPointerModeEventArgs(iBoardNumber, bOn));
        }

        private void sbsdk_OnGetDeviceIsHIDOnly(int iBoardNumber, bool bIsDeviceHIDOnly)
        {
            lock (_boards)
                GetOrAddBoard(iBoardNumber).IsHIDOnly = bIsDeviceHIDOnly;
            IsBoardHIDOnly?.Invoke(this, new IsBoardHIDOnlyEventArgs(iBoardNumber, bIsDeviceHIDOnly));
        }

        /// <summary>
        /// No event is raised; the flag is read back only through GetBoardProperty.
        /// </summary>
        private void sbsdk_OnPenTrayExists(int iBoardNumber, bool bExists)
        {
            lock (_boards)
                GetOrAddBoard(iBoardNumber).HasPenTray = bExists;
        }

        private void sbsdk_OnGetIntHardwareParameter(int iBoardNumber, _SBCSDK_INT_HARDWARE_PARAMETER iParameter, int iValue)
        {
            // Any non-zero value counts as on; for example, 2 gives true.
            bool on = iValue != 0;
            lock (_boards)
            {
                BoardProperty property = GetOrAddBoard(iBoardNumber);
                switch (iParameter)
                {
                    case _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_TOUCH_RECOGNITION:
                        property.TouchRecognitionEnabled = on;
                        break;
                    case _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_PEN_ID:
                        property.PenIdEnabled = on;
                        break;
                    case _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_CALLIGRAPHIC_INK:
                        property.CalligraphicInk = on;
                        // Kept both per board and in _calligraphicInk, which each board's answer
                        // overwrites.
                        _calligraphicInk = on;
                        break;
                }
            }
            // Attribution is not stored per board, and the event fires only on a change. Starting
            // from false, a first answer of 0 raises nothing, a 1 raises true, and a repeated 1
            // from another board or a later refresh raises nothing.
            if (iParameter == _SBCSDK_INT_HARDWARE_PARAMETER.SBCSDK_INT_HARDWARE_PARAMETER_ATTRIBUTION && on != _attributionEnabled)
            {
                _attributionEnabled = on;
                OnAttributionStateChanged?.Invoke(this, new AttributionStateChangedEventArgs(on));
            }
        }

        #endregion

        /// <summary>
        /// Listens on the events window for the driver's data message.
        /// </summary>
        private class MessageWindow : System.Windows.Forms.NativeWindow
        {
            private readonly SBSDKInstance _owner;

            public MessageWindow(SBSDKInstance owner, int hWnd)
            {
                _owner = owner;
                // AssignHandle subclasses the existing events window instead of creating one.
                AssignHandle(new IntPtr(hWnd));
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                // The driver's message triggers ProcessData, which does nothing until Ready is
                // true.
                if (m.Msg == NativeMethods.sbSDKMessageID)
                    _owner.ProcessData();
                // Called for the driver's message as well, so the original window procedure still
                // sees every message.
                base.WndProc(ref m);
            }
        }
    }
}

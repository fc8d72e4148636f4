using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.Windows.Interop;
using System.Windows.Threading;
using System.Timers;
using SBSDKProxyCommon;

using DraveZo;
using DraveZo.SBSDK;
using SBSDKUtilities;


namespace SBSDKUtilities
{
    #region public class PresentationSBSDKHelper
    /// <summary>
    /// Supports connecting to the SBSDK LCM using the new SBSDK Proxy.
    /// </summary>
    public partial class PresentationSBSDKHelper : Window
    {
        #region public events

        /// <summary>
        /// Event is fired when the type of the pointer changes (selection tool, pen etc.).
        /// </summary>
        public event ToolChangeEventHandler PointerTypeChanged;

        /// <summary>
        /// Event which is fired when the user interacts with the board i.e. Up/Down/Move.
        /// </summary>
        public event ProcessContactHandler Contact;

        #endregion public events

        #region Private data members

        /// <summary>The window handle of the target window i.e. Notebook, SNE (etc.).</summary>
        private IntPtr _hWnd;

        /// <summary>
        /// This contains the list of the boards which are attached to the host machine.
        /// </summary>
        private List<int> m_attachedBoardList;

        /// <summary>
        /// This contains the rectangle which corresponds to the target window.
        /// </summary>
        private RECT previousRect;

        /// <summary>
        /// Set once in the constructor; they gate the per-display scale query, which runs only on
        /// Windows 8.1, 10 or 11.
        /// </summary>
        private bool _isWin8_1 = false;
        private bool _isWin10 = false;
        private bool _isWin11 = false;

        /// <summary>
        /// Set when the proxy client is made; Disconnect and RegisterWindow act only while it is
        /// true.
        /// </summary>
        private bool _bConnected = false;


        /// <summary>
        /// Keeps the last tool change per board, with the calligraphic class already removed, so it
        /// can be replayed when that board later covers the window.
        /// </summary>
        private Dictionary<int, String> _lastToolChangeForBoard = new Dictionary<int, string>();
        private Dictionary<int, SBSDKAction> _lastToolChangeActionForPointer = new Dictionary<int, SBSDKAction>();

        SBSDKProxyClient proxyClient;

        System.Windows.Threading.DispatcherTimer proxyTimer;
        private BoardInfo _boardInfoInstance;

        #endregion Private data members

        #region public properties

        /// <summary>
        /// Gets the target window handle.
        /// </summary>
        public IntPtr HWND
        {
            get
            {
                return _hWnd;
            }
        }

        public List<Int32> AttachedBoardList
        {
            get
            {
                return m_attachedBoardList;
            }
            set
            {
                m_attachedBoardList = value;
                // A null or empty list is stored as it is, and then no stored tool change is
                // replayed.
                if (m_attachedBoardList != null && m_attachedBoardList.Count > 0)
                {
                    foreach (int boardViewable in m_attachedBoardList)
                    {
                        if (_lastToolChangeForBoard.ContainsKey(boardViewable))
                        {
                            //send a tool change if we have a stored tool change for a board that was attached to us
                            SbsdkEvents_OnXMLToolChange(boardViewable, _lastToolChangeForBoard[boardViewable]);
                            // Only the first attached board with a stored tool change is replayed.
                            // Replaying more boards would raise PointerTypeChanged once for each,
                            // and the last one would win.
                            break;
                        }
                    }
                }
            }
        }

        #endregion public properties

        /// <summary>
        /// Divisors that turn proxy contact coordinates into this window's units. They stay at 1.0
        /// for DPI-aware windows and on systems older than Windows 8.1. For example, a scale of 1.5
        /// maps x = 300 to 200.
        /// </summary>
        private double _scaleX = 1.0;
        private double _scaleY = 1.0;
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="PresentationSBSDKHelper"/> class, registering the target window i.e. Notebook/SNE (etc.).
        /// </summary>
        /// <param name="hWndTargetWindow">The target window handle.</param>
        public PresentationSBSDKHelper(IntPtr hWndTargetWindow)
        {
            _hWnd = hWndTargetWindow;

            // Required to initialize variables
            InitializeComponent();
            // The helper window is made invisible and placed off screen. Show followed by Hide
            // gives it a native window without the user ever seeing it.
            Opacity = 0;
            this.Left = -10000;
            this.Top = -10000;
            Show();
            Hide();
            // The OS checks run once here, so later DPI updates reuse these flags without querying
            // again.
            _isWin8_1 = OSUtilities.IsWindows8_1();
            _isWin10 = OSUtilities.IsWindows10();
            _isWin11 = OSUtilities.IsWindows11();
        }

        #endregion Construction / Destruction

        public void Init()
        {
            //
            // Connect to the SBSDK proxy client
            // Update the board list and whether the window is attached to any.
            //
            if (!_bConnected)
            {
                InitializeSBSDKProxyClient();

                // Board info is reset before the window's location is looked up, so the attached
                // list is built from the current board layout and not from a stale one.
                BoardInfo.GetInstance(proxyClient).ResetBoardInfo();

                Rect targetWindowRect = proxyClient.GetWindowRectEx(_hWnd);

                // Going through the AttachedBoardList setter, not the field, also replays any
                // stored tool change for a board that now covers the window.
                AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(RectHelpers.RectangleFromRect(targetWindowRect));
            }
            //
            // See if we need to adjust scale factors due to DPI aware issues.
            //
            DPIUtils.Init();
            bool bDPIAware = DPIUtils.IsWindowDPIAware(_hWnd);
            // A DPI-aware window already gets physical coordinates, so the scale factors keep
            // whatever values they had before.
            if (!bDPIAware)
            {
                if (_isWin8_1 || _isWin10 || _isWin11)
                {
                    SCALE s = proxyClient.GetDisplayDPIFactor(_hWnd);    // <-- this only wrks with win 8.1 or later.
                    _scaleX = s.scaleX;
                    _scaleY = s.scaleY;
                }
            }
        }

        public void Connect()
        {
            //
            // Connect to the proxy and initialize the various helper classes.
            //
            Init();
        }

        public void Disconnect()
        {
            if (_bConnected)
            {
                proxyTimer.Stop();
                proxyClient.Disconnect();
                proxyClient = null;

                _bConnected = false;
            }
        }

        public bool RegisterWindow(IntPtr hWnd)
        {
            bool bResult = false;

            if (_bConnected && proxyClient != null)
            {
                bResult = true;

                proxyClient.AttachHWND(hWnd, (SBSDKWindowOptions)(SBSDKProxyCommon.SBSDKWindowOptions.FLGSBSDK_PROXY_REPORT_CLICK | SBSDKProxyCommon.SBSDKWindowOptions.FLGSBSDK_PROXY_PROCESS_TOOLCHANGE));
            }
            return bResult;
        }

        public double GetBoardWidthCM(int boardId)
        {

            if (proxyClient != null)
            {
                return proxyClient.GetBoardWidthCm(boardId);
            }
            return 0.0;
        }

        public Rect GetBoardRect(int boardId)
        {
            return proxyClient == null ? Rect.Empty : RectHelpers.RectFromRectangle(BoardInfo.GetInstance(proxyClient).GetBoardRect(boardId));
        }

        #region Event Handlers
        /// <summary>
        /// Polls the proxy connection. A failed check counts the same as an expired connection, so
        /// either one drops the client and builds a new one.
        /// </summary>
        private void proxyTimer_Tick(object sender, EventArgs e)
        {
            bool bConnectionShouldExpire = false;
            try
            {
                bConnectionShouldExpire = proxyClient.ConnectionShouldExpire();
            }
            catch (Exception)
            {
                bConnectionShouldExpire = true;
            }

            if (bConnectionShouldExpire)
            {
                // Disconnect runs first so the old client and its timer are stopped before a new
                // client is initialized.
                Disconnect();
                InitializeSBSDKProxyClient();
            }
        }

        void proxy_OnMultiPointContact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
          
            // Contact coordinates are divided by the display scale so that a non-DPI-aware window
            // gets them in its own logical units. The cast truncates toward zero.
            System.Drawing.Point ptScaled = new System.Drawing.Point((int)(fX / _scaleX), (int)(fY / _scaleY));

            if (this.Contact != null)
            {
                // Velocity, size, angle and intensity are passed as zero. Only the position and
                // the PCA width and height are scaled and forwarded.
                Contact(hWnd, iState, lTimeStamp, iId, ptScaled.X, ptScaled.Y, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, (int)(fPCAWidth / _scaleX), (int)(fPCAHeight / _scaleY));
            }
        }

        /// <summary>
        /// Event which is fired when the board sends a toolchange
        /// </summary>
        /// <param name="boardNum">The board number.</param>
        /// <param name="xmlTool">The XML tool string.</param>
        private void SbsdkEvents_OnXMLToolChange(int boardNum, string xmlTool)
        {
            //return the tool change if it is not relavent to the window OR if the proxy is not connect to the board
            if (String.IsNullOrEmpty(xmlTool) || boardNum == 0)
            {
                return;
            }

            // The calligraphic class is removed before the tool change is stored or parsed, so the
            // replayed copy and the parsed copy are the same string.
            xmlTool = xmlTool.Replace("class=\"calligraphicink\"", String.Empty);
            _lastToolChangeForBoard[boardNum] = xmlTool;

            int iPointerId = ToolManagerHelper.GetPointerIDFromToolchange(xmlTool);
            
            // Board -8 is the marker used for annotations whose board is not known. It bypasses
            // the attached-board check, but a null list still rejects it.
            if (m_attachedBoardList == null || ((boardNum != -8) && (!m_attachedBoardList.Contains(boardNum))))
            {
                DraveZo.Logger.Log(DraveZo.LogLevel.Warning, "XmlAnnotWindowHandler:SbsdkEvents_OnXMLToolChange", "Toolchange for board {0} being ignored", boardNum);
                return;
            }
            InkTool tool = InkTool.FromXML(xmlTool);

            //assumption is that we are only listening for tool change events that we're interesting in
            List<InputType> pointerTypes = new List<InputType>();
            string mode = ToolManagerHelper.GetToolMetaDataMode(xmlTool);
            string source = ToolManagerHelper.GetToolMetaDataSource(xmlTool);
 
            // When tool metadata is present, its mode decides the input types. When it is absent,
            // the source and then the tool type decide instead.
            if (!String.IsNullOrEmpty(mode))
            {
                if (mode == "pen") //this goes for digital pen and active pen
                {
                    pointerTypes.Add(InputType.Pen);

                    if (!ToolManagerHelper.IsToolChangeFromSMARTInk(xmlTool) && !String.IsNullOrEmpty(source) && source.ToLower() == "software" && !ToolManagerHelper.IsToolChangeFromNotebook(xmlTool)) //if its from software it could be an ipad/iphone
                    {
                        pointerTypes.Add(InputType.ToolContact);
                    }
                }
                else if (mode == "finger") //this goes an unknown tool and finger
                {
                    pointerTypes.Add(InputType.Finger);
                    //check if its a software tool but doesnt have meta data
                    if (!string.IsNullOrEmpty(source) && source.ToLower() == "software" && !ToolManagerHelper.IsToolChangeFromSMARTInk(xmlTool) && !ToolManagerHelper.IsToolChangeFromNotebook(xmlTool))
                    {
                        pointerTypes.Add(InputType.ToolContact);
                    }
                }
                else if (mode == "eraser")
                {
                    pointerTypes.Add(InputType.Eraser);
                }
            }
            else
            {

                //no meta data, try backup pointer types - AKA old method
                if (!string.IsNullOrEmpty(source) && source.ToLower() == "software")
                {
                    //anything from Charms
                    if (!ToolManagerHelper.IsToolChangeFromNotebook(xmlTool) && !ToolManagerHelper.IsToolChangeFromSMARTInk(xmlTool))
                    {
                        pointerTypes.Add(InputType.ToolContact);
                    }
                    pointerTypes.Add(InputType.Pen); //let's try pen for now...however could end up deactivating a active pen that is about to send a toolchange
                }
                else
                {
                    switch (tool.ToolType)
                    {
                        case ToolType.Erase:
                            pointerTypes.Add(InputType.Eraser);
                            break;
                        case ToolType.Pen:
                            pointerTypes.Add(InputType.Pen);
                            break;
                        case ToolType.Select:
                            pointerTypes.Add(InputType.Pen);
                            break;
                    }
                }
            }


            // A selection tool also claims tool contacts unless the source is "tool contact".
            // Adding it in that case would drop an active highlighter.
            if (tool.ToolType == ToolType.Select && !pointerTypes.Contains(InputType.ToolContact))
            {
                if (source == null || source != "tool contact")//if the source is 'tool contact' do nothing, otherwise your highlighter gets dropped
                {
                    pointerTypes.Add(InputType.ToolContact);
                }

            }

            // fire the event.
            if (PointerTypeChanged != null)
            {
                PointerTypeChanged(boardNum, iPointerId, tool, pointerTypes.ToArray());
            }
        }

      

        /// <summary>
        /// Event which is fired when LCM sends annotationf rom the software charms.
        /// </summary>
        /// <param name="bstrXMLAnnotation">The XML annotation.</param>
        private void SbsdkEvents_OnXMLAnnotation(string bstrXMLAnnotation)
        {
            //check if our target hwnd is set to anything
            if (_hWnd != IntPtr.Zero && Contact != null)
            {
                ///
                /// The conversion of the coordinates is done in the stroke class.
                /// 
                Stroke drawing = Stroke.FromXml(bstrXMLAnnotation);

                //if its an eraser make sure the stroke is not too long (causes mouse hook to crash)
                if (drawing.ToolType == SBSDKHelper.ToolType.Eraser)
                {
                    drawing.InterpolatePoints();
                }
                //just incase the proxy/SNE didnt tell us the board that sent the event
                SbsdkEvents_OnXMLToolChange(-8, bstrXMLAnnotation);

                /// Convert points from Screen co-ordinates to client co-ordinates. Because we will use these points
                ///  as co-ordinates within our window. We want these points to be relative to that window and not the 
                ///  entire screen.

                for (int index = 0; index < drawing.Points.Length; index++)
                {
                    System.Drawing.Point obtainedAnnotationPoint = new System.Drawing.Point((int)drawing.Points[index].X, (int)drawing.Points[index].Y);

                    // Points arrive in screen coordinates. They are made relative to the target
                    // window and then divided by the DPI factors.
                    NativeInterop.GetInstance(null).ScreenToClient(_hWnd, ref obtainedAnnotationPoint);

                    float scaledX = (float)(obtainedAnnotationPoint.X / DPIUtils.DPIX);
                    float scaledY = (float)(obtainedAnnotationPoint.Y / DPIUtils.DPIY);
                    //only send down on first point and up on last, otherwise we get inconsistent drawing behavior that is hard to interpert.
                    if (index == 0)
                    {
                        this.Contact(0, ContactType.SBCSDK_CONTACT_DOWN, -8, -8, scaledX, scaledY, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F);
                        // A stroke with fewer than 4 points gets an extra move right after the
                        // down, at the same position as the first point.
                        if (drawing.Points.Length < 4)
                        {
                            //for quick moves - sometimes don't have enough data to get accurate information from. Providing a move seems to mitigate that.
                            this.Contact(0, ContactType.SBCSDK_CONTACT_MOVE, -8, -8, scaledX, scaledY, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F);
                        }
                    }
                    // With a single point, index 0 is also the last index, so down, move and up
                    // are all sent at the same spot.
                    if (index == drawing.Points.Length - 1)
                    {
                        this.Contact(0, ContactType.SBCSDK_CONTACT_UP, -8, -8, scaledX, scaledY, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F);
                    }
                    if (index > 0 && index < drawing.Points.Length - 1)
                    {
                        this.Contact(0, ContactType.SBCSDK_CONTACT_MOVE, -8, -8, scaledX, scaledY, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F, 0.0F);
                    }
                }
            }
        }



        #endregion Event Handlers

        #region public methods
        public void ResetForDisplayChange()
        {
            DraveZo.Logger.Log(DraveZo.LogLevel.Trace, "PresentationSBSDKHelper:ResetForDisplayChange", "Resetting board info and scale factors");

            if (proxyClient != null  && _boardInfoInstance != null)
            {

                _boardInfoInstance.ResetBoardInfo();
                Rect targetWindowRect = proxyClient.GetWindowRectEx(_hWnd);

                // The setter is used here for the same reason as in Init, so stored tool changes
                // are replayed.
                AttachedBoardList = _boardInfoInstance.WindowLocation(RectHelpers.RectangleFromRect(targetWindowRect));

                bool bDPIAware = DPIUtils.IsWindowDPIAware(_hWnd);
                if (!bDPIAware)
                {
                    if (_isWin8_1 || _isWin10 || _isWin11)
                    {
                        SCALE s = proxyClient.GetDisplayDPIFactor(_hWnd);    // <-- this only wrks with win 8.1 or later.
                        // The factors are replaced and logged only when they differ, so repeated
                        // calls on an unchanged display log nothing.
                        if (s.scaleX != _scaleX || s.scaleY != _scaleY)
                        {
                            DraveZo.Logger.Log(DraveZo.LogLevel.Trace, "PresentationSBSDKHelper:ResetForDisplayChange", "Updating scale factors from ({0:F4},{1:F4}) to ({2:F4},{3:F4})", _scaleX, _scaleY, s.scaleX, s.scaleY);
                            _scaleX = s.scaleX;
                            _scaleY = s.scaleY;
                        }
                    }
                }
            }
        }
        public void UpdateAttachedBoardList()
        {
            //
            // See if the window is mvoing. and getting served by different sets of boards (e.g. two SMS setup)
            //
            Rect r = proxyClient == null ? new Rect() : proxyClient.GetWindowRectEx(_hWnd);

            RECT rect = new RECT();
            rect._Left = (int)r.Left;
            rect._Top = (int)r.Top;
            rect._Right = (int)r.Right;
            rect._Bottom = (int)r.Bottom;

            // Board membership is recomputed only when the window's edges move, since looking up
            // the window location asks the proxy.
            bool isWindowRectChanged = rect._Left != previousRect._Left || rect._Top != previousRect._Top
                    || rect._Bottom != previousRect._Bottom || rect._Right != previousRect._Right;
            if (proxyClient != null & isWindowRectChanged)
            {
                // Width and height use Math.Abs, so a rect whose edges come back swapped still
                // gives a non-negative size.
                AttachedBoardList = BoardInfo.GetInstance(proxyClient).WindowLocation(new System.Drawing.Rectangle(rect._Left, rect._Top, Math.Abs(rect._Left - rect._Right), Math.Abs(rect._Top - rect._Bottom)));
                foreach (int boundBoard in m_attachedBoardList)
                {
                    DraveZo.Logger.Log(DraveZo.LogLevel.Warning, "XmlAnnotWindowHandler:UpdateAttachedBoardList", "Board IDs are now: {0}", boundBoard);
                }
                // The previous rect is updated only after a lookup, so a move made while no client
                // exists is detected again once a client is present.
                previousRect._Left = rect._Left;
                previousRect._Top = rect._Top;
                previousRect._Bottom = rect._Bottom;
                previousRect._Right = rect._Right;
            }



            //
            // See if we need to adjust scale factors due to DPI aware issues.
            //
            bool bDPIAware = DPIUtils.IsWindowDPIAware(_hWnd);
            if (proxyClient != null && !bDPIAware)
            {
                if (_isWin8_1 || _isWin10 || _isWin11)
                {
                    SCALE s = proxyClient.GetDisplayDPIFactor(_hWnd);    // <-- this only wrks with win 8.1 or later.
                    if (s.scaleX != _scaleX || s.scaleY != _scaleY)
                    {
                        DraveZo.Logger.Log(DraveZo.LogLevel.Trace, "PresentationSBSDKHelper:UpdateAttachedBoardList", "Updating scale factors from ({0:F4},{1:F4}) to ({2:F4},{3:F4})", _scaleX, _scaleY, s.scaleX, s.scaleY);
                        _scaleX = s.scaleX;
                        _scaleY = s.scaleY;
                    }
                }
            }

        }


        #endregion public methods

        private void InitializeComponent()
        {
            this.Height = 0D;
            this.Left = -20000D;
            this.Name = "PresentationSBSDKHelper";
            this.Opacity = 0D;
            this.ShowInTaskbar = false;
            this.Title = "PresentationSBSDKHelper";
            this.Top = 0D;
            this.Width = 112D;
            this.WindowStyle = System.Windows.WindowStyle.None;

        }
    }



    #endregion public class PresentationSBSDKHelper
}

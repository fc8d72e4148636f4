using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using SBSDKComWrapperLib;
using DraveZo;

namespace ViewerSBSDKUtilities
{
    /// <summary>
    /// Bridges board SDK callbacks to start, move and end ink events in DPI-independent
    /// coordinates.
    /// </summary>
    public class SBSDKConnector
    {
        public event BoardStatusChangeHandler BoardStatusChanged = null;
        public event ToolChangeHandler SBToolChange = null;
        public event SBInkStartHandler SBContactStart = null;
        public event SBInkMoveHandler SBContactMove = null;
        public event SBInkEndHandler SBContactEnd = null;

        [DllImport("user32.dll")]
        public static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] string lpString);

        /// <summary>
        /// Pointer id given to remote annotation strokes so they do not share an ink instance with
        /// real contacts.
        /// </summary>
        public const int RemoteAnnotationPointerId = 10000;

        #region Data Members

        DraveZo.ToolType m_lastToolType = DraveZo.ToolType.stpePen;
        public DraveZo.ToolType LastToolType { get { return m_lastToolType; } }
        IntPtr m_hWndProcessData     = IntPtr.Zero;
        ISBSDKBaseClass2_3 sbSDK = null;
        _ISBSDKBaseClass2_3Events_Event sbSDKEvents = null;
        /// <summary>
        /// The SDK posts this registered message to the window; WndProc must see it to pump
        /// SBSDKProcessData.
        /// </summary>
        int sbSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");
        bool bIsWindowsXP = false;

        #endregion

        #region User32/Kernel32
        [DllImport("user32.dll")]
        static extern bool ScreenToClient(IntPtr hWnd, ref System.Drawing.Point lpPoint);
        #endregion

        #region Constructors / Initializers

        public SBSDKConnector(IntPtr hWndProcessData, IntPtr hWndAttachSBSDK)
        {
            bIsWindowsXP = Constants.IsWindowsXP();
            m_hWndProcessData = hWndProcessData;
        }

        public bool IsBoardConnected()
        {
            return (sbSDK != null && sbSDK.SBSDKIsABoardConnected());
        }
  
        public void SetSBSDKAttributes()
        {
            if (sbSDK != null)
            {
                try
                {
                    sbSDK.SBSDKSetSendXMLToolChanges(true);
                    sbSDK.SBSDKSendMultiPointContacts(true);
                    // Attaching with the data window means SDK events are only delivered after
                    // WndProc calls SBSDKProcessData.
                    sbSDK.SBSDKAttachWithMsgWnd(m_hWndProcessData.ToInt32(), true, m_hWndProcessData.ToInt32());
                    //Mouse Event
                    sbSDK.SBSDKSetSendMouseEvents(m_hWndProcessData.ToInt32(), _SBCSDK_MOUSE_EVENT_FLAG.SBSDK_MOUSE_EVENT_FLAG_NONE, -1);
                    //Gesture
                    sbSDK.SBSDKSendGestures(m_hWndProcessData.ToInt32(),
                        (bIsWindowsXP? _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_ZOOM_ROTATE : _SBCSDK_GESTURE_EVENT_FLAG.SBCSDK_GESTURE_EVENT_FLAG_ALL),
                        -1);
                }
                catch (Exception)
                { }
            }
        }

        public void ResetSBSDKAttributes()
        {
            if (sbSDK != null && m_hWndProcessData != IntPtr.Zero)
            {
                sbSDK.SBSDKDetach(m_hWndProcessData.ToInt32());
            }
        }

        public void HookupWndProc(IntPtr hWnd)
        {
            HwndSource source = HwndSource.FromHwnd(hWnd);
            if (source != null)
            {
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        /// <summary>
        /// Returns zero and never sets handled, so the message still reaches other hooks.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == sbSDKMessageID)
            {
                if (sbSDK != null)
                {
                    sbSDK.SBSDKProcessData();
                }
            }

            return IntPtr.Zero;
        }

        private void SBSDKEvents_OnBoardStatusChange()
        {
            if (BoardStatusChanged != null)
            {
                BoardStatusChanged();
            }
        }

        private void SBSDKEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            if (string.IsNullOrEmpty(bstrXMLTool))
                return;
            // Board 0 tool changes that come from Notebook or are marked automatic are dropped so
            // they do not override the user's tool.
            if (iBoardNumber == 0)
            {
                if (ToolManagerHelper.IsToolChangeFromNotebook(bstrXMLTool) || bstrXMLTool.Contains("auto=\"yes\""))
                    return;
            }
            if (SBToolChange != null)
            {
                int pointerId = ToolManagerHelper.GetPointerIDFromToolchange(bstrXMLTool);
                SBToolChange(iBoardNumber, pointerId, bstrXMLTool);
            }
        }

        void SBSDKEvents_OnMultiPointContact(int iCount)
        {
            // These variables are reused for every contact in the loop; each SDK call overwrites
            // them.
            _SBCSDK_CONTACT_STATE contactState = default(_SBCSDK_CONTACT_STATE);
            int CID = 0;
            int boardID = 0, PID = 0;
            float szApplicationBoundsX = 0f, szApplicationBoundsY = 0f, szX = 0f, szY = 0f, szMajorAxis = 0f, szMinorAxis = 0f, szOrientation = 0f, szRed = 0f, szBlue = 0f, szGreen = 0f;
            for (int count = 0; count < iCount; count++)//multiple devices are supported. Each device can have multiple multi-touch contacts.
            {
                sbSDK.SBSDKGetContactData(count, out CID, out contactState, out boardID, out PID, out szApplicationBoundsX, out szApplicationBoundsY, out szX, out szY, out szMajorAxis, out szMinorAxis, out szOrientation, out szRed, out szGreen, out szBlue);

                // SDK coordinates are device pixels; dividing by the DPI ratio gives WPF units,
                // e.g. 150 at ratio 1.5 becomes 100.
                Point pt = new Point(szApplicationBoundsX / DPIUtils.DPIX, szApplicationBoundsY / DPIUtils.DPIY);

                //PID is PointerID. Use this to manage ink instances. Get ink on contact down, add points on contact move, complete ink on contact up.
                if (contactState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_DOWN)
                {
                    if (SBContactStart != null)
                        SBContactStart(PID, pt);
                }
                else if (contactState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_MOVE)
                {
                    if (SBContactMove != null)
                        SBContactMove(PID, pt);
                }
                else if (contactState == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_UP)
                {
                    if (SBContactEnd != null)
                        SBContactEnd(PID, pt);
                }
            }
        }

        private void sbSDKEvents_OnXMLAnnotation(string bstrXMLAnnotation)
        {
            DraveZo.ToolType type = ToolManagerHelper.GetToolTypeFromXMLAnnotation(bstrXMLAnnotation);
            if (type == DraveZo.ToolType.stpeUnknown)
                return;

            List<Point> points = ToolManagerHelper.GetPointsFromXMLAnnotation(bstrXMLAnnotation, type);
            int iPointsCount = points.Count;
            if (iPointsCount > 0)
            {
                int boardId = 0;
                int PID = RemoteAnnotationPointerId;
                if (SBToolChange != null)
                {
                    SBToolChange(boardId, PID, bstrXMLAnnotation);
                }
                // A single point is doubled so it becomes a zero-length line and still yields
                // start and end events.
                if (iPointsCount == 1)
                {
                    points.Add(points[0]);
                    ++iPointsCount;
                }
                if (iPointsCount == 2)
                {
                    // Two-point annotations are expanded into interpolated points so the stroke
                    // has moves in between.
                    points = PopulateLine(points[0], points[1]);
                    iPointsCount = points.Count;
                }
                for (int i = 0; i < iPointsCount; ++i)
                {
                    System.Drawing.Point pt = new System.Drawing.Point((int)points[i].X, (int)points[i].Y);
                    // Annotation points arrive in screen coordinates and are converted to the data
                    // window's client space before DPI scaling.
                    ScreenToClient(m_hWndProcessData, ref pt);
                    Point convertedPoint = new Point(pt.X / DPIUtils.DPIX, pt.Y / DPIUtils.DPIY);

                    // The first point only starts the stroke; each later point moves, and the last
                    // one also ends it.
                    if (i == 0)
                    {
                        //start
                        if (SBContactStart != null)
                            SBContactStart(PID, convertedPoint);
                    }
                    else
                    {
                        //end
                        if (SBContactMove != null)
                            SBContactMove(PID, convertedPoint);

                        if (i == iPointsCount - 1)
                        {
                            if (SBContactEnd != null)
                                SBContactEnd(PID, convertedPoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the segment into evenly spaced points, about one every 10 pixels with at least
        /// 10, or 2 points when the length is 10 or less. For a 250 pixel line that is 25 points,
        /// roughly 10 pixels apart, ending exactly on the end point.
        /// </summary>
        private List<Point> PopulateLine(Point ptStart, Point ptEnd)
        {
            List<Point> points = new List<Point>();
            double dx = ptEnd.X - ptStart.X;
            double dy = ptEnd.Y - ptStart.Y;
            double dist = Math.Sqrt(dx * dx + dy * dy);
            int numPoints = dist > 10 ? Math.Max(10, (int)dist / 10) : 2;
            double dxStep = dx / (numPoints - 1);
            double dyStep = dy / (numPoints - 1);

            // The last point lands on the end point, and for equal points all entries equal the
            // start.
            for (int i = 0; i < numPoints; ++i)
            {
                points.Add(new Point(ptStart.X + i * dxStep, ptStart.Y + i * dyStep));
            }

            return points;
        }

        #endregion
    }
}

using System;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Windows.Media;

using DraveZo;
using System.Runtime.InteropServices;
using DraveZo.SBSDK;
using System.Drawing;
using SBSDKProxyCommon;

namespace SBSDKUtilities
{
    #region SBCSDKHelper public class

    /// <summary>
    /// Provides helper routines to interface with the Bi-directional SBSDK. This class is intended to be used
    /// by highlighter to provide client applications a framework to be quickly up and running with the SBSDK API.
    /// </summary>
    public partial class SBSDKHelper : Window
    {
        /// <summary>
        /// This is the wProductType value for a workstation build. IsWindowsXP uses it to tell a
        /// 5.2 workstation apart from a server.
        /// </summary>
        private const int VER_NT_WORKSTATION = 1;

        #region Class data members

        SBSDKProxyClient proxyClient;

        /// <summary>
        /// A static instance of the server.
        /// </summary>
        public static SBSDKHelper Instance;
        public enum ToolType
        {
            Selection = 0,
            Pen = 1,
            Eraser = 2,
            Highlighter = 3,
        }
        /// <summary>
        /// Information about the last tool type to be sent.
        /// </summary>
        private ToolType m_lastToolType;
        const string calligraphicXML = "class=\"calligraphicink\"";
        #endregion Class data members


        #region Public Methods

        /// <summary>
        /// Registers a window message.
        /// </summary>
        /// <param name="lpString">String to register i.e. pass SBSDK_NEW_MESSAGE.</param>
        /// <returns>A value representing the message id.</returns>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int RegisterWindowMessageA([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string lpString);

        /// <summary>
        /// The message id is registered by name when each instance is created. Windows returns the
        /// same id for the same name across processes.
        /// </summary>
        int SBSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");

        public event PointerTypeChangeHandler PointerTypeChanged;

        #endregion Public Methods

        #region Private data members

        /// <summary>
        /// Indexed markup for the no-tool, polyline and eraser tool changes, kept in that order.
        /// </summary>
        string[] toolXml = { "<no_tool />", "<polyline stroke-width=\"3\"/>", "<eraser_tool stroke-width=\"30\"/>" };
        #endregion Private data members


        #region Public Methods


        #region Private methods

        /// <summary>
        /// Event which is fired when the board sends a toolchange
        /// </summary>
        /// <param name="iBoardNumber">The board number.</param>
        /// <param name="bstrXMLTool">The XML tool string.</param>
        private void SbsdkEvents_OnXMLToolChange(int iBoardNumber, string bstrXMLTool)
        {
            // The pointer id is read before the null check. GetPointerIDFromToolchange returns -1
            // for empty input, so nothing fails on it.
            int pointerID = GetPointerIDFromToolchange(bstrXMLTool);
 
            if (!String.IsNullOrEmpty(bstrXMLTool))
            {

                // The branch is chosen by the element the XML starts with. XML that matches none
                // of these prefixes raises no event and leaves m_lastToolType unchanged.
                if (bstrXMLTool.StartsWith("<no_tool"))
                {
                    //on EQM we get a tool change <pen id '0'> after removing the pen (false positive).this filters that out.
                    //other pens tool change contain a tool contact 'down' event.
                    if (bstrXMLTool.Contains("tool contact") && pointerID != -1 && (pointerID & 0xFF) == 0)
                    {
                        return;
                    }

                    // The selection tool
                    m_lastToolType = ToolType.Selection;
                    if (PointerTypeChanged != null)
                    {
                        PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, System.Drawing.Color.Black, false);
                    }
                }
                else if (bstrXMLTool.StartsWith("<eraser"))
                {
                    // The eraser Tool
                    m_lastToolType = ToolType.Eraser;
                    if (PointerTypeChanged != null)
                    {
                        PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, System.Drawing.Color.Black, false);
                    }
                }
                else if (bstrXMLTool.StartsWith("<polyline"))
                {
                    //The pen tool and the Highlighter tool

                    if (IsToolHighLighter(bstrXMLTool))
                    {
                        m_lastToolType = ToolType.Highlighter;
                    }
                    else
                    {
                        m_lastToolType = ToolType.Pen;
                    }

                    if (PointerTypeChanged != null)
                    {

                        PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, GetPenColorFromToolChange(bstrXMLTool), false);
                    }

                }
                else if (bstrXMLTool.StartsWith("<g")) //<g id='sbe_laser_pointer '><use xlink:href='#SMART'/></g>
                {
                    m_lastToolType = ToolType.Pen;
                    if (PointerTypeChanged != null)
                    {
                        PointerTypeChanged(iBoardNumber, pointerID, m_lastToolType, System.Drawing.Color.Black, false);
                    }
                }
            }
        }

        #endregion Private methods
        #endregion Public Methods

        #region Construction / Destruction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SBSDKHelper()
        {
            // Required to initialize variables
            InitializeComponent();
            Instance = this;
            this.Closing += new System.ComponentModel.CancelEventHandler(SBSDKHelper_Closing);

        }

        void SBSDKHelper_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DisConnectProxy();
        }

        #endregion Construction / Destruction



        #region Public methods

        public SBSDKProxyClient ProxyClient
        {
            get
            {
                return proxyClient;
            }
        }

        /// <summary>
        /// The new thread is started in a single-threaded apartment, which COM and WPF objects
        /// created on it need. Nothing here joins the thread or keeps a reference to it.
        /// </summary>
        public static void StartSTAThread(ThreadStart del)
        {
            Thread th = new Thread(del);
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
        }

        public static void StartSTAThread(ParameterizedThreadStart  del, Object obj)
        {
            Thread th = new Thread(del);
            th.SetApartmentState(ApartmentState.STA);
            th.Start(obj);
        }
        /// <summary>
        /// Initializes the SBSDKHelper Class and the SBSDKProxy control.
        /// </summary>
        public bool Init()
        {
            //
            // need to call BoardInfo.GetInstance Before we've hooked up the events
            //
            InitializeSBSDKProxyClient();
            if (proxyClient != null)
            {
                // The BoardInfo singleton is created with this client before any events are hooked
                // up. Init returns false only when no client could be made.
                BoardInfo.GetInstance(proxyClient);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A failed proxy call, including a null client, is reported as no attached board.
        /// </summary>
        public bool HasAttachedBoard()
        {
            try
            {
                return proxyClient.HasAttachedBoard();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void RefreshBoardList()
        {
            BoardInfo.GetInstance(proxyClient).ResetBoardInfo();
        }

        /// <summary>
        /// Disconnect the Proxy thruogh the SBSDK API.
        /// </summary>
        public void DisConnectProxy()
        {
            if (proxyClient != null)
            {
                proxyClient.Disconnect();
            }
        }

        public static bool IsToolHighLighter(string toolChangeXML)
        {
            bool result = false;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return result;
            }

            // The fragment is wrapped under a synthetic root so that XML with several top-level
            // elements, such as a polyline plus meta, can be parsed and searched by XPath.
            // Malformed XML throws XmlException to the caller.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment documentfragmentel = xmlDoc.CreateDocumentFragment();
            documentfragmentel.InnerXml = toolChangeXML;
            xmlDoc.DocumentElement.AppendChild(documentfragmentel);

            XmlNode polyline_Node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
            if (polyline_Node != null)
            {
                XmlAttribute hilighter_Attr = polyline_Node.Attributes.GetNamedItem("hilighter") as XmlAttribute;
                if (hilighter_Attr != null)
                {
                    string value = hilighter_Attr.Value;
                    int iValue = 0;
                    if (int.TryParse(value, out iValue))
                    {
                        // Only the integer 1 means highlighter. A missing, non-numeric or other
                        // value means it is not.
                        result = (iValue == 1 );
                    }
                }                
            }
            return result;
        }

        public static System.Drawing.Color GetPenColorFromToolChange(string toolChangeXML)
        {
            System.Drawing.Color result = System.Drawing.Color.Black;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return result;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment documentfragmentel = xmlDoc.CreateDocumentFragment();
            documentfragmentel.InnerXml = toolChangeXML;
            xmlDoc.DocumentElement.AppendChild(documentfragmentel);

            XmlNode polyline_Node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
            if (polyline_Node != null)
            {
                XmlAttribute stroke_Attr = polyline_Node.Attributes.GetNamedItem("stroke") as XmlAttribute;
                if (stroke_Attr != null)
                {
                    // FromHtml accepts hex values and named colors. An unrecognized value throws
                    // instead of falling back to black.
                    result = System.Drawing.ColorTranslator.FromHtml(stroke_Attr.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// A polyline with no sibling meta element counts as a hardware pen. A polyline alone is
        /// true, and a polyline with meta is false.
        /// </summary>
        public static bool IsHardwarePenToolChange(string toolChangeXML)
        {
            bool result = false;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment documentfragmentel = xmlDoc.CreateDocumentFragment();
            documentfragmentel.InnerXml = toolChangeXML;
            xmlDoc.DocumentElement.AppendChild(documentfragmentel);

            XmlNode polyline_Node = xmlDoc.SelectSingleNode("/SMARTToolChange/polyline");
            if (polyline_Node != null)
            {
                XmlNode meta_Node = xmlDoc.SelectSingleNode("/SMARTToolChange/meta");
                if (meta_Node == null)
                {
                    result = true;
                }
            }
            return result;
        }

        private struct OSVERSIONINFOEX
        {

            public int dwOSVersionInfoSize;

            public int dwMajorVersion;

            public int dwMinorVersion;

            public int dwBuildNumber;

            public int dwPlatformId;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            public short wServicePackMajor;

            public short wServicePackMinor;

            public short wSuiteMask;

            public byte wProductType;

            public byte wReserved;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        public static bool IsWindowsXP()
        {
            OperatingSystem os = System.Environment.OSVersion;
            // Version 5.1 is matched first. Otherwise GetVersionEx is needed to tell a 5.2
            // workstation apart by its product type, which the managed OSVersion does not expose.
            bool result = (os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor == 1);
            if (!result)
            {
                OSVERSIONINFOEX versionEx = new OSVERSIONINFOEX();

                // GetVersionEx needs the struct's size set before the call, so it knows which
                // layout to fill in.
                versionEx.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                if (GetVersionEx(ref versionEx) == true)
                {
                    result = ((os.Version.Major == 5) && (os.Version.Minor==2) && (versionEx.wProductType == VER_NT_WORKSTATION));
                }
            }
            return result;
        }


        public static int GetPointerIDFromToolchange(string toolChangeXML)
        {
            int result = -1;

            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return result;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment documentfragmentel = xmlDoc.CreateDocumentFragment();
            documentfragmentel.InnerXml =toolChangeXML;
            xmlDoc.DocumentElement.AppendChild(documentfragmentel);

            XmlNode meta_node = xmlDoc.SelectSingleNode("/SMARTToolChange/tool_meta_data");
            if (meta_node != null)
            {
                XmlAttribute pointer_id_Attr = meta_node.Attributes.GetNamedItem("pointer_id") as XmlAttribute;
                if (pointer_id_Attr != null)
                {
                   // A pointer_id that is missing or not numeric gives -1. Callers treat -1 as "no
                   // pointer id".
                   if (!int.TryParse(pointer_id_Attr.Value, out result))
                   {
                       result = -1;
                   }
                }
            }
            return result;
        }


        /// <summary>
        /// Sets the current tool with the specified tool and color.
        /// NOTE: The controls / methods get the active tool, its used to set the color within the tool as soon as its read by LCM.
        /// </summary>
        /// <param name="inputType">The input type the tool applies to.</param>
        /// <param name="tool">A 'ToolType' value representing the type of tool.</param>
        /// <param name="color">A Color value representing the desired color of the tool</param>
        /// <param name="width">The width of the tool.</param>
        /// <param name="isHighlighter">true if the tool is a highlighter.</param>

        public void SetSBSDKTool(InputType inputType, ToolType tool, System.Drawing.Color color, int width = 0, bool isHighlighter = false)
        {
            if (proxyClient != null)
            {
                // Any input type other than Finger or Pen applies the tool to all touch input.
                TouchInputType touchInputType = TouchInputType.ALL;
                if (inputType == InputType.Finger)
                {
                    touchInputType = TouchInputType.FINGER;
                }
                else if (inputType == InputType.Pen)
                {
                    touchInputType = TouchInputType.PEN;
                }
               
                // Pen and highlighter are both sent as PEN; isHighlighter tells them apart.
                SBSDKToolType toolType = SBSDKToolType.PEN;
                if (tool == ToolType.Eraser)
                {
                    toolType = SBSDKToolType.ERASER;
                }
                else if (tool == ToolType.Selection)
                {
                    toolType = SBSDKToolType.SELECTION;
                }
                proxyClient.SetSBSDKTool(touchInputType, toolType, color,width,isHighlighter);
            }
        }

        /// <summary>
        /// Gets the bounding rectangle of the window (helper method).
        /// </summary>
        /// <param name="hWnd">A target window handle.</param>
        /// <returns></returns>
        public Rect GetWindowRectEx(IntPtr hWnd)
        {
            if (proxyClient == null)
            {
                return Rect.Empty;
            }

            return proxyClient.GetWindowRectEx(hWnd);

        }

        #endregion Public methods


        private void InitializeComponent()
        {
            this.Height = 100D;
            this.Left = -10000D;
            this.Name = "SBSDKHelper";
            this.Opacity = 0D;
            this.Title = "SBSDKHelper";
            this.Top = -10000D;
            this.Width = 100D;
        }



    }
    #endregion SBCSDKHelper public class


    internal class SBSDKAction
    {
        String _toolChangeXML = null;
        DraveZo.InkPoint _inkPoint;
        int _contactId;
        int _boardId;
        bool _bForceToolChange;
        ContactType _contactType;

        ActionType _actionType;

        public SBSDKAction(int boardId, String toolChangeXml, int contactId = -1, bool bForceToolChange = false)
        {
            _boardId = boardId;
            _actionType = ActionType.ToolChange;
            _toolChangeXML = toolChangeXml;
            _bForceToolChange = bForceToolChange;
            // When no contact id is given, _contactId keeps its default of 0, not -1.
            if (contactId != -1)
            {
                _contactId = contactId;
            }
        }

        /// <summary>
        /// A contact action has no board id or tool XML. Those stay at 0 and null.
        /// </summary>
        public SBSDKAction(ContactType contactType, int contactId, System.Windows.Point ptContact)
        {
            _contactId = contactId;
            _contactType = contactType;
            _actionType = ActionType.Contact;
            System.Windows.Point p = new System.Windows.Point(ptContact.X, ptContact.Y);
            _inkPoint = new DraveZo.InkPoint(p);

        }

        public String ToolXml
        {
            get { return _toolChangeXML; }
        }

        public ActionType ActionType
        {
            get { return _actionType; }
        }

        public ContactType ContactType
        {
            get { return _contactType; }
        }

        public System.Drawing.Point Point
        {
            get
            {
                // This reads _inkPoint, which only the contact constructor sets. The cast
                // truncates the ink point's coordinates.
                return new System.Drawing.Point((int)_inkPoint.PointData.X, (int)_inkPoint.PointData.Y);
            }
        }

        public DraveZo.InkPoint InkPoint
        {
            get { return _inkPoint; }
        }

        public int ContactId
        {
            get { return _contactId; }
        }

        public int BoardId
        {
            get { return _boardId; }
        }

        public bool ForceToolChange
        {
            get { return _bForceToolChange; }

        }
    }
}

using System.Collections.Generic;
using System.Windows.Media;
using DraveZo;
using DraleRix.Events;
using SBSDKComWrapperLib;

namespace DraleRix
{
    /// <summary>
    /// Keeps the tool each pointer holds, from the driver's tool changes, and tells pens lifted
    /// from and put back into a pen tray.
    /// </summary>
    public class ToolManager
    {
        private static ToolManager _instance;

        private readonly SBSDKInstance _sbsdk;
        private readonly BoardInfo _boardInfo;
        private readonly Dictionary<int, InkTool> _tools = new Dictionary<int, InkTool>();
        private readonly Dictionary<int, InkTool> _penTools = new Dictionary<int, InkTool>();
        private readonly HashSet<int> _penOutOfTray = new HashSet<int>();
        private string _replacedStroke;

        public event ToolChangedExHandler OnToolChange;
        public event ToolChangedExHandler OnPenToolChange;
        public event PenTrayEventHandler OnPenTrayEvent;

        private ToolManager(SBSDKInstance sbsdk, BoardInfo boardInfo)
        {
            _sbsdk = sbsdk;
            _boardInfo = boardInfo;
            _sbsdk.ToolChange += sbsdk_ToolChange;
        }

        public static void Init(SBSDKInstance sbsdk, BoardInfo boardInfo)
        {
            if (sbsdk == null)
                return;
            Reset();
            _instance = new ToolManager(sbsdk, boardInfo);
        }

        public static ToolManager GetInstance()
        {
            return _instance;
        }

        public static void Reset()
        {
            if (_instance != null)
                _instance._sbsdk.ToolChange -= _instance.sbsdk_ToolChange;
            _instance = null;
        }

        /// <summary>
        /// The tool came from software (an app or the driver's tools), not from board hardware.
        /// </summary>
        public static bool FromSoftware(InkTool tool)
        {
            string source = tool == null ? null : ToolManagerHelper.GetToolMetaDataSource(tool.CreationXML);
            return !string.IsNullOrEmpty(source) && source.ToLowerInvariant() == "software";
        }

        /// <summary>
        /// The tool was sent by this program.
        /// </summary>
        public static bool FromSMARTInk(InkTool tool)
        {
            return tool != null && ToolManagerHelper.IsToolChangeFromSMARTInk(tool.CreationXML);
        }

        /// <summary>
        /// Pointers of no board contact (the mouse -5, none 0 or -1) share one tool: the last one
        /// given for any of them, e.g. a pen the toolbar sent. A pointer with no tool of its own
        /// (a stylus or touch that Windows reports) draws with that one too.
        /// </summary>
        private static int ToolKey(int pointerId)
        {
            return pointerId > 0 ? pointerId : 0;
        }

        public InkTool GetTool(int pointerId)
        {
            lock (_tools)
            {
                InkTool tool;
                return _tools.TryGetValue(ToolKey(pointerId), out tool) || _tools.TryGetValue(0, out tool) ? tool : null;
            }
        }

        /// <summary>
        /// The tool of the pen last lifted under this pointer, kept after the pen goes back.
        /// </summary>
        public InkTool GetPenTool(int pointerId)
        {
            lock (_tools)
            {
                InkTool tool;
                return _penTools.TryGetValue(pointerId, out tool) ? tool : null;
            }
        }

        public bool PenOutOfTray(int pointerId)
        {
            lock (_tools)
                return _penOutOfTray.Contains(pointerId);
        }

        /// <summary>
        /// Pen tools that arrive from now on take this colour.
        /// </summary>
        public void SetReplacedColor(Color c)
        {
            _replacedStroke = string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }

        private static string ReplaceColor(string xmlTool, string stroke)
        {
            var polyline = XmlAnnotHelper.LoadToolChange(xmlTool).SelectSingleNode("/SMARTToolChange/polyline") as System.Xml.XmlElement;
            if (polyline == null)
                return xmlTool;
            polyline.SetAttribute("stroke", stroke);
            return polyline.OwnerDocument.DocumentElement.InnerXml;
        }

        private void sbsdk_ToolChange(object sender, ToolChangedEventArgs e)
        {
            string xmlTool = e.XmlTool;
            if (_replacedStroke != null && e.ToolType == ToolType.stpePen)
                xmlTool = ReplaceColor(xmlTool, _replacedStroke);
            InkTool tool = InkTool.FromXML(xmlTool);

            bool fromSoftware = FromSoftware(tool);
            bool fromSMARTInk = FromSMARTInk(tool);
            var midStream = XmlAnnotHelper.LoadToolChange(xmlTool).SelectSingleNode("/SMARTToolChange/tool_meta_data/@mid_stream");
            bool isContactToolChange = midStream != null && midStream.Value == "true";
            lock (_tools)
                _tools[ToolKey(e.PointerId)] = tool;
            OnToolChange?.Invoke(this, new ToolChangedExEventArgs(e.BoardId, e.PointerId, tool, fromSoftware, fromSMARTInk, isContactToolChange));

            // Only the board's hardware speaks for its pen tray.
            if (fromSoftware || fromSMARTInk || e.PointerId < 0)
                return;
            bool outOfTray = _sbsdk.GetPenTrayTool(e.PointerId) != _SBCSDK_PEN_TRAY_TOOL.SBCSDK_PEN_TRAY_TOOL_NONE;
            bool wasOut;
            lock (_tools)
            {
                wasOut = _penOutOfTray.Contains(e.PointerId);
                if (outOfTray)
                {
                    _penOutOfTray.Add(e.PointerId);
                    _penTools[e.PointerId] = tool;
                }
                else
                {
                    _penOutOfTray.Remove(e.PointerId);
                }
            }
            if (outOfTray)
                OnPenToolChange?.Invoke(this, new ToolChangedExEventArgs(e.BoardId, e.PointerId, tool, false, false, isContactToolChange));
            if (outOfTray == wasOut)
                return;
            if (_boardInfo != null)
                _boardInfo.SetPenUp(e.BoardId, e.PointerId, outOfTray);
            var command = outOfTray ? PenTrayEventArgs.TBCommand.COMMAND_PEN_UP : PenTrayEventArgs.TBCommand.COMMAND_PEN_DOWN;
            // A pen put back reports ToolStart; the tray gives no position, so the toolbar goes to the centre (-1).
            OnPenTrayEvent?.Invoke(this, new PenTrayEventArgs(e.BoardId, e.PointerId, outOfTray ? tool.ToolType : ToolType.ToolStart, command, outOfTray, -1, _sbsdk.GetPenHWColorFromPointerId(e.PointerId), isContactToolChange));
        }
    }
}

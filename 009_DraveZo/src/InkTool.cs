using System;
using System.Xml;

namespace DraveZo
{
    /// <summary>
    /// A tool as described by a tool change or annotation XML fragment: the tool element first,
    /// then optional meta elements, e.g. &lt;polyline stroke="#000000" stroke-width="3"/&gt;.
    /// </summary>
    public class InkTool
    {
        public ToolType ToolType { get; protected set; }

        public PenTypes PenType { get; set; }

        /// <summary>
        /// When the tool was made; a copy keeps it.
        /// </summary>
        public DateTime CreationTimestamp { get; protected set; } = DateTime.Now;

        public InkTool Clone()
        {
            return (InkTool)MemberwiseClone();
        }

        /// <summary>
        /// A tool made from its properties: a pen or highlighter of that colour and width (0 keeps
        /// the default width), an eraser, or else the selection tool.
        /// </summary>
        public static InkTool FromProperties(ToolType toolType, int width, System.Windows.Media.Color color, bool calligraphic)
        {
            PolylineInkTool pen;
            switch (toolType)
            {
                case ToolType.Pen:
                    pen = new PolylineInkTool(color, width > 0 ? width : 3, calligraphic);
                    return pen;
                case ToolType.Highlighter:
                    pen = PolylineInkTool.CreateHighlighterForColor(color);
                    if (width > 0)
                        pen.PenWidth = width;
                    return pen;
                case ToolType.Erase:
                    return new EraserInkTool();
                default:
                    return new SelectionTool();
            }
        }

        /// <summary>
        /// True for a tool that puts something on the page (pens, creative pens, stamps), false for
        /// select and erase.
        /// </summary>
        public bool IsCreationTool()
        {
            return ToolType == ToolType.Pen || ToolType == ToolType.Highlighter || ToolType == ToolType.CreativePen
                || ToolType == ToolType.Custom || ToolType == ToolType.Stamp;
        }

        /// <summary>
        /// The XML the tool was read from.
        /// </summary>
        public string CreationXML { get; protected set; }

        /// <summary>
        /// The first element names the tool: "polyline" is a pen, an element named like a ToolType
        /// member is that tool, anything else (or text that is no XML) is stpeUnknown.
        /// </summary>
        public static InkTool FromXML(string xml)
        {
            InkTool tool = new InkTool();
            tool.CreationXML = xml;
            XmlElement element = ToolManagerHelper.ToolElement(xml);
            if (element != null)
            {
                ToolType type;
                if (element.LocalName == "polyline")
                    tool.ToolType = ToolType.stpePen;
                else if (Enum.TryParse(element.LocalName, true, out type))
                    tool.ToolType = type;
            }
            return tool;
        }
    }
}

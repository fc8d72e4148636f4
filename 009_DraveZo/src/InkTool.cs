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

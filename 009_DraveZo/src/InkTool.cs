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
        public string CreationXML { get; set; }

        /// <summary>
        /// The first element names the tool: a tool class's element gives that class (see
        /// InkToolXml); else "polyline" is a pen, an element named like a ToolType member is that
        /// tool, anything else (or text that is no XML) is stpeUnknown.
        /// </summary>
        public static InkTool FromXML(string xml)
        {
            XmlElement element = ToolManagerHelper.ToolElement(xml);
            InkTool tool = (element != null ? InkToolXml.Read(element) : null) ?? new InkTool();
            tool.CreationXML = xml;
            if (element != null && tool.GetType() == typeof(InkTool))
            {
                ToolType type;
                if (element.LocalName == "polyline")
                    tool.ToolType = ToolType.stpePen;
                else if (Enum.TryParse(element.LocalName, true, out type))
                    tool.ToolType = type;
            }
            return tool;
        }

        /// <summary>
        /// A pen property a pen panel can change. Each property has several names in the callers;
        /// the names of one property are equal.
        /// </summary>
        public enum Property
        {
            Color,
            COLORED = Color,
            kPrp_StrokeColour = Color,
            Width,
            PenWidth = Width,
            PRESSURE_WIDTH = Width,
            PropLineWidth = Width,
            LineStyle,
            DashArray = LineStyle,
            DIMENSIONAL = LineStyle,
            PropLineStyle = LineStyle,
            LineEndings,
            LineEnd = LineEndings,
            LINE_ENDINGS = LineEndings,
            MarkerStyle = LineEndings,
            PropLineEnds = LineEndings,
            Opacity,
            OPACITY = Opacity,
            kPrp_Opacity = Opacity,
            PropOpacity = Opacity,
            Fade,
            kPrp_Fade = Fade
        }

        private string _mode;

        /// <summary>
        /// The contact kind the tool is for ("pen", "finger", "eraser"): the tool_meta_data mode
        /// of its XML unless set.
        /// </summary>
        public string Mode
        {
            get { return _mode ?? ToolManagerHelper.GetToolMetaDataMode(CreationXML); }
            set { _mode = value; }
        }

        /// <summary>The name the ink is attributed to (tool_meta_data attribution), null if none.</summary>
        public string AttributionTag
        {
            get
            {
                string tag = ToolManagerHelper.GetToolMetaDataAttribute(CreationXML, "attribution");
                return string.IsNullOrEmpty(tag) ? null : tag;
            }
        }

        /// <summary>A board tool object (tool_meta_data source "toolcontact") set the tool.</summary>
        public bool FromToolContact()
        {
            return string.Equals(ToolManagerHelper.GetToolMetaDataSource(CreationXML), "toolcontact", StringComparison.OrdinalIgnoreCase);
        }

        public virtual bool SupportsProperty(Property property)
        {
            return false;
        }

        /// <summary>The tool as tool change XML: the XML it was read from, else its bare element.</summary>
        public virtual string ToXML()
        {
            return CreationXML ?? "<" + ToolType.ToString().ToLowerInvariant() + " />";
        }

        /// <summary>
        /// Key of the tool's images in the toolbar resources, by pen type: "pen", "calligraphic",
        /// "fancypen", "presentation", "highlighter", "textpen", "crayon", "paintbrush", "shape".
        /// </summary>
        public virtual string GetResourceKey()
        {
            switch (PenType)
            {
                case PenTypes.Calligraphic: return "calligraphic";
                case PenTypes.Creative: return "fancypen";
                case PenTypes.Magic: return "presentation";
                case PenTypes.Highlighter: return "highlighter";
                case PenTypes.TextPen: return "textpen";
                case PenTypes.Crayon:
                case PenTypes.Brush1: return "crayon";
                case PenTypes.Paintbrush:
                case PenTypes.Paintbrush1: return "paintbrush";
                case PenTypes.ShapeRecognition: return "shape";
                default: return "pen";
            }
        }

        /// <summary>The pen type's name; shortLabel gives the short form where there is one.</summary>
        public string GetToolLabel(bool shortLabel)
        {
            switch (PenType)
            {
                case PenTypes.Calligraphic: return StringConstants.STR_CALLIGRAPHIC_PEN;
                case PenTypes.Creative: return StringConstants.STR_CREATIVE_PEN;
                case PenTypes.Magic: return StringConstants.STR_MAGIC_PEN;
                case PenTypes.Highlighter: return StringConstants.STR_HIGHLIGHTER;
                case PenTypes.TextPen: return StringConstants.STR_TEXT_PEN;
                case PenTypes.Crayon:
                case PenTypes.Brush1: return StringConstants.STR_CRAYON;
                case PenTypes.Paintbrush:
                case PenTypes.Paintbrush1: return StringConstants.STR_PAINT_BRUSH;
                case PenTypes.ShapeRecognition: return shortLabel ? StringConstants.STR_SHORT_SHAPE_PEN : StringConstants.STR_SHAPE_PEN;
                default: return StringConstants.STR_PEN;
            }
        }

        /// <summary>Same kind of tool: tool type and pen type.</summary>
        public bool MatchesClass(InkTool tool)
        {
            return tool != null && tool.ToolType == ToolType && tool.PenType == PenType;
        }

        /// <summary>Same kind of tool in the same colour.</summary>
        public virtual bool MatchesBasic(InkTool tool)
        {
            return MatchesClass(tool);
        }

        /// <summary>The same tool: same tool change XML.</summary>
        public bool MatchesExact(InkTool tool)
        {
            return tool != null && tool.ToXML() == ToXML();
        }
    }
}

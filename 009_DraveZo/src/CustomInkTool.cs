using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// A pen drawn with a pattern: creative pens, crayons and paintbrushes; also the base of the
    /// stamp tool.
    /// </summary>
    public class CustomInkTool : InkTool
    {
        public CustomInkTool()
        {
            ToolType = ToolType.Custom;
            PenWidth = 10;
        }

        /// <summary>
        /// A creative pen of the given look.
        /// </summary>
        public CustomInkTool(CreativePens.StandardCreativePenTypes creativeType, Color color, double penWidth)
        {
            ToolType = ToolType.CreativePen;
            PenType = PenTypes.Creative;
            CreativeType = creativeType;
            Color = color;
            PenWidth = penWidth;
        }

        public Color Color { get; set; }
        public Color SecondaryPenColor { get; set; }
        public double PenWidth { get; set; }
        public CreativePens.StandardCreativePenTypes CreativeType { get; set; }

        /// <summary>
        /// The fill of a creative pen's stroke; a brush of the pen colour when none is set.
        /// </summary>
        public Brush PatternBrush { get; set; }

        public bool IsCreativePen { get { return PenType == PenTypes.Creative; } }
        public bool IsCrayon { get { return PenType == PenTypes.Crayon || PenType == PenTypes.Brush1; } }
        public bool IsPaintbrush { get { return PenType == PenTypes.Paintbrush || PenType == PenTypes.Paintbrush1; } }

        public bool IsCreativeType(CreativePens.StandardCreativePenTypes type)
        {
            return IsCreativePen && CreativeType == type;
        }

        public Brush GetBrushForCreativePen()
        {
            return PatternBrush ?? new SolidColorBrush(Color);
        }

        /// <summary>
        /// The tool that draws this one's ink: itself for a pen the ink layer can draw as it is,
        /// else (or when only a trace is wanted) a plain pen of the same colour and width.
        /// </summary>
        public InkTool GetRenderableTool(bool traceOnly)
        {
            if (!traceOnly && (IsCreativePen || IsCrayon || IsPaintbrush))
                return this;
            return new PolylineInkTool(Color, (int)PenWidth);
        }

        /// <summary>The green of the crayon and paintbrush palette.</summary>
        public static readonly Color FancyGreen = Color.FromRgb(0x00, 0xB0, 0x50);

        private string _resourceKey;

        /// <summary>The image file of a pen made from a picture; null for the others.</summary>
        public string FilePath { get; set; }

        /// <summary>Any pen drawn with a pattern: creative pen, crayon or paintbrush.</summary>
        public bool IsFancyPen { get { return IsCreativePen || IsCrayon || IsPaintbrush; } }

        /// <summary>Replaces the resource key the pen type gives; null or empty goes back to it.</summary>
        public void SetResourceKey(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        public override string GetResourceKey()
        {
            return string.IsNullOrEmpty(_resourceKey) ? base.GetResourceKey() : _resourceKey;
        }

        /// <summary>Both are creative pens of the same look and colour.</summary>
        public bool MatchesCreative(InkTool tool)
        {
            CustomInkTool other = tool as CustomInkTool;
            return other != null && IsCreativePen && other.IsCreativePen && other.CreativeType == CreativeType
                && other.Color == Color && other.FilePath == FilePath;
        }

        public override bool MatchesBasic(InkTool tool)
        {
            CustomInkTool other = tool as CustomInkTool;
            return MatchesClass(tool) && other != null && other.Color == Color && other.CreativeType == CreativeType;
        }

        /// <summary>Crayons and paintbrushes take a colour; every pattern pen takes a width.</summary>
        public override bool SupportsProperty(Property property)
        {
            if (property == Property.Color)
                return IsCrayon || IsPaintbrush;
            return property == Property.Width;
        }

        /// <summary>
        /// A creative pen drawing the picture in the image file, or null when the file gives no
        /// picture.
        /// </summary>
        public static CustomInkTool CreateFromFilePath(string filePath)
        {
            ImageSource image = StampInkTool.LoadImage(filePath);
            if (image == null)
                return null;
            CustomInkTool tool = new CustomInkTool(CreativePens.StandardCreativePenTypes.Tiled, Colors.Black, 10);
            tool.PatternBrush = new ImageBrush(image);
            tool.FilePath = filePath;
            return tool;
        }

        /// <summary>
        /// The pen as a custom element, e.g. &lt;custom pentype="Creative" creative="Tiled"
        /// stroke="#000000" stroke-width="10" src="C:\pen.png" /&gt;.
        /// </summary>
        public override string ToXML()
        {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                "<custom pentype=\"{0}\" creative=\"{1}\" stroke=\"{2}\" stroke-width=\"{3}\"",
                PenType, CreativeType, DisplayUtils.ToSimpleString(Color), PenWidth);
            if (!string.IsNullOrEmpty(FilePath))
                xml.AppendFormat(" src=\"{0}\"", System.Security.SecurityElement.Escape(FilePath));
            xml.Append(" />");
            return xml.ToString();
        }
    }
}

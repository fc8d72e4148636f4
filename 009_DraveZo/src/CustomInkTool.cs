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
    }
}

using System.Collections.Generic;
using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// A pen that draws a polyline: plain, calligraphic, dashed, with line-end markers, fading
    /// (magic) or as a highlighter.
    /// </summary>
    public class PolylineInkTool : InkTool
    {
        public static readonly Color Red = Color.FromRgb(0xFF, 0x00, 0x00);
        public static readonly Color Blue = Color.FromRgb(0x00, 0x00, 0xFF);
        public static readonly Color Green = Color.FromRgb(0x00, 0x80, 0x00);
        public static readonly Color Black = Color.FromRgb(0x00, 0x00, 0x00);

        private const int HighlighterWidth = 20;
        private const double HighlighterOpacity = 0.5;
        private const double DefaultFadeTime = 6.0;

        public PolylineInkTool()
            : this(Black, 3)
        {
        }

        /// <summary>
        /// fadeEnabled makes a magic pen, whose ink fades after FadeTime seconds.
        /// </summary>
        public PolylineInkTool(Color color, int width, bool calligraphic = false, bool fadeEnabled = false)
        {
            ToolType = ToolType.Pen;
            PenColor = color;
            PenWidth = width;
            CalligraphicInk = calligraphic;
            FadeEnabled = fadeEnabled;
            FadeTime = DefaultFadeTime;
            Opacity = 1.0;
            PenType = fadeEnabled ? PenTypes.Magic : (calligraphic ? PenTypes.Calligraphic : PenTypes.Pen);
        }

        public static PolylineInkTool CreateHighlighterForColor(Color color)
        {
            PolylineInkTool tool = new PolylineInkTool(color, HighlighterWidth);
            tool.ToolType = ToolType.Highlighter;
            tool.PenType = PenTypes.Highlighter;
            tool.Opacity = HighlighterOpacity;
            return tool;
        }

        public Color PenColor { get; set; }
        public int PenWidth { get; set; }
        public bool CalligraphicInk { get; set; }

        /// <summary>
        /// Dash and gap lengths in pen widths; null draws a solid line.
        /// </summary>
        public List<double> DashArray { get; set; }
        public double Opacity { get; set; }

        /// <summary>
        /// Marker names at the line's start and end, e.g. "arrow"; null or empty for none.
        /// </summary>
        public string MarkerStart { get; set; }
        public string MarkerEnd { get; set; }
        public bool FadeEnabled { get; set; }

        /// <summary>
        /// Seconds before magic ink fades.
        /// </summary>
        public double FadeTime { get; set; }

        public bool IsHighlighter { get { return ToolType == ToolType.Highlighter; } }
        public bool IsMagicPen { get { return FadeEnabled; } }
        public bool IsEditingPen { get { return PenType == PenTypes.TextPen; } }
        public bool IsShapeRecognitionPen { get { return PenType == PenTypes.ShapeRecognition; } }

        public bool IsPlainPen()
        {
            return ToolType == ToolType.Pen && PenType == PenTypes.Pen && !FadeEnabled && !CalligraphicInk;
        }

        /// <summary>
        /// True when both are null or hold the same values in the same order.
        /// </summary>
        public static bool CompareDashArray(List<double> a, List<double> b)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        public static readonly Color HighlighterYellow = Color.FromRgb(0xFF, 0xFF, 0x00);
        public static readonly Color HighlighterGreen = Color.FromRgb(0x00, 0xFF, 0x00);
        public static readonly Color HighlighterMagenta = Color.FromRgb(0xFF, 0x00, 0xFF);
        public static readonly Color HighlighterCyan = Color.FromRgb(0x00, 0xFF, 0xFF);

        /// <summary>The default pen: black, 3 wide, calligraphic when asked; its XML is set.</summary>
        public static PolylineInkTool GetDefault(bool calligraphic)
        {
            PolylineInkTool tool = new PolylineInkTool(Black, 3, calligraphic);
            tool.CreationXML = tool.ToXML();
            return tool;
        }

        public override bool SupportsProperty(Property property)
        {
            switch (property)
            {
                case Property.LineStyle:
                case Property.LineEndings:
                    return !IsHighlighter;
                case Property.Fade:
                    return IsMagicPen;
                default:
                    return true;
            }
        }

        /// <summary>Same kind of pen in the same colour.</summary>
        public override bool MatchesBasic(InkTool tool)
        {
            return MatchesClass(tool) && (tool as PolylineInkTool) != null && ((PolylineInkTool)tool).PenColor == PenColor;
        }

        /// <summary>
        /// The pen as a polyline element, e.g. &lt;polyline stroke="#FF0000" stroke-width="3" /&gt;,
        /// with the highlighter, calligraphy, text pen, shape pen, opacity, dash, marker and fade
        /// attributes it needs.
        /// </summary>
        public override string ToXML()
        {
            System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.AppendFormat(inv, "<polyline stroke=\"{0}\" stroke-width=\"{1}\"", DisplayUtils.ToSimpleString(PenColor), PenWidth);
            if (IsHighlighter)
                xml.Append(" hilighter=\"1\"");
            if (CalligraphicInk)
                xml.Append(" class=\"calligraphicink\"");
            if (IsEditingPen)
                xml.Append(" textpen=\"1\"");
            if (IsShapeRecognitionPen)
                xml.Append(" shaperecognition=\"1\"");
            if (Opacity != 1.0)
                xml.AppendFormat(inv, " opacity=\"{0:0.00}\"", Opacity);
            if (DashArray != null && DashArray.Count > 0)
                xml.AppendFormat(inv, " stroke-dasharray=\"{0}\"", string.Join(",", DashArray.ConvertAll(d => d.ToString(inv))));
            if (!string.IsNullOrEmpty(MarkerStart))
                xml.AppendFormat(" marker-start=\"{0}\"", MarkerStart);
            if (!string.IsNullOrEmpty(MarkerEnd))
                xml.AppendFormat(" marker-end=\"{0}\"", MarkerEnd);
            if (FadeEnabled)
                xml.AppendFormat(inv, " fade=\"{0}\"", FadeTime);
            xml.Append(" />");
            return xml.ToString();
        }
    }
}

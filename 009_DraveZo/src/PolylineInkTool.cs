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
    }
}

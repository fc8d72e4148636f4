// Stand-in for SMARTInkSDK.Stroke of the maker's overlay SDK library: one ink stroke as an SDK client (the
// PowerPoint part) hands it over or gets it back; only what that client reads is kept.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SMARTInkSDK
{
    public class Stroke
    {
        public Color Color { get; private set; }

        public double StrokeWidth { get; private set; }

        public bool Highlighter { get; private set; }

        public List<Point> Points { get; private set; }

        public List<double> DashArray { get; private set; }

        public static Stroke FromData(int id, int group, Color color, double width, bool highlighter, bool calligraphic, List<Point> points, List<double> dashArray)
        {
            return new Stroke { Color = color, StrokeWidth = width, Highlighter = highlighter, Points = points, DashArray = dashArray };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using DraveZo;

namespace SBSDKUtilities
{
    /// <summary>
    /// An annotation the board sent as XML: its tool and its points in screen pixels.
    /// </summary>
    internal class Stroke
    {
        /// <summary>
        /// Longest step, in pixels, that InterpolatePoints leaves between two points.
        /// </summary>
        private const double MaxStep = 10;

        public SBSDKHelper.ToolType ToolType { get; private set; }

        public Point[] Points { get; private set; }

        /// <summary>
        /// The tool is read from the first element as the tool-change handlers read it: an eraser,
        /// a highlighter polyline, or else a pen.
        /// </summary>
        public static Stroke FromXml(string xml)
        {
            Stroke stroke = new Stroke();
            if (xml.StartsWith("<erase"))
                stroke.ToolType = SBSDKHelper.ToolType.Eraser;
            else if (xml.StartsWith("<polyline") && SBSDKHelper.IsToolHighLighter(xml))
                stroke.ToolType = SBSDKHelper.ToolType.Highlighter;
            else
                stroke.ToolType = SBSDKHelper.ToolType.Pen;

            stroke.Points = ToolManagerHelper.GetPointsFromXMLAnnotation(xml, InkTool.FromXML(xml).ToolType).ToArray();
            return stroke;
        }

        /// <summary>
        /// Adds points in between so that no step is longer than MaxStep; the given points stay.
        /// </summary>
        public void InterpolatePoints()
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i < Points.Length; i++)
            {
                if (i > 0)
                {
                    Vector step = Points[i] - Points[i - 1];
                    int parts = (int)Math.Ceiling(step.Length / MaxStep);
                    for (int j = 1; j < parts; j++)
                        points.Add(Points[i - 1] + step * j / parts);
                }
                points.Add(Points[i]);
            }
            Points = points.ToArray();
        }
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace VellaNia.EE
{
    public class PenData
    {
        public Color Color { get; set; }
        public double Thickness { get; set; }

        public string ToXML()
        {
            // Writes the same attribute names that FromXML reads, so the output can be loaded
            // back.
            return string.Format(CultureInfo.InvariantCulture, "<PenData Red=\"{0}\" Green=\"{1}\" Blue=\"{2}\" Width=\"{3}\" />",
                new object[] { Color.R, Color.G, Color.B, Thickness }
            );
        }

        public static PenData FromXML(XmlNode node)
        {
            PenData d = new PenData();
            // Missing attributes throw NullReferenceException; Red, Green and Blue must parse as
            // bytes from 0 to 255. The width is read in the invariant culture.
            d.Thickness = double.Parse(node.Attributes["Width"].Value, CultureInfo.InvariantCulture);
            d.Color = Color.FromRgb(byte.Parse(node.Attributes["Red"].Value), byte.Parse(node.Attributes["Green"].Value), byte.Parse(node.Attributes["Blue"].Value));
            return d;
        }


    }

    public class TimedStrokeData
    {
        public class TimedPoint
        {
            public Point Point { get; set; }
            public double Timestamp { get; set; }
        }

        private List<TimedPoint> _strokeData = new List<TimedPoint>();
        
        /// <summary>
        /// Index of the last point copied into Stroke; -1 until InitAnimation runs.
        /// </summary>
        private int lastSentIndex = -1;
        /// <summary>
        /// Index of the last point faded out of Stroke; erasing always resumes after it.
        /// </summary>
        private int lastErasedIndex = -1;

        public void AddPoint(Point pt, double timestamp)
        {
            TimedPoint p = new TimedPoint();
            p.Point = pt;
            p.Timestamp = timestamp;
            _strokeData.Add(p);
        }

        /// <summary>
        /// Offsets every point and keeps timestamps, so copies replay on the same schedule.
        /// Animation state is not copied, so InitAnimation must run on the clone.
        /// </summary>
        public TimedStrokeData Clone(Point offset)
        {
            TimedStrokeData newObj = new TimedStrokeData();

            foreach (TimedPoint pt in _strokeData)
            {
                newObj.AddPoint(new Point(pt.Point.X + offset.X, pt.Point.Y + offset.Y), pt.Timestamp);
            }

            return newObj;
        }

        public override string ToString()
        {
            if (_strokeData.Count > 0)
            {
                return string.Format("{0} - {1}", _strokeData[0].Timestamp, _strokeData[0].Point.ToString());
            }
            else
            {
                return "Stroke";
            }
        }

        public double StartTime
        {
            get
            {
                // Throws on a stroke with no points; every parsed stroke has to hold at least one
                // triple.
                return _strokeData[0].Timestamp;
            }
        }


        public bool StrokeAdded { get; set; }
        public bool AnimationComplete { get; set; }

        public Stroke Stroke { get; set; }

        public void InitAnimation(PenData penData)
        {
            lastSentIndex = 0;
            lastErasedIndex = -1;

            DrawingAttributes attr = new DrawingAttributes();
            attr.Color = penData.Color;
            attr.Width = penData.Thickness;
            attr.Height = penData.Thickness;
            attr.FitToCurve = true;

            // The stroke starts with point 0 already shown, which is why lastSentIndex is set to 0
            // and not -1.
            StylusPointCollection collection = new StylusPointCollection(new StylusPoint[] { new StylusPoint(_strokeData[0].Point.X, _strokeData[0].Point.Y) });
            this.Stroke = new Stroke(collection, attr);
            StrokeAdded = false;
            AnimationComplete = false;
        }

        public bool UpdateStrokeToTime(double timeValue, double fadeTime)
        {
            // Adds every point recorded before timeValue that has not yet been added. The first
            // point at or after timeValue stops the loop, so timestamps must rise.
            int i = lastSentIndex + 1;
            for (; i < _strokeData.Count; i++)
            {
                if (_strokeData[i].Timestamp >= timeValue)
                    break;

                Stroke.StylusPoints.Add(new StylusPoint(_strokeData[i].Point.X, _strokeData[i].Point.Y));
            }

            // Start with the point before the one we just added. This could be an already erased data
            lastSentIndex = i-1;

            // Without fading, the stroke is complete once its last point is drawn; with fading,
            // completion happens only in the erase branch.
            if (fadeTime == 0 && lastSentIndex == _strokeData.Count - 1)
            {
                AnimationComplete = true;
            }

            // Check to see if we have to erase any points in the stroke
            if (fadeTime > 0)
            {
                for (i = lastErasedIndex + 1; i <= lastSentIndex; i++)
                {
                    // A point is faded once it is older than fadeTime seconds. With FadeTime 3, a
                    // point stamped 900 ms goes when timeValue passes 3900.
                    if ((_strokeData[i].Timestamp + fadeTime*1000) >= timeValue)
                        break;

                    // At least one stylus point is always kept, because a WPF Stroke cannot be
                    // left empty. Reaching the last point means the stroke has fully faded.
                    if (Stroke.StylusPoints.Count > 1)
                    {
                        // Removal matches by value, so duplicate coordinates remove the first
                        // equal point, which is still the oldest one.
                        Stroke.StylusPoints.Remove(new StylusPoint(_strokeData[i].Point.X, _strokeData[i].Point.Y));
                    }
                    else
                    {
                        this.AnimationComplete = true;
                        return false;
                    }
                }
                // Records how far erasing went, so faded points are not visited again on later
                // ticks.
                lastErasedIndex = i-1;
            }

            return true;
        }


        public string ToXML()
        {
            StringBuilder builder = new StringBuilder();
            foreach (TimedPoint pt in _strokeData)
            {
                // Writes time, x and y triples separated by spaces, with a trailing space, in the
                // layout FromXml reads.
                builder.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} ", pt.Timestamp, pt.Point.X, pt.Point.Y));
            }

            return string.Format("<TimedStroke Data=\"{0}\"/>", builder.ToString());
        }

        public static TimedStrokeData FromXml(XmlNode strokeNode)
        {
            TimedStrokeData data = new TimedStrokeData();
            // The trailing space produces an empty final token, which the empty check skips. A
            // count not divisible by three throws IndexOutOfRange.
            string[] pts = strokeNode.Attributes["Data"].Value.Split(' ');

            for (int i = 0; i < pts.Length; i += 3)
            {
                if (string.IsNullOrEmpty(pts[i].Trim()))
                    continue;

                double time = double.Parse(pts[i], CultureInfo.InvariantCulture);
                double x = double.Parse(pts[i + 1], CultureInfo.InvariantCulture);
                double y = double.Parse(pts[i + 2], CultureInfo.InvariantCulture);
                data.AddPoint(new Point(x, y), time);
            }

            return data;
        }
    }

    internal class InkAnimationData
    {
        private List<TimedStrokeData> _strokes = new List<TimedStrokeData>();
        public PenData PenData { get; set; }
        public double FadeTime { get; set; }

        public InkAnimationData()
        {
        }

        public void AddStroke(TimedStrokeData stroke)
        {
            _strokes.Add(stroke);
        }

        /// <summary>
        /// This has to run before playback, and again before a replay, because it resets every
        /// stroke's indices and rebuilds its Stroke.
        /// </summary>
        public void InitForAnimation()
        {
            foreach (TimedStrokeData stroke in _strokes)
            {
                stroke.InitAnimation(PenData);
            }
        }

        /// <summary>
        /// The size argument is used as a position offset that is added to each point; it is not
        /// used for scaling.
        /// </summary>
        public InkAnimationData Clone(Point size)
        {
            InkAnimationData newAnim = new InkAnimationData();
            newAnim.PenData = new PenData();
            newAnim.PenData.Color = PenData.Color;
            newAnim.PenData.Thickness = PenData.Thickness;
            newAnim.FadeTime = this.FadeTime;

            foreach (TimedStrokeData stroke in _strokes)
            {
                newAnim._strokes.Add(stroke.Clone(size));
            }

            return newAnim;
        }

        public List<TimedStrokeData> Strokes
        {
            get
            {
                return _strokes;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} strokes", PenData.Color, _strokes.Count);
        }

        public string ToXML()
        {
            StringBuilder builder = new StringBuilder();
            // Write out the XML document
            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "<InkAnimation FadeTime=\"{0}\">", FadeTime));
            builder.AppendLine(PenData.ToXML());
            foreach (TimedStrokeData stroke in _strokes)
            {
                builder.AppendLine(stroke.ToXML());
            }
            builder.AppendLine("</InkAnimation>");

            return builder.ToString();
        }

        public static InkAnimationData FromXml(XmlNode node)
        {
            InkAnimationData data = new InkAnimationData();
            data.FadeTime = double.Parse(node.Attributes["FadeTime"].Value, CultureInfo.InvariantCulture);
            // The first child is taken as PenData, and every other child is parsed as a
            // TimedStroke. Whitespace or comments between the elements would break this.
            XmlNode child = node.FirstChild;
            data.PenData = EE.PenData.FromXML(child);
           
            foreach (XmlNode strokeNode in node.ChildNodes)
            {
                if (strokeNode == child)
                    continue;

                TimedStrokeData st = TimedStrokeData.FromXml(strokeNode);
                data._strokes.Add(st);

            }

            return data;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Web.Script.Serialization;
using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// Handwriting recognition interface to the MyScript recognition engine.
    /// </summary>
    public class HWRUtils
    {
        public class PolyLineFromHWR
        {
            public string type { get; set; }
            public List<System.Windows.Point> Points { get; set; }
        }
        public class EllipseFromHWR
        {
            public string type { get; set; }
            public double CenterX { get; set; }
            public double CenterY { get; set; }
            public double MinRadius { get; set; }
            public double MaxRadius { get; set; }
            public double Orientation { get; set; }
            public double StartAngle { get; set; }
            public double SweepAngle { get; set; }
        }
        static HWRUtils _instance;

        private Boolean bHWRAvailable = false;      // the recognition engine is not available in all situations
        private IRecognitionEngine _engine;         // the main recognition interface
        private IShapeRecognitionEngine _shapeEngine;
        private JavaScriptSerializer _js;           // and the JS (de-)serializer

        /// <summary>
        /// Main constructor, modified version of the singleton pattern
        /// </summary>
        /// <param name="engine"> The specific recognition engine to use</param>
        private HWRUtils(IRecognitionEngine engine = null)
        {
            // The engine passed in is used only on the first call to GetInstance; later arguments
            // are ignored until Reset clears the instance.
            _engine = engine ?? new MyScriptRecognitionEngine();
            bHWRAvailable = _engine.IsAvailable();
            // The shape engine is always created here and checks its own availability on each
            // recognition.
            _shapeEngine = new MyScriptShapeRecognitionEngine();
            _js = new JavaScriptSerializer();
        }

        /// <summary>
        /// Main entry point for the HWR singleton pattern.  This is used as the parallel of the "New"
        /// instruction in the usual singleton pattern. The first time this is called, it creates
        /// the underlying instance of MyScriptRecognitionEngine.  Subsequently it always returns
        /// the same object.
        /// </summary>
        /// <param name="engine">a specific recognition engine to use, if not default</param>
        /// <returns>the HWR object singleton</returns>
        static public HWRUtils GetInstance(IRecognitionEngine engine = null)
        {
            if (_instance == null)
            {
                _instance = new HWRUtils(engine);
            }
            return _instance;
        }

        /// <summary>
        /// Destructor - cleans up nicely if MyScriptEngine is available.
        /// </summary>
        ~HWRUtils()
        {
            // Uninitialize runs only when the engine reported itself available at construction.
            if (_engine != null && bHWRAvailable)
                _engine.Uninitialize();
        }

        /// <summary>
        /// After Reset the old instance is left to the finalizer, which may uninitialize its engine
        /// after a new one has been created.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// Returns whether the engine is properly available and setup. This doesn't mean HWR is active!
        /// </summary>
        public bool Available
        {
            get { return bHWRAvailable; }
        }

        /// <summary>
        /// Runs handwriting recognition on the given strokes.
        /// </summary>
        /// <param name="strokes">the strokes representing the thing you are hoping is writing</param>
        /// <returns>the recognized result as a JSON string.</returns>
        public string RecognizeStrokes(List<InkBase> strokes)
        {
            // fire-up the recognition engine
            if (!_engine.StartSession())
            {
                throw new HWRException("Unable to start session");
            }

            // and run the recognition
            _engine.AddStrokes(strokes);

            // get the result  - reported to be a JSON string (no single quotes, "label")
            // The GetResult function returns JSON data in the form of a string(not as an instance of a class).
            string jsonResult = _engine.GetResult();
            _engine.EndSession();

            return jsonResult;
        }

        public bool RecognizeStrokesEnglish(List<InkBase> strokes, out string result)
        {
            if (_engine != null)
            {
                return _engine.RecognizeStrokesEnglish(strokes, out result);
            }
            result = null;
            return false;
        }

        /// <summary>
        /// The result is NaN,NaN when there are no points. Ties go to the later point: without
        /// reverse the largest Y wins, with reverse the smallest.
        /// </summary>
        private Point FindTallestPoint(List<InkBase> strokes, bool reverse)
        {
            Point point = new Point(double.NaN, double.NaN);
            foreach (var stroke in strokes)
            {
                foreach (var pt in stroke.Points)
                {
                    if (double.IsNaN(point.Y))
                    {
                        point.Y = pt.Y;
                        point.X = pt.X;
                    }
                    else if (reverse)
                    {
                        if (pt.Y <= point.Y)
                        {
                            point.Y = pt.Y;
                            point.X = pt.X;
                        }
                    }
                    else if (pt.Y >= point.Y)
                    {
                        point.Y = pt.Y;
                        point.X = pt.X;
                    }
                }
            }
            return point;
        }
        /// <summary>
        /// Reads the strokes as an editing gesture through the shape engine: an ellipse is a
        /// replacement, a flat line a removal, an upright line a space, and a three-point polyline
        /// whose middle point is its top a caret; anything else, or no engine, is none.
        /// </summary>
        public EInkGesture RecognizeInkGesture(List<InkBase> strokes)
        {
            object shape = RecognizeShapeFromStrokes(strokes);
            if (shape is EllipseFromHWR)
            {
                return EInkGesture.EInkG_ReplaceSymbol;
            }
            PolyLineFromHWR line = shape as PolyLineFromHWR;
            if (line == null || line.Points == null || line.Points.Count < 2)
            {
                return EInkGesture.EInkG_None;
            }
            var points = line.Points;
            if (points.Count == 3 && points[1].Y < points[0].Y && points[1].Y < points[2].Y)
            {
                return EInkGesture.EInkG_CaretSymbol;
            }
            if (points.Count == 2)
            {
                double dx = Math.Abs(points[1].X - points[0].X), dy = Math.Abs(points[1].Y - points[0].Y);
                return dx >= dy ? EInkGesture.EInkG_RemoveSymbol : EInkGesture.EInkG_InsertSpace;
            }
            return EInkGesture.EInkG_None;
        }

        public object RecognizeShapeFromStrokes(List<InkBase> strokes)
        {
            // Every failure path returns null.
            if (!_shapeEngine.IsAvailable() || !_shapeEngine.StartSession())
            {
                return null;
            }
            // and run the recognition
            if (!_shapeEngine.AddStrokes(strokes))
            {
                _shapeEngine.EndSession();
                return null;
            };

            string jsonResult = _shapeEngine.GetResult();
            _shapeEngine.EndSession();

            if (jsonResult == null)
            {
                return null;
            }
            // The type is chosen by a plain substring search of the whole JSON text, so any of
            // these words anywhere in it selects the ellipse shape.
            if (jsonResult.Contains("ellipse") || jsonResult.Contains("circle") || jsonResult.Contains("arc"))
            {
                return _js.Deserialize<EllipseFromHWR>(jsonResult);
            }
            // return the result as a polyline {type, Points are windows.point}
            return _js.Deserialize<PolyLineFromHWR>(jsonResult);
        }
    }

    [Serializable]
    public class HWRException : Exception
    {
        public HWRException(string msg)
            : base(msg)
        {
        }
    }
}

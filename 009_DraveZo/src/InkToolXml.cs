/*
 * Turns the first element of a tool change into a tool: Read dispatches on the element name, and
 * the private readers take colours, numbers and enum values from attributes, each falling back to
 * a given default. Read returns null for unknown names, which InkTool.FromXML turns into a plain
 * InkTool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using System.Xml;

namespace DraveZo
{
    /// <summary>
    /// Reads the tool element of a tool change into the tool class its ToXML writes: polyline (pen
    /// or highlighter), custom (creative pen), stamp, erase/eraser/eraser_tool, no_tool (select).
    /// </summary>
    internal static class InkToolXml
    {
        /// <summary>The tool of the element, or null for an element no tool class writes.</summary>
        public static InkTool Read(XmlElement element)
        {
            // Names match in any case, so <Polyline> also reaches ReadPolyline.
            switch (element.LocalName.ToLowerInvariant())
            {
                case "polyline":
                    return ReadPolyline(element);
                case "custom":
                    // Missing or unreadable attributes give creative type Tiled, black and width
                    // 10.
                    CustomInkTool custom = new CustomInkTool(ReadEnum(element, "creative", CreativePens.StandardCreativePenTypes.Tiled),
                        ReadColor(element, Colors.Black), ReadDouble(element, "stroke-width", 10));
                    custom.PenType = ReadEnum(element, "pentype", PenTypes.Creative);
                    if (element.HasAttribute("src"))
                    {
                        custom.FilePath = element.GetAttribute("src");
                        ImageSource image = StampInkTool.LoadImage(custom.FilePath);
                        if (image != null)
                            custom.PatternBrush = new ImageBrush(image);
                    }
                    return custom;
                case "stamp":
                    string src = element.GetAttribute("src");
                    // A path FromFilePath cannot turn into a stamp still yields a stamp keeping
                    // that path.
                    return StampInkTool.FromFilePath(src) ?? new StampInkTool(null) { FilePath = src };
                case "erase":
                case "eraser":
                case "eraser_tool":
                    // size wins over stroke-width; with neither, DefaultEraserSize is used, and
                    // the int cast truncates, so size="45.9" gives 45.
                    return new EraserInkTool((int)ReadDouble(element, element.HasAttribute("size") ? "size" : "stroke-width", EraserInkTool.DefaultEraserSize));
                case "no_tool":
                    return new SelectionTool();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the base pen, then lets present attributes override width, opacity and fade time,
        /// since ReadDouble returns the pen's own value when one is missing.
        /// </summary>
        private static PolylineInkTool ReadPolyline(XmlElement element)
        {
            Color color = ReadColor(element, PolylineInkTool.Black);
            string hilighter = element.GetAttribute("hilighter");
            // hilighter="1" or "true" in any case gives a highlighter of the colour; otherwise a
            // pen of width 3, calligraphic for class="calligraphicink", fading when a fade
            // attribute exists.
            PolylineInkTool pen = hilighter == "1" || string.Equals(hilighter, "true", StringComparison.OrdinalIgnoreCase)
                ? PolylineInkTool.CreateHighlighterForColor(color)
                : new PolylineInkTool(color, 3, element.GetAttribute("class") == "calligraphicink", element.HasAttribute("fade"));
            pen.PenWidth = (int)ReadDouble(element, "stroke-width", pen.PenWidth);
            pen.Opacity = ReadDouble(element, "opacity", pen.Opacity);
            pen.FadeTime = ReadDouble(element, "fade", pen.FadeTime);
            if (element.GetAttribute("textpen") == "1")
                pen.PenType = PenTypes.TextPen;
            // Checked after textpen, so an element with both flags ends up ShapeRecognition.
            if (element.GetAttribute("shaperecognition") == "1")
                pen.PenType = PenTypes.ShapeRecognition;
            if (element.HasAttribute("stroke-dasharray"))
            {
                pen.DashArray = new List<double>();
                // Commas and spaces both separate values, so "4, 2" gives [4, 2]; a part that is
                // no number makes double.Parse throw.
                foreach (string part in element.GetAttribute("stroke-dasharray").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    pen.DashArray.Add(double.Parse(part, CultureInfo.InvariantCulture));
            }
            pen.MarkerStart = element.GetAttribute("marker-start");
            pen.MarkerEnd = element.GetAttribute("marker-end");
            return pen;
        }

        private static Color ReadColor(XmlElement element, Color defaultColor)
        {
            try
            {
                return element.HasAttribute("stroke") ? (Color)ColorConverter.ConvertFromString(element.GetAttribute("stroke")) : defaultColor;
            }
            catch (FormatException)
            {
                return defaultColor;
            }
        }

        private static double ReadDouble(XmlElement element, string name, double defaultValue)
        {
            double value;
            // Invariant culture keeps "2.5" a number in every locale; an absent or non-numeric
            // attribute gives the default.
            return double.TryParse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static T ReadEnum<T>(XmlElement element, string name, T defaultValue) where T : struct
        {
            T value;
            // Case-insensitive; an absent or unknown name gives the default.
            return Enum.TryParse(element.GetAttribute(name), true, out value) ? value : defaultValue;
        }
    }
}

/*
 * Holds the toolbar's standard tools as static instances. AllTools reuses the PenTool and
 * HighlighterTool objects, so its first and fifth entries are those same instances.
 */
namespace DraveZo
{
    /// <summary>The standard pens the toolbar offers: the plain pen, the highlighter and one tool per pen type.</summary>
    public static class Pens
    {
        public static readonly InkTool PenTool = new PolylineInkTool(PolylineInkTool.Black, 3);

        public static readonly InkTool HighlighterTool = PolylineInkTool.CreateHighlighterForColor(PolylineInkTool.HighlighterYellow);

        /// <summary>
        /// Static fields initialise in textual order, so PenTool and HighlighterTool must stay
        /// declared above this array or their slots would be null.
        /// </summary>
        public static readonly InkTool[] AllTools =
        {
            PenTool,
            new PolylineInkTool(PolylineInkTool.Black, 3, true),
            CreativePens.DEFAULT_CREATIVE_PENS[0],
            new PolylineInkTool(PolylineInkTool.Black, 3, false, true),
            HighlighterTool,
            new PolylineInkTool(PolylineInkTool.Black, 3) { PenType = PenTypes.TextPen },
            new CustomInkTool { PenType = PenTypes.Crayon, Color = PolylineInkTool.Black },
            new CustomInkTool { PenType = PenTypes.Paintbrush, Color = PolylineInkTool.Black },
            new PolylineInkTool(PolylineInkTool.Black, 3) { PenType = PenTypes.ShapeRecognition }
        };
    }
}

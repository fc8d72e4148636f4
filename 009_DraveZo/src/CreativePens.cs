using System.Windows.Media;

namespace DraveZo
{
    public static class CreativePens
    {
        /// <summary>
        /// The creative pen looks the ink layer can draw.
        /// </summary>
        public enum StandardCreativePenTypes
        {
            Blur,
            RedBlueYellow,
            Tiled,
            Sketch,
            Lines,
            Shadow,
            Wide,
            Cloud,
            Dots,
            Glow,
            Strokes
        }

        private const double StandardWidth = 10;

        /// <summary>The creative pens on the pen panel.</summary>
        public static readonly CreativePenConfig[] DEFAULT_CREATIVE_PENS =
        {
            new CreativePenConfig(StandardCreativePenTypes.RedBlueYellow, Colors.Black, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Glow, Colors.Blue, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Dots, Colors.Red, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Lines, Colors.Green, StandardWidth)
        };

        /// <summary>The standard creative pens of the creative pen picker, one per drawable look.</summary>
        public static readonly CustomInkTool[] CREATIVE_PENS =
        {
            new CreativePenConfig(StandardCreativePenTypes.Blur, Colors.Blue, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.RedBlueYellow, Colors.Black, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Sketch, Colors.Black, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Lines, Colors.Green, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Shadow, Colors.Black, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Wide, Colors.Purple, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Cloud, Colors.SkyBlue, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Dots, Colors.Red, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Glow, Colors.Blue, StandardWidth),
            new CreativePenConfig(StandardCreativePenTypes.Strokes, Colors.Orange, StandardWidth)
        };

        /// <summary>The standard creative pen chosen when the user has no pen of their own.</summary>
        public static readonly CustomInkTool CREATIVE_HAPPY_FACE = DEFAULT_CREATIVE_PENS[0];
    }
}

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
    }
}

namespace SolviTro
{
    /// <summary>
    /// A swipe on the slide show, by its direction.
    /// </summary>
    internal class SwipeData
    {
        internal enum SwipeDirection
        {
            Left,
            Right
        }
    }
}

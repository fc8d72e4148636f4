namespace SBSDKUtilities
{
    /// <summary>
    /// A window's edges in screen pixels.
    /// </summary>
    internal struct RECT
    {
        public int _Left;
        public int _Top;
        public int _Right;
        public int _Bottom;
    }
}

using System.Runtime.InteropServices;

namespace DraveZo
{
    /// <summary>
    /// A Win32 RECT: a window's edges in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int _Left;
        public int _Top;
        public int _Right;
        public int _Bottom;
    }
}

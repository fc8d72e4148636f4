namespace DraveZo.Tracker
{
    /// <summary>
    /// Lets the window tracker ask the toolbars which windows and pointers are theirs.
    /// </summary>
    public interface ToolbarWindowInfo
    {
        bool IsWindowToolbarWindow(System.IntPtr window);
        bool IsPointerIdAPen(int pointerId);
    }
}

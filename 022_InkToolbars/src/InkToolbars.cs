namespace InkToolbars
{
    public interface IScreenCaptureLaucher
    {
        /// <summary>
        /// Call before capturing, then RestoreFromHidingForCapture afterwards.
        /// </summary>
        void HideForCapture();
        void RestoreFromHidingForCapture();
    }


    public interface ToolbarWindowInfo
    {
        bool IsWindowToolbarWindow(System.IntPtr window);
        bool IsPointerIdAPen(int pointerId);
    }

}

using System;

namespace InkToolbars
{
    /// <summary>
    /// A toolbar window as the mapper keeps it: which display and kind it serves, its handle.
    /// </summary>
    public interface IToolbarWindow
    {
        string DisplayId { get; set; }
        ToolbarType ToolbarType { get; set; }
        IntPtr WindowHandle { get; }
        void HideToolbar();
    }
}

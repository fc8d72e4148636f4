using System;

namespace InkToolbars
{
    /// <summary>
    /// Kind of a floating toolbar: one per pen colour (or generic/finger), and the full-screen
    /// variants. A flags enum so masks of several kinds can be tested.
    /// </summary>
    [Flags]
    public enum ToolbarType
    {
        None = 0,
        Generic = 0x01,
        Finger = 0x02,
        Red = 0x04,
        Black = 0x08,
        FSGeneric = 0x10,
        FSRed = 0x20,
        FSBlack = 0x40
    }
}

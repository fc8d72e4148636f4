using System.Windows;
using DraveZo;
using InkToolbars.View.InkToolbar;

namespace InkToolbars
{
    /// <summary>A toolbar or one of its panels picked a tool, given as tool-change XML.</summary>
    public delegate void ToolbarToolSelectedWithXMLHandler(ExtendedToolbarWindow toolbar, string toolChangeXml);
    public delegate void OnCommandHandler(string command);
    public delegate void EraserSizeChangedHandler(EraserSize size);
    public delegate void InkToTextSelectedHandler(FrameworkElement attachElement);
}

/*
 * Delegate signatures for board status changes, per-board tool changes and pointer ink start, move
 * and end, with WPF points.
 */
using System.Windows;

namespace ViewerSBSDKUtilities
{
    public delegate void BoardStatusChangeHandler();
    public delegate void ToolChangeHandler(int boardNumber, int pointerId, string xmlTool);
    public delegate void SBInkStartHandler(int pointerId, Point pt);
    public delegate void SBInkMoveHandler(int pointerId, Point pt);
    public delegate void SBInkEndHandler(int pointerId, Point pt);
}

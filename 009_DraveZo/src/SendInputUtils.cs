using System;
using System.Runtime.InteropServices;

namespace DraveZo
{
    /// <summary>
    /// Synthesises mouse input at screen points (pixels): the cursor is moved there first, then
    /// the buttons are pressed.
    /// </summary>
    public static class SendInputUtils
    {
        [Flags]
        public enum MouseEventFlags : uint
        {
            MOUSEEVENTF_MOVE = 0x0001,
            MOUSEEVENTF_LEFTDOWN = 0x0002,
            MOUSEEVENTF_LEFTUP = 0x0004,
            MOUSEEVENTF_RIGHTDOWN = 0x0008,
            MOUSEEVENTF_RIGHTUP = 0x0010
        }

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, UIntPtr dwExtraInfo);

        public static void DoSendMouseInput(MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            SetCursorPos(ptScreen.X, ptScreen.Y);
            if ((flags & ~MouseEventFlags.MOUSEEVENTF_MOVE) != 0)
                mouse_event((uint)(flags & ~MouseEventFlags.MOUSEEVENTF_MOVE), 0, 0, 0, UIntPtr.Zero);
        }

        public static void DoSendDown(System.Drawing.Point ptScreen)
        {
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_LEFTDOWN, ptScreen);
        }

        public static void DoSendUp(System.Drawing.Point ptScreen)
        {
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_LEFTUP, ptScreen);
        }

        public static void DoSendMove(System.Drawing.Point ptScreen)
        {
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_MOVE, ptScreen);
        }

        public static void DoSendLeftClick(System.Drawing.Point ptScreen)
        {
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_LEFTDOWN | MouseEventFlags.MOUSEEVENTF_LEFTUP, ptScreen);
        }

        public static void DoSendRightClick(System.Windows.Point ptScreen)
        {
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_RIGHTDOWN | MouseEventFlags.MOUSEEVENTF_RIGHTUP, PointHelper.PointToDrawingPoint(ptScreen));
        }
    }
}

/*
 * Every mouse helper ends in the System.Drawing.Point overload of DoSendMouseInput, and the
 * WPF-point overloads round to whole pixels before passing on. Escape is sent as a key press
 * followed by its release through keybd_event.
 */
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
        /// <summary>
        /// These are the bit values of the Win32 mouse_event flags, so they combine with |. The
        /// alias names below share those same values and add no extra bits.
        /// </summary>
        [Flags]
        public enum MouseEventFlags : uint
        {
            MOUSEEVENTF_MOVE = 0x0001,
            MOUSEEVENTF_LEFTDOWN = 0x0002,
            MOUSEEVENTF_LEFTUP = 0x0004,
            MOUSEEVENTF_RIGHTDOWN = 0x0008,
            MOUSEEVENTF_RIGHTUP = 0x0010,
            MOUSEEVENTF_ABSOLUTE = 0x8000,
            // The other names the callers use for the same flags.
            MouseEventFlagMouseMove = MOUSEEVENTF_MOVE,
            MouseEventFlagLeftDown = MOUSEEVENTF_LEFTDOWN,
            MouseEventFlagLeftUp = MOUSEEVENTF_LEFTUP,
            Move = MOUSEEVENTF_MOVE,
            LeftDown = MOUSEEVENTF_LEFTDOWN,
            LeftUp = MOUSEEVENTF_LEFTUP,
            Absolute = MOUSEEVENTF_ABSOLUTE
        }

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, UIntPtr dwExtraInfo);

        public static void DoSendMouseInput(MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            SetCursorPos(ptScreen.X, ptScreen.Y);
            // The cursor is already at the point, so move and absolute positioning are not sent again.
            MouseEventFlags buttons = flags & ~(MouseEventFlags.MOUSEEVENTF_MOVE | MouseEventFlags.MOUSEEVENTF_ABSOLUTE);
            // A move-only request has no bits left after masking, e.g. MOVE (0x0001) gives 0, so
            // nothing is sent after the cursor warp.
            if (buttons != 0)
                mouse_event((uint)buttons, 0, 0, 0, UIntPtr.Zero);
        }

        /// <summary>
        /// DoSendDown, DoSendMove and DoSendUp each send one step, so a caller can press, move and
        /// release as separate calls.
        /// </summary>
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
            // Both bits go in a single mouse_event call, 0x0002 | 0x0004 = 0x0006.
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_LEFTDOWN | MouseEventFlags.MOUSEEVENTF_LEFTUP, ptScreen);
        }

        public static void DoSendRightClick(System.Windows.Point ptScreen)
        {
            // Takes a WPF point, so PointToDrawingPoint rounds it before the shared path, e.g.
            // (10.6, 4.4) becomes (11, 4).
            DoSendMouseInput(MouseEventFlags.MOUSEEVENTF_RIGHTDOWN | MouseEventFlags.MOUSEEVENTF_RIGHTUP, PointHelper.PointToDrawingPoint(ptScreen));
        }

        public static void DoSendMouseInput(MouseEventFlags flags, System.Windows.Point ptScreen)
        {
            DoSendMouseInput(flags, PointHelper.PointToDrawingPoint(ptScreen));
        }

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>Presses and releases Escape.</summary>
        public static void DoSendEscape()
        {
            // This is the Win32 virtual-key code for Escape, and the scan code is passed as 0.
            const byte VK_ESCAPE = 0x1B;
            const uint KEYEVENTF_KEYUP = 0x0002;
            // Press, then release; without the key-up, Escape would stay down.
            keybd_event(VK_ESCAPE, 0, 0, UIntPtr.Zero);
            keybd_event(VK_ESCAPE, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}

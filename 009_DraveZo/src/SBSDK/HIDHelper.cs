using System.Windows.Input;

namespace DraveZo.SBSDK
{
    /// <summary>
    /// Tells what a WPF stylus event comes from: a HID touch digitizer (which reports contact
    /// width and height) or a pen.
    /// </summary>
    public static class HIDHelper
    {
        public static InputType GetInputTypeFromStylusDevice(StylusDevice device)
        {
            if (device == null || device.TabletDevice == null)
                return InputType.Mouse;
            return device.TabletDevice.Type == TabletDeviceType.Touch ? InputType.HID : InputType.Pen;
        }

        public static InputType GetInputTypeFromStylusDown(StylusDownEventArgs e)
        {
            return GetInputTypeFromStylusDevice(e.StylusDevice);
        }

        /// <summary>
        /// True when one of the boards is attached and takes contacts through the board driver,
        /// that is, is not in HID-only mode.
        /// </summary>
        public static bool HasNonHIDAttachedBoard(IBoardModeInfo boardInfo, System.Collections.Generic.IEnumerable<int> boardIds)
        {
            foreach (int boardId in boardIds)
            {
                if (boardInfo.IsBoardAttached(boardId) && !boardInfo.IsHIDModeOnly(boardId))
                    return true;
            }
            return false;
        }
    }
}

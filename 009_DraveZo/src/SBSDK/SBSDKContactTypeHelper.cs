namespace DraveZo.SBSDK
{
    /// <summary>
    /// Remembers the kind of the last board contact and its id.
    /// </summary>
    public class SBSDKContactTypeHelper
    {
        private static SBSDKContactTypeHelper _instance;
        private InputType _lastType = InputType.Touch;
        private int _lastContactId;

        /// <summary>
        /// The shared helper; the argument is accepted for callers that pass their board
        /// connection and is not needed.
        /// </summary>
        public static SBSDKContactTypeHelper GetInstance(object connection = null)
        {
            if (_instance == null)
                _instance = new SBSDKContactTypeHelper();
            return _instance;
        }

        /// <summary>
        /// The kind of device behind a pointer id: -5 is the mouse, the id of the current HID
        /// stylus device is a HID finger (InputType.HID), pen or eraser, and any other id comes
        /// from a board through the board driver.
        /// </summary>
        public InputType InputTypeForHIDDeviceId(int deviceId)
        {
            if (deviceId == -5)
                return InputType.Mouse;
            System.Windows.Input.StylusDevice stylus = System.Windows.Input.Stylus.CurrentStylusDevice;
            if (stylus != null && stylus.Id == deviceId)
            {
                if (stylus.TabletDevice != null && stylus.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch)
                    return InputType.HID;
                return stylus.Inverted ? InputType.HIDEraser : InputType.HIDPen;
            }
            return InputType.BoardInput;
        }

        public InputType GetLastContactType(out int contactId)
        {
            contactId = _lastContactId;
            return _lastType;
        }
    }
}

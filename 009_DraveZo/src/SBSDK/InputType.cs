namespace DraveZo.SBSDK
{
    /// <summary>
    /// Input a board tool is set for.
    /// </summary>
    public enum InputType
    {
        Touch,
        HID,
        Mouse,
        Finger,
        Pen,
        Eraser,
        ToolContact,
        HIDPen,
        HIDEraser,
        BoardInput,
        /// <summary>No particular input: the tool is for the board's default input.</summary>
        None
    }
}

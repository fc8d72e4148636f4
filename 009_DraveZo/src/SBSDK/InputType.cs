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
        ToolContact
    }
}

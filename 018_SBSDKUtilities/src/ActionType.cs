namespace SBSDKUtilities
{
    /// <summary>
    /// What a queued SBSDKAction carries: a tool change or a contact.
    /// </summary>
    public enum ActionType
    {
        ToolChange,
        Contact
    }
}

namespace SBSDKUtilities
{
    /// <summary>
    /// State of a board contact, numbered as the proxy reports it; FAKE_CLICK is a click that
    /// XmlAnnotWindowHandler sends on its own before an annotation.
    /// </summary>
    public enum ContactType
    {
        SBCSDK_CONTACT_DOWN = 0,
        SBCSDK_CONTACT_MOVE = 1,
        SBCSDK_CONTACT_UP = 2,
        FAKE_CLICK
    }
}

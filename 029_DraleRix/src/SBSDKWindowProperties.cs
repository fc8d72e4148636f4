namespace DraleRix
{
    /// <summary>
    /// Which contacts the driver sends to a registered window.
    /// </summary>
    public enum SBSDKWindowContactProperties
    {
        Default = 0,
        WCP_RAWCONTACTS = 1,
        SBSDK_PROPERTIES_UP_DOWN_MOVE = 2,
    }

    /// <summary>
    /// Which gestures the driver sends to a registered window.
    /// </summary>
    public enum SBSDKWindowGestureProperties
    {
        Default = 0,
        WGP_ALLGESTURES = 1,
        SBSDK_PROPERTIES_SNAP = 2,
    }
}

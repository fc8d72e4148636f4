namespace DraveZo
{
    /// <summary>
    /// Screen tools a favourite or the toolbox can launch. The values index the toolbar's special
    /// tool image list, so they keep this order; Unknown is none of them.
    /// </summary>
    public enum FavoriteSpecialToolType
    {
        Unknown = -1,
        Spotlight = 0,
        Magnifier = 1,
        ScreenShade = 2,
        InkToText = 3,
        CaptureRectangle = 4,
        CaptureActiveWindow = 5,
        CaptureEntireScreen = 6,
        CaptureFreehand = 7
    }
}

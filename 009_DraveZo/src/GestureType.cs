namespace DraveZo
{
    public enum GestureType
    {
        None,
        Touch,
        Swipe,
        DoubleSingleTap,
        DoubleLongSingleTap,
        TouchAndHold
    }
}

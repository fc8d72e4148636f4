namespace DraveZo
{
    public enum GestureType
    {
        None,
        Touch,
        Swipe,
        SingleTap,
        DoubleSingleTap,
        DoubleLongSingleTap,
        TouchAndHold
    }
}

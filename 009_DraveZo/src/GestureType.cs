namespace DraveZo
{
    public enum GestureType
    {
        None,
        Touch,
        Swipe,
        DoubleSingleTap,
        DoubleLongSingleTap,
        TouchAndHold,
        // The pen toolbar's names for the same gestures.
        TOUCH = Touch,
        Tap = Touch,
        DoubleTap = DoubleSingleTap,
        SlowDoubleTap = DoubleLongSingleTap,
        LongPress = TouchAndHold
    }
}

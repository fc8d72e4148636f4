namespace libProperties2
{
    /// <summary>
    /// The explicit int values let a mode pass as the int argument of the value-change callbacks.
    /// </summary>
    public enum GradientMode : int
    {
        Perpendicular = 0,
        Parallel = 1,
    }
}

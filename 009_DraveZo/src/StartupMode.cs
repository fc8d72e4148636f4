namespace DraveZo
{
    /// <summary>
    /// What the StartupMode setting asks for when the program starts: run as usual, or stay
    /// closed until it is started again.
    /// </summary>
    public enum StartupMode
    {
        DefaultMode = 0,
        ClearMode = 1
    }
}

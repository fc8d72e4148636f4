namespace DraveZo
{
    /// <summary>Contact ids the board driver uses for mouse input.</summary>
    public enum MouseContactID
    {
        MOUSE = -5
    }
}

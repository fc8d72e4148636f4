namespace DraveZo.BrushPattern
{
    /// <summary>
    /// Dab sets of the textured pens: Brush1 for crayons, Paintbrush1 for paintbrushes.
    /// </summary>
    public enum PatternID
    {
        Brush1,
        Paintbrush1
    }
}

namespace DraveZo
{
    /// <summary>
    /// Side of a window toward which it has to grow to hold ink drawn past its edge.
    /// </summary>
    public enum ExpansionRelativeLocation
    {
        None,
        North,
        South,
        NorthEast,
        NorthWest,
        SouthEast,
        SouthWest,
        NorthEastModeWithYExpansion,
        NorthWestModeWithYExpansion
    }
}

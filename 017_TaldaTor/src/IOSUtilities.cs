namespace DraveZo
{
    /// <summary>
    /// Implemented by OSUtilities. No caller uses members through the interface.
    /// </summary>
    public interface IOSUtilities
    {
    }
}

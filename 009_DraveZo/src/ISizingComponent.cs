namespace DraveZo
{
    /// <summary>
    /// A control that lays itself out from the DisplayUtils resources of a toolbar size.
    /// </summary>
    public interface ISizingComponent
    {
        void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size);
    }
}

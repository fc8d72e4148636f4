namespace VellaNia.Events
{
    /// <summary>
    /// Handlers receive the requested click point through e.Point.
    /// </summary>
    public delegate void SendMouseLeftClickRequiredHandler(object sender, SendMouseLeftClickRequiredEventArgs e);
}

namespace DraveZo
{
    /// <summary>Help links of the toolbar splash.</summary>
    public static class TellaLin
    {
        public static string GetHelpURL(string topic)
        {
            return SMARTAppLauncher.GetHelpURL(topic);
        }
    }
}

namespace InkToolbars.Model.ToolsetConfig
{
    /// <summary>A command button of a tool set: its icon resource key, label and command string.</summary>
    public class CommandData
    {
        public string icon;
        public string name;
        public string command;
    }
}

namespace LorsaZo
{
    public interface IMSOHandler
    {
        /// <summary>
        /// Runs one of the host program's built-in commands, named by cmd.
        /// </summary>
        void ExecuteMSO(string cmd);
    }
}

using SBSDKUtilities;

namespace ObnoTia
{
    /// <summary>
    /// Runs an Office control command by its id, for example "InkEraser".
    /// </summary>
    public interface IMSOHandler
    {
        void ExecuteMSO(string cmd);
    }
}

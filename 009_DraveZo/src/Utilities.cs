using System.Reflection;

namespace DraveZo
{
    public static class Utilities
    {
        /// <summary>
        /// Version of the running program (its entry assembly), e.g. "1.2.0.0".
        /// </summary>
        public static string GetSMARTInkVerson()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(Utilities).Assembly;
            return assembly.GetName().Version.ToString();
        }
    }
}

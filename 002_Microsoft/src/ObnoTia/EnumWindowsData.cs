using System.Collections.Generic;

namespace ObnoTia
{
    /// <summary>
    /// Holds a list of window values together with a caption to match.
    /// </summary>
    public class EnumWindowsData
    {
        public List<int> _listWindows;
        public string caption;
    }
}

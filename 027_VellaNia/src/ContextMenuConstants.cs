using System.Runtime.Versioning;

namespace VellaNia
{
    /// <summary>
    /// Command ids passed to IContextMenuHandlerSource to identify menu entries.
    /// </summary>
    public static class ContextMenuConstants
    {
        #region Command Values

        public const string CmdCopy = "commandCopy";
        public const string CmdCut = "commandCut";
        public const string CmdDelete = "commandDelete";

        /// <summary>
        /// Separator ids are listed with the commands so their visibility can also be asked for by
        /// id.
        /// </summary>
        public const string SeparatorDeleteConvert = "separatorDeleteConvert";

        public const string CmdConvertToText = "commandConvertToText";
        public const string SeparatorConvertSelectAll = "separatorConvertSelectAll";
        public const string CmdSelectAll = "commandSelectAll";
        public const string CmdDeselectAll = "commandDeselectAll";
        public const string CmdMarqueeSelect = "commandMarqueeSelect";

        #endregion Command Values
    }
}

namespace MelviBex
{
    /// <summary>
    /// The add-in's shared objects: the runtime's factory (set by the constructor) and the add-in
    /// itself (set by Initialize).
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static Microsoft.Office.Tools.Word.ApplicationFactory Factory { get; set; }

        internal static LorsaZoAddin LorsaZoAddin { get; set; }
    }
}

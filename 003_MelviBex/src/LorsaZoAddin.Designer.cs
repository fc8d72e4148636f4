namespace MelviBex {
    using System.Windows.Forms;
    using System.Reflection;
    using System.CodeDom.Compiler;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using Word = Microsoft.Office.Interop.Word;
    
    
    public sealed partial class LorsaZoAddin
    {
        private static string LOG_SOURCE = "VelleVio-Word";
        private Assembly plugin;
        private object addin;
        private object missing;
    }
}

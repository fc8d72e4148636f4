// Stand-in for Microsoft.Office.Interop.Excel.Application of the Excel interop assembly: the members the
// Excel plug-in calls on the running Excel. The host (or a test) implements it.
namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        int Hwnd { get; }

        string Version { get; }

        Window ActiveWindow { get; }

        Microsoft.Office.Core.CommandBars CommandBars { get; }

        bool Interactive { get; set; }
    }
}

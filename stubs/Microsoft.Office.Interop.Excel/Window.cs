// Stand-in for Microsoft.Office.Interop.Excel.Window of the Excel interop assembly (Activate only).
namespace Microsoft.Office.Interop.Excel
{
    public interface Window
    {
        object Activate();
    }
}

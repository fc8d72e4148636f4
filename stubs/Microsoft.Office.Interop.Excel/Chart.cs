// Stand-in for Microsoft.Office.Interop.Excel.Chart of the Excel interop assembly: named by the
// plug-in's new-chart delegate, no member is called.
namespace Microsoft.Office.Interop.Excel
{
    public interface Chart
    {
    }
}

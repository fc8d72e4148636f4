// Stand-in for Microsoft.Office.Interop.Excel.Workbook of the Excel interop assembly: named by the
// plug-in's event delegates and properties, no member is called.
namespace Microsoft.Office.Interop.Excel
{
    public interface Workbook
    {
    }
}

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// New-chart delegate; it receives the workbook and the chart that was added.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookNewChartEventHandler")]
    public delegate void AppEvents_WorkbookNewChartEventHandler([In] [MarshalAs(UnmanagedType.Interface)] Workbook Wb, [In] [MarshalAs(UnmanagedType.Interface)] Chart Ch);
}

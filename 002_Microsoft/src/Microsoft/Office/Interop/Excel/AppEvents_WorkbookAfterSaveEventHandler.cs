using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// After-save delegate; Success reports whether the save succeeded.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookAfterSaveEventHandler")]
    public delegate void AppEvents_WorkbookAfterSaveEventHandler([In] [MarshalAs(UnmanagedType.Interface)] Workbook Wb, [In] bool Success);
}

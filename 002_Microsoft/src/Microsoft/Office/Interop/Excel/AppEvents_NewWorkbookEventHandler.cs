using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Local type-equivalent copy of the Excel new-workbook event delegate.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_NewWorkbookEventHandler")]
    public delegate void AppEvents_NewWorkbookEventHandler([In] [MarshalAs(UnmanagedType.Interface)] Workbook Wb);
}

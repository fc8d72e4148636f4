using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Window-activate delegate; it receives both the workbook and the window that was activated.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WindowActivateEventHandler")]
    public delegate void AppEvents_WindowActivateEventHandler([In] [MarshalAs(UnmanagedType.Interface)] Workbook Wb, [In] [MarshalAs(UnmanagedType.Interface)] Window Wn);
}

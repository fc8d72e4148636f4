using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Sheet-activate delegate; the sheet arrives as an IDispatch object.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_SheetActivateEventHandler")]
    public delegate void AppEvents_SheetActivateEventHandler([In] [MarshalAs(UnmanagedType.IDispatch)] object Sh);
}

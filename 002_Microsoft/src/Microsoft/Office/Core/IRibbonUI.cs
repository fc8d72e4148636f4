using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Defines IRibbonUI interface to call back ribbon methods.
    /// </summary>
    [ComImport]
    [Guid("000C03A7-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface IRibbonUI
    {
        void _VtblGap1_4();

        /// <summary>
        /// The gap above stands for Invalidate, InvalidateControl, InvalidateControlMso and
        /// ActivateTab, so ActivateTabMso binds to its own vtable slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(5)]
        void ActivateTabMso([In,MarshalAs(UnmanagedType.BStr)] string ControlID);
    }
}

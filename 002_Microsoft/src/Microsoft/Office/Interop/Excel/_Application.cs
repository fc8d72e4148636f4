using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Partial dispatch view of the Excel application. Each member binds through its DispId, so the
    /// ids must match Excel's, not the declaration order.
    /// </summary>
    [DefaultMember("_Default")]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    [TypeIdentifier]
    public interface _Application
    {
        [DispId(759)]
        Window ActiveWindow
        {
            [DispId(759)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(308)]
        Workbook ActiveWorkbook
        {
            [DispId(308)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        [DispId(1439)]
        Microsoft.Office.Core.CommandBars CommandBars
        {
            [DispId(1439)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// The cast to this interface is what exposes SendKeys. Passing Type.Missing for Wait
        /// leaves the argument to Excel's default.
        /// </summary>
        [DispId(383)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [LCIDConversion(2)]
        void SendKeys([MarshalAs(UnmanagedType.Struct), In] object Keys, [MarshalAs(UnmanagedType.Struct), In, Optional] object Wait);
        [DispId(430)]
        Windows Windows
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(430)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        [DispId(0)]
        string _Default
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// Setting this property throws while a cell is being edited, and isEditing relies on that
        /// behavior.
        /// </summary>
        [DispId(361)]
        bool Interactive
        {
            [DispId(361)]
            [LCIDConversion(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(361)]
            [LCIDConversion(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        /// <summary>
        /// The version string has a major part before the first dot, for example "15.0".
        /// </summary>
        [DispId(392)]
        string Version
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(392)]
            [LCIDConversion(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}

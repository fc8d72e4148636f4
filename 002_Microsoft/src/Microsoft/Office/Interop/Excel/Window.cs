using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Dispatch-only view of an Excel window. Only the members used here are declared, and they are
    /// bound through the listed DispIds.
    /// </summary>
    [ComImport]
    [Guid("00020893-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Window
    {
        /// <summary>
        /// Declared with PreserveSig, and its result comes back as a VARIANT.
        /// </summary>
        [DispId(304)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Activate();
        /// <summary>
        /// The caption is a VARIANT, so read and write it as object.
        /// </summary>
        [DispId(139)]
        object Caption
        {
            [DispId(139)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(139)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}

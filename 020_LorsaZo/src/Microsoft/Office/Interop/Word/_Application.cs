using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Embedded interop type: the Guid must match the host's interface ID, and only the members
    /// declared here can be called.
    /// </summary>
    [DefaultMember("Name")]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    public interface _Application
    {
        Windows Windows { [DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        Document ActiveDocument { [DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        Window ActiveWindow { [DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Marshalled from a COM BSTR into a managed string.
        /// </summary>
        string Version { [DispId(24)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        Microsoft.Office.Core.CommandBars CommandBars { [DispId(57)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}

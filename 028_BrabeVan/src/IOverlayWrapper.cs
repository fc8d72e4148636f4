using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using VellaNia;
using DraveZo;
using DraveZo.SBSDK;

namespace BrabeVan
{
    /// <summary>
    /// The values are fixed numbers, so any stored or exchanged values depend on them staying the
    /// same.
    /// </summary>
    public enum BrowserOverlayWrapperType
    { 
        Default = 0,
        IE = 1,
        Chrome = 2,
        FireFox = 3
    }

    /// <summary>
    /// The common surface for browser overlays. Only wrappers of type Default and IE are defined
    /// here.
    /// </summary>
    public interface IBrowserOverlayWrapper
    { 
        DefaultOverlayWindow GetOverlayWindow();
        IntPtr GetAttachedHWND();
        int GetProcessId();
        void OnDispose();
        BrowserOverlayWrapperType GetWrapperType();
        bool NeedSetZorder();
        void setZorder(bool bSet);
        void setTool(IToolSource toolSource, ISBSDKToolChanger toolChanger);
        void setOwner(int id);
        int getOwner();
        void SetToolbarSize(DraveZo.ToolbarSize size, double screenHeight);
    }


    /// <summary>Represents an external, non-managed COM object.</summary>
    [ComImport]
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider
    {
        /// <summary>Returns a service as a specified interface that supports the specified service.</summary>
        /// <param name="guidService">Type: <see cref="T:System.Guid" /> 
        /// <see cref="T:System.Guid" />
        /// from a service that is provided, and which is a valid key for a service provider.</param>
        /// <param name="riid">Type: <see cref="T:System.Guid" /> 
        /// <see cref="T:System.Guid" />
        /// for an interface to be returned.</param>
        /// <param name="ppvObject">Type: <see cref="T:System.Object" /> 
        /// An <see cref="T:System.Object" />
        /// that on output contains the requested interface if successful; otherwise, null.</param>
        void QueryService(
             ref Guid guidService,
             ref Guid riid,
             [MarshalAs(UnmanagedType.Interface)] out Object ppvObject);
    }
}

/*
 * Declares the handler signatures for the driver events this library raises. Most follow the
 * sender-and-arguments pattern with their own argument types, while the board number, status and
 * disconnect handlers carry only plain EventArgs. The contact and registration handlers instead
 * take the window handle as an Int32.
 */
using System;
using System.Windows;
using SBSDKComWrapperLib;

namespace DraleRix.Events
{
    public delegate void ToolChangedHandler(object sender, ToolChangedEventArgs e);
    public delegate void ToolChangedExHandler(object sender, ToolChangedExEventArgs e);
    public delegate void PenTrayEventHandler(object sender, PenTrayEventArgs e);
    public delegate void BoardNumberChangeHandler(object sender, EventArgs e);
    public delegate void BoardStatusChangeHandler(object sender, EventArgs e);
    public delegate void BoardDisconnectedHandler(object sender, EventArgs e);
    public delegate void WindowUnregisteredHandler(object sender, WindowUnregisteredEventArgs e);
    public delegate void CalligraphicInkChangeHandler(object sender, CalligraphicChangedEventArgs e);
    public delegate void AttributionStateChangedHandler(object sender, AttributionStateChangedEventArgs e);
    public delegate void DViTMultiPointerModeHandler(object sender, DViTMultiPointerModeEventArgs e);
    public delegate void IsBoardHIDOnlyHandler(object sender, IsBoardHIDOnlyEventArgs e);
    public delegate void XmlAnnotationHandler(object sender, XmlAnnotationEventArgs e);

    /// <summary>
    /// A contact the driver sent to the registered window hWnd, in that window's client pixels.
    /// </summary>
    public delegate void SBSDKContactHandler(Int32 hWnd, Int32 contactId, _SBCSDK_CONTACT_STATE state, Point p, Size size);
    /// <summary>
    /// Like SBSDKContactHandler, it names the window by its handle as an Int32 rather than passing
    /// a sender object.
    /// </summary>
    public delegate void WindowRegistrationUpdatedHandler(Int32 hWnd, bool bWasRegistered);
}

/*
 * Managed declarations of the board driver's COM surface: delegate types for each callback,
 * IDispatch source interfaces that list the callbacks by DispId, event interfaces that expose them
 * as .NET events, and the method interface used to attach windows and read contacts. A callback
 * travels from the driver, through the runtime's connection-point sink, to the delegates
 * subscribed on the matching event. Each delegate's parameter list mirrors its source method one
 * for one, so a change to one must be copied to the other. SBSDKBaseClass2_4 joins the
 * ISBSDKBaseClass2_4 methods with the 2_3 events, so one reference serves both calls and
 * subscriptions.
 */
namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;

    // Event delegates, source interfaces and the coclass of the board driver's type library,
    // declared from the sink helpers and the callers. DispIds of the source interfaces follow
    // the order of the sink methods.

    public delegate void _ISBSDKBaseClass2_4PrivateEvents_OnVolumeEventHandler(int iBoardNumber, _SBCSDK_VOLUME_DEVICE iDevice, float fVolume);
    /// <summary>
    /// Every private-events delegate starts with the board number, so one handler can serve several
    /// boards and still tell them apart.
    /// </summary>
    public delegate void _ISBSDKBaseClass2_4PrivateEvents_OnMuteEventHandler(int iBoardNumber, _SBCSDK_MUTE_DEVICE iDevice, bool bOn);
    public delegate void _ISBSDKBaseClass2_4PrivateEvents_OnBubbleNotificationEventHandler(int iBoardNumber, _SBCSDK_BUBBLE_NOTIFICATION_TYPE iType, int iParam1, int iParam2);
    public delegate void _ISBSDKBaseClass2_4PrivateEvents_OnPenTrayExistsEventHandler(int iBoardNumber, bool bExists);
    public delegate void _ISBSDKBaseClass2_4PrivateEvents_OnGetDeviceIsHIDOnlyEventHandler(int iBoardNumber, bool bIsDeviceHIDOnly);
    /// <summary>
    /// iParameter names which of the four declared hardware parameters (values 0 to 3) iValue
    /// belongs to; any other number still arrives, as an unnamed enum value.
    /// </summary>
    public delegate void _ISBSDKBaseClass2_4PrivateEvents_OnGetIntHardwareParameterEventHandler(int iBoardNumber, _SBCSDK_INT_HARDWARE_PARAMETER iParameter, int iValue);

    /// <summary>
    /// Being IDispatch-based, the driver reaches these methods through Invoke by DispId rather than
    /// by vtable slot, so the DispIds, not the member order, must agree with the driver.
    /// </summary>
    [ComImport, Guid("70B33719-F266-41C8-B5E6-C69B793EA9BB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ISBSDKBaseClass2_4PrivateEvents
    {
        /// <summary>
        /// DispIds 1 to 6 follow declaration order; renumbering any of them would route a callback
        /// to the wrong method.
        /// </summary>
        [DispId(1)] void OnVolume(int iBoardNumber, _SBCSDK_VOLUME_DEVICE iDevice, float fVolume);
        [DispId(2)] void OnMute(int iBoardNumber, _SBCSDK_MUTE_DEVICE iDevice, bool bOn);
        /// <summary>
        /// The enum behind iType declares no members, so handlers can only compare raw numbers cast
        /// to it.
        /// </summary>
        [DispId(3)] void OnBubbleNotification(int iBoardNumber, _SBCSDK_BUBBLE_NOTIFICATION_TYPE iType, int iParam1, int iParam2);
        [DispId(4)] void OnPenTrayExists(int iBoardNumber, bool bExists);
        [DispId(5)] void OnGetDeviceIsHIDOnly(int iBoardNumber, bool bIsDeviceHIDOnly);
        [DispId(6)] void OnGetIntHardwareParameter(int iBoardNumber, _SBCSDK_INT_HARDWARE_PARAMETER iParameter, int iValue);
    }

    /// <summary>
    /// Casting the driver object to this interface makes the runtime create the event provider,
    /// which subscribes a sink per handler through the connection point.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(_ISBSDKBaseClass2_4PrivateEvents), typeof(_ISBSDKBaseClass2_4PrivateEvents_EventProvider))]
    public interface _ISBSDKBaseClass2_4PrivateEvents_Event
    {
        /// <summary>
        /// Event names and delegate types match the source methods name for name, which is what
        /// lets the event provider tie each callback to its event.
        /// </summary>
        event _ISBSDKBaseClass2_4PrivateEvents_OnVolumeEventHandler OnVolume;
        event _ISBSDKBaseClass2_4PrivateEvents_OnMuteEventHandler OnMute;
        event _ISBSDKBaseClass2_4PrivateEvents_OnBubbleNotificationEventHandler OnBubbleNotification;
        event _ISBSDKBaseClass2_4PrivateEvents_OnPenTrayExistsEventHandler OnPenTrayExists;
        event _ISBSDKBaseClass2_4PrivateEvents_OnGetDeviceIsHIDOnlyEventHandler OnGetDeviceIsHIDOnly;
        event _ISBSDKBaseClass2_4PrivateEvents_OnGetIntHardwareParameterEventHandler OnGetIntHardwareParameter;
    }

    /// <summary>
    /// Coordinates come as integers with a third value z; the pointer id keeps events of several
    /// pointers apart.
    /// </summary>
    public delegate void _ISBSDKBaseClassEvents_OnXYDownEventHandler(int x, int y, int z, int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnXYMoveEventHandler(int x, int y, int z, int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnXYUpEventHandler(int x, int y, int z, int iPointerID);
    /// <summary>
    /// The non-projected delegates have the same shape as the projected ones, so one handler method
    /// can be bound to both kinds.
    /// </summary>
    public delegate void _ISBSDKBaseClassEvents_OnXYNonProjectedDownEventHandler(int x, int y, int z, int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnXYNonProjectedMoveEventHandler(int x, int y, int z, int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnXYNonProjectedUpEventHandler(int x, int y, int z, int iPointerID);
    /// <summary>
    /// The annotation arrives as a single XML string.
    /// </summary>
    public delegate void _ISBSDKBaseClassEvents_OnXMLAnnotationEventHandler(string bstrXMLAnnotation);
    /// <summary>
    /// The tool events from OnNoTool to OnClear pass only a pointer id: a handler learns which
    /// pointer changed, not which board.
    /// </summary>
    public delegate void _ISBSDKBaseClassEvents_OnNoToolEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnPenEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnEraserEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnRectangleEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnLineEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnCircleEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnPrintEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnNextEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnPreviousEventHandler(int iPointerID);
    public delegate void _ISBSDKBaseClassEvents_OnClearEventHandler(int iPointerID);
    /// <summary>
    /// Parameterless, so a handler has to ask the driver, for example through
    /// SBSDKIsABoardConnected, to learn the new state.
    /// </summary>
    public delegate void _ISBSDKBaseClassEvents_OnSBSDKBoardStatusChangeEventHandler();

    /// <summary>
    /// Source interface of the earlier driver class. Its IID is not in these sources, so the
    /// runtime derives one from the name.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ISBSDKBaseClassEvents
    {
        /// <summary>
        /// DispIds 1 to 18 follow declaration order; the driver calls by these numbers, so
        /// reordering lines is harmless but renumbering is not.
        /// </summary>
        [DispId(1)] void OnXYDown(int x, int y, int z, int iPointerID);
        [DispId(2)] void OnXYMove(int x, int y, int z, int iPointerID);
        [DispId(3)] void OnXYUp(int x, int y, int z, int iPointerID);
        [DispId(4)] void OnXYNonProjectedDown(int x, int y, int z, int iPointerID);
        [DispId(5)] void OnXYNonProjectedMove(int x, int y, int z, int iPointerID);
        [DispId(6)] void OnXYNonProjectedUp(int x, int y, int z, int iPointerID);
        /// <summary>
        /// Same single-string shape as OnXMLAnnotation of the 2_3 events.
        /// </summary>
        [DispId(7)] void OnXMLAnnotation(string bstrXMLAnnotation);
        [DispId(8)] void OnNoTool(int iPointerID);
        [DispId(9)] void OnPen(int iPointerID);
        [DispId(10)] void OnEraser(int iPointerID);
        [DispId(11)] void OnRectangle(int iPointerID);
        [DispId(12)] void OnLine(int iPointerID);
        [DispId(13)] void OnCircle(int iPointerID);
        [DispId(14)] void OnPrint(int iPointerID);
        [DispId(15)] void OnNext(int iPointerID);
        [DispId(16)] void OnPrevious(int iPointerID);
        [DispId(17)] void OnClear(int iPointerID);
        [DispId(18)] void OnSBSDKBoardStatusChange();
    }

    /// <summary>
    /// Unlike the pointer-only tool events, this one names the board and describes the tool as XML;
    /// ViewerSBSDKUtilities.ToolChangeHandler adds a pointer id to this pair.
    /// </summary>
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler(int iBoardNumber, string bstrXMLTool);
    /// <summary>
    /// Only a count arrives; SBSDKGetContactData is the declared way to read one contact's fields
    /// by index.
    /// </summary>
    public delegate void _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler(int iCount);
    public delegate void _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler();
    public delegate void _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler(string bstrXMLAnnotation);
    /// <summary>
    /// SBSDKGetMultiPointerMode returns nothing, so an answer about a board's multi-pointer mode
    /// can only come back through an event such as this.
    /// </summary>
    public delegate void _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler(int iBoardNumber, bool bOn);

    /// <summary>
    /// Main events of the driver class: raised from inside SBSDKProcessData. Its source interface
    /// is not in these sources.
    /// </summary>
    [ComVisible(false)]
    public interface _ISBSDKBaseClass2_3Events_Event
    {
        event _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler OnXMLToolChange;
        event _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler OnMultiPointContact;
        /// <summary>
        /// Shares its parameterless shape with OnSBSDKBoardStatusChange and with
        /// BoardStatusChangeHandler.
        /// </summary>
        event _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler OnBoardStatusChange;
        event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        event _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler OnDViTMultiPointerMode;
    }

    /// <summary>
    /// Earlier dual interface of the driver class, declared with the members this code calls. Its
    /// IID is not in these sources.
    /// </summary>
    public interface ISBSDKBaseClass2_3
    {
        /// <summary>
        /// SBSDKDetach takes the same hWnd, so the handle attached here must be kept to detach it
        /// later.
        /// </summary>
        void SBSDKAttachWithMsgWnd(int hWnd, bool bSendXMLAnnotations, int hWndProcessData);
        void SBSDKDetach(int hWnd);
        /// <summary>
        /// Because the 2_3 events are raised inside this call, their handlers run synchronously on
        /// whichever thread calls it.
        /// </summary>
        void SBSDKProcessData();
        bool SBSDKIsABoardConnected();
        /// <summary>
        /// Only SBSDK_MOUSE_EVENT_FLAG_NONE (0) is named for iTools.
        /// </summary>
        void SBSDKSetSendMouseEvents(int hAttachedWnd, _SBCSDK_MOUSE_EVENT_FLAG iTools, int iPointerID);
        void SBSDKSetSendXMLToolChanges(bool bSendXMLToolChanges);
        void SBSDKGetMultiPointerMode(int iBoardNumber);
        void SBSDKSendMultiPointContacts(bool bOn);
        /// <summary>
        /// Fourteen out parameters return one contact's window, state (DOWN 0, MOVE 1, UP 2), time
        /// stamp, id, position, velocity, size, PCA angle, intensity and PCA extent; a caller must
        /// supply every one of them.
        /// </summary>
        void SBSDKGetContactData(int iIndex, out int hWnd, out _SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight);
        /// <summary>
        /// ALL (3) is ZOOM_ROTATE (1) ORed with SNAP (2), so passing ZOOM_ROTATE alone leaves the
        /// SNAP bit clear.
        /// </summary>
        void SBSDKSendGestures(int hWnd, _SBCSDK_GESTURE_EVENT_FLAG iFlag, int iBoardNumber);
        /// <summary>
        /// The model number comes back as one byte, 0 to 255.
        /// </summary>
        byte SBSDKGetBoardModelNumber(int iBoardNumber);
    }

    /// <summary>
    /// Coclass interface of the driver class. Its CLSID is not in these sources, so it names no
    /// class to create: the code creates the driver object where SBSDKInstance asks for it.
    /// </summary>
    [ComImport, Guid("D9B79F65-F862-44E9-9600-190D3CC33E28")]
    public interface SBSDKBaseClass2_4 : ISBSDKBaseClass2_4, _ISBSDKBaseClass2_3Events_Event
    {
    }
}

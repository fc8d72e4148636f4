namespace SBSDKComWrapperLib {
    /// <summary>
    /// Dual COM interface over the board's input and settings API. TypeLibType 4288 is FDual,
    /// FNonExtensible and FDispatchable together, so callers may bind either through the vtable or
    /// through IDispatch by DispId.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("D9B79F65-F862-44E9-9600-190D3CC33E28")]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(4288))]
    public interface ISBSDKBaseClass2_4 {
        /// <summary>
        /// InternalCall plus ComImport means the runtime forwards each call to the COM object.
        /// There is no managed body, and a failing HRESULT surfaces as a COMException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void SBSDKAttach([System.Runtime.InteropServices.In] int hWnd, [System.Runtime.InteropServices.In] bool bSendXMLAnnotations);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        void SBSDKAttachWithMsgWnd([System.Runtime.InteropServices.In] int hWnd, [System.Runtime.InteropServices.In] bool bSendXMLAnnotations, [System.Runtime.InteropServices.In] int hWndProcessData);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void SBSDKDetach([System.Runtime.InteropServices.In] int hWnd);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        int SBSDKGetXYDestinationWnd();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        void SBSDKProcessData();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(6)]
        SBSDKComWrapperLib._SBCSDK_TOOL_TYPE SBSDKGetToolType([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(7)]
        void SBSDKGetToolColor([System.Runtime.InteropServices.In] int iPointerID, out int red, out int green, out int blue);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(8)]
        float SBSDKGetToolOpacity([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(9)]
        void SBSDKGetToolFillColor([System.Runtime.InteropServices.In] int iPointerID, out int red, out int green, out int blue);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        float SBSDKGetToolFillOpacity([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(11)]
        int SBSDKGetToolWidth([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(12)]
        bool SBSDKIsABoardConnected();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(13)]
        int SBSDKGetConnectedBoardCount();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(14)]
        int SBSDKGetBoardCount();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(15)]
        bool SBSDKIsBoardProjected([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(16)]
        int SBSDKGetBoardNumberFromPointerID([System.Runtime.InteropServices.In] int iPointerID);

        /// <summary>
        /// The bool result and the four out values come back from one call. The out values are read
        /// only together with the returned flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(17)]
        bool SBSDKGetSoftwareVersion(out int iMajor, out int iMinor, out int iUpdate, out int iBuild);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(18)]
        int SBSDKGetCurrentBoard();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(19)]
        void SBSDKGetCurrentTool();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(20)]
        void SBSDKSetSendMouseEvents([System.Runtime.InteropServices.In] int hAttachedWnd, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG iTools, [System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(21)]
        void SBSDKSetSendXMLToolChanges([System.Runtime.InteropServices.In] bool bSendXMLToolChanges);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(22)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SBSDKGetXMLToolStr([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(23)]
        SBSDKComWrapperLib._SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(24)]
        bool SBSDKIsConnected();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(25)]
        void SBSDKGetMultiPointerMode([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(26)]
        void SBSDKSetMultiPointerMode([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] bool bOn);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(27)]
        void SBSDKSetToolXMLStr([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrXMLTool);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(28)]
        void SBSDKRegisterProjectedWindowByName([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrWindowTitle, [System.Runtime.InteropServices.In] bool bSendXMLAnnotations);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(29)]
        SBSDKComWrapperLib._SBCSDK_PEN_TRAY_TOOL SBSDKGetPenTrayToolType([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(30)]
        void SBSDKRegisterDataMonitor();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(31)]
        SBSDKComWrapperLib._SBCSDK_MOUSE_STATE SBSDKGetMouseState();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(32)]
        void SBSDKSetMouseState([System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_MOUSE_STATE mouseState);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(33)]
        bool SBSDKIsBoardDViT([System.Runtime.InteropServices.In] int iBoardNumber);

        /// <summary>
        /// Per-board tracker mode is switched by a bool. The Ex interface exposes the same control
        /// as separate start and stop methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(35)]
        void SBSDKSetDViTTrackerMode([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] bool bOn);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(36)]
        void SBSDKSendMultiPointContacts([System.Runtime.InteropServices.In] bool bOn);

        /// <summary>
        /// A single call fills fourteen out values for the contact at iIndex. The argument order
        /// must match the type library exactly, because values of the same type, such as the
        /// floats, would silently land in the wrong variables if swapped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(37)]
        void SBSDKGetContactData([System.Runtime.InteropServices.In] int iIndex, out int hWnd, out SBSDKComWrapperLib._SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(38)]
        void SBSDKSendGestures([System.Runtime.InteropServices.In] int hWnd, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_GESTURE_EVENT_FLAG iFlag, [System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(39)]
        void SBSDKCaptureContacts([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_CAPTURE_FLAG iFlag);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(40)]
        void SBSDKAllowFocusForSDKContacts([System.Runtime.InteropServices.In] int hWnd, [System.Runtime.InteropServices.In] bool bAllowFocus);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(41)]
        void SBSDKGetBoardCapabilities([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_BOARD_CAPABILITIES iCapability);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(42)]
        int SBSDKGetAttachedWndCount();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(43)]
        int SBSDKGetAttachedWndAtIndex([System.Runtime.InteropServices.In] int index);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(44)]
        void SBSDKSendXMLAnnotation([System.Runtime.InteropServices.In] int uRemoteId, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrXMLAnnot);

        /// <summary>
        /// The rectangle comes back as origin plus size. SBSDKGetBoardDisplayRectangle on the Ex
        /// interface returns edges instead, in top, left, bottom, right order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(45)]
        void SBSDKGetBoardOrientRect([System.Runtime.InteropServices.In] int iBoardNumber, out int x, out int y, out int width, out int height);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(46)]
        void SBSDKSetToReceiveProximityData([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] bool bOn);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(47)]
        void SBSDKGetBoardDoubleSetting([System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_GET_BOARD_DOUBLE_SETTING iSetting, [System.Runtime.InteropServices.In] int iBoardNumber, out double dValue);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(48)]
        void SBSDKGetPenTrayToolTypeEx([System.Runtime.InteropServices.In] int iPointerID, out SBSDKComWrapperLib._SBCSDK_PEN_TRAY_TOOL iPenTrayTool);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(49)]
        void SBSDKIsDeviceHIDOnly([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(50)]
        void SBSDKGetIntHardwareParameter([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_INT_HARDWARE_PARAMETER iParameter);
    }

    /// <summary>
    /// A separate interface holding one application-level setting. It is obtained from the same
    /// object by casting, which performs a COM QueryInterface.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(4288))]
    [System.Runtime.InteropServices.Guid("7B2CCA43-F450-42CD-AFF8-3E9F49D706B7")]
    public interface ISBSDKBaseClass2_4_AppSettings {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void SBSDKSetApplicationSetting([System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_APP_SETTING iSetting, [System.Runtime.InteropServices.In] int iValue);
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(4288))]
    [System.Runtime.InteropServices.Guid("45C7278B-6100-4ED2-A37B-B3030FBBAED0")]
    public interface ISBSDKBaseClass2_4_Private {
        /// <summary>
        /// This unlocks the further members of the private interface. The key is passed as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void UnlockAPI([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrKey);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        void SBSDKSendVolumeMuteEvents([System.Runtime.InteropServices.In] bool bOn);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void SBSDKSetVolume([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_VOLUME_DEVICE iDevice, [System.Runtime.InteropServices.In] float fVolume);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        void SBSDKSetMute([System.Runtime.InteropServices.In] int iBoardNumber, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_MUTE_DEVICE iDevice, [System.Runtime.InteropServices.In] bool bOn);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        void SBSDKGetBoardModelNumber([System.Runtime.InteropServices.In] int iBoardNumber, out byte bModelNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(6)]
        void SBSDKGetPenTrayExists([System.Runtime.InteropServices.In] int iBoardNumber);
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(4288))]
    [System.Runtime.InteropServices.Guid("60B8FB26-3ECC-459D-BE45-F1095EC568FC")]
    public interface ISBSDKBaseClass2_4_SendToolChanges {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void SBSDKSendToolChanges([System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_TOOL_CHANGE_TYPE iSendToolChanges);
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(4288))]
    [System.Runtime.InteropServices.Guid("E4D6CBD1-EE76-4E56-B6D6-4D36176BF65F")]
    public interface ISBSDKBaseClass2_4_VideoCapture {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void SBSDKSendVideoDisplayWindow([System.Runtime.InteropServices.In] int hAttachedWnd, [System.Runtime.InteropServices.In] bool iActive, [System.Runtime.InteropServices.In] int iBoardNum);
    }

    /// <summary>
    /// This is an earlier dual interface with its own GUID, vtable order and DispIds. Methods
    /// sharing a name with ISBSDKBaseClass2_4 have different DispIds here (for example
    /// SBSDKGetToolType is 2, not 6), so DispIds must not be copied between the two.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType((System.Int16)(4288))]
    [System.Runtime.InteropServices.Guid("54EE21D3-6D4B-473B-BB82-0034DF1D2F1E")]
    public interface ISBSDKBaseClassEx {
        /// <summary>
        /// Declaration order defines this interface's vtable independently of ISBSDKBaseClass2_4.
        /// For example, SBSDKDetach sits at DispId 14 here rather than 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void SBSDKAttach([System.Runtime.InteropServices.In] int hWnd, [System.Runtime.InteropServices.In] bool bSendXMLAnnotations);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        SBSDKComWrapperLib._SBCSDK_TOOL_TYPE SBSDKGetToolType([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void SBSDKGetToolColor([System.Runtime.InteropServices.In] int iPointerID, out int red, out int green, out int blue);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        float SBSDKGetToolOpacity([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        void SBSDKGetToolFillColor([System.Runtime.InteropServices.In] int iPointerID, out int red, out int green, out int blue);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(6)]
        float SBSDKGetToolFillOpacity([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(7)]
        int SBSDKGetToolWidth([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(8)]
        bool SBSDKIsABoardConnected();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(9)]
        int SBSDKGetConnectedBoardCount();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        int SBSDKGetBoardCount();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(11)]
        bool SBSDKIsBoardProjected([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(12)]
        int SBSDKGetBoardNumberFromPointerID([System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(13)]
        bool SBSDKGetSoftwareVersion(out int iMajor, out int iMinor, out int iUpdate, out int iBuild);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(14)]
        void SBSDKDetach([System.Runtime.InteropServices.In] int hWnd);

        /// <summary>
        /// The handle comes back in an out parameter rather than as a return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(15)]
        void SBSDKGetDestinationWnd(out int hWnd);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(16)]
        void SBSDKSetSendMouseEvents([System.Runtime.InteropServices.In] int hAttachedWnd, [System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_MOUSE_EVENT_FLAG iTools, [System.Runtime.InteropServices.In] int iPointerID);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(17)]
        int SBSDKGetCurrentBoard();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(18)]
        void SBSDKGetCurrentTool();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(19)]
        void SBSDKRegisterDataMonitor();

        /// <summary>
        /// Tracker mode is started and stopped by separate calls per board number, instead of one
        /// call taking a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(20)]
        void SBDViTStartTrackerMode([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(21)]
        void SBDViTStopTrackerMode([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(22)]
        bool SBSDKIsBoardDViT([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(23)]
        SBSDKComWrapperLib._SBCSDK_BOARD_STATUS SBSDKGetBoardStatus([System.Runtime.InteropServices.In] int iBoardNumber);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(24)]
        bool SBSDKIsConnected();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(25)]
        SBSDKComWrapperLib._SBCSDK_MOUSE_STATE SBSDKGetMouseState();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(26)]
        void SBSDKSetMouseState([System.Runtime.InteropServices.In] SBSDKComWrapperLib._SBCSDK_MOUSE_STATE iMouseState);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(27)]
        void SBSDKGetMultiPointerMode([System.Runtime.InteropServices.In] int iBoardNumber);

        /// <summary>
        /// Edges come back in top, left, bottom, right order, not the more common left, top, right,
        /// bottom. Width and height are derived as right minus left and bottom minus top; for
        /// example, left 0, right 1920, top 0 and bottom 1080 give 1920 by 1080.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(28)]
        bool SBSDKGetBoardDisplayRectangle([System.Runtime.InteropServices.In] int iBoardNumber, out int piTop, out int piLeft, out int piBottom, out int piRight);
    }
}

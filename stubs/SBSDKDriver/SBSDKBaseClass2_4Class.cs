// Stands in for the board driver's COM class (SBSDKBaseClass2_4 of the interop library). The
// driver is a device: this one stands for one attached board, board 1, over the primary display;
// every pointer is on it. It answers no per-board query by event, so the board reads as having no
// pen tray, no touch recognition, no pen id, not HID-only, model and width unknown. A tool given
// with SBSDKSetToolXMLStr is kept, returned by SBSDKGetXMLToolStr and reported back at once with
// OnXMLToolChange for the board (again on SBSDKSendToolChanges) while XML tool changes are asked
// for. It raises no contacts: ink comes from Windows' own mouse and stylus input. With the
// environment variable SBSDKDRIVER_NO_BOARD set (not empty) it reports no board, and tools on board 0.
using System;
using SBSDKComWrapperLib;

namespace SBSDKDriver
{
    /// <summary>
    /// The board number is read from the environment once, at construction, so changing the
    /// variable later does not affect this instance. SBSDKSendToolChanges called before any tool
    /// was set reports nothing, because ReportTool skips a null tool.
    /// </summary>
    public class SBSDKBaseClass2_4Class : SBSDKBaseClass2_4, ISBSDKBaseClass2_4_Private, ISBSDKBaseClass2_4_SendToolChanges, _ISBSDKBaseClass2_4PrivateEvents_Event
    {
        public event _ISBSDKBaseClass2_3Events_OnXMLToolChangeEventHandler OnXMLToolChange;
        public event _ISBSDKBaseClass2_3Events_OnMultiPointContactEventHandler OnMultiPointContact;
        public event _ISBSDKBaseClass2_3Events_OnBoardStatusChangeEventHandler OnBoardStatusChange;
        public event _ISBSDKBaseClass2_3Events_OnXMLAnnotationEventHandler OnXMLAnnotation;
        public event _ISBSDKBaseClass2_3Events_OnDViTMultiPointerModeEventHandler OnDViTMultiPointerMode;
        public event _ISBSDKBaseClass2_4PrivateEvents_OnVolumeEventHandler OnVolume;
        public event _ISBSDKBaseClass2_4PrivateEvents_OnMuteEventHandler OnMute;
        public event _ISBSDKBaseClass2_4PrivateEvents_OnBubbleNotificationEventHandler OnBubbleNotification;
        public event _ISBSDKBaseClass2_4PrivateEvents_OnPenTrayExistsEventHandler OnPenTrayExists;
        public event _ISBSDKBaseClass2_4PrivateEvents_OnGetDeviceIsHIDOnlyEventHandler OnGetDeviceIsHIDOnly;
        public event _ISBSDKBaseClass2_4PrivateEvents_OnGetIntHardwareParameterEventHandler OnGetIntHardwareParameter;

        private readonly int _board = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SBSDKDRIVER_NO_BOARD")) ? 1 : 0;
        private bool _sendXMLToolChanges;
        private string _toolXml;

        private void ReportTool()
        {
            if (_sendXMLToolChanges && _toolXml != null)
                OnXMLToolChange?.Invoke(_board, _toolXml);
        }

        public void SBSDKAttach(int hWnd, bool bSendXMLAnnotations) { }
        public void SBSDKAttachWithMsgWnd(int hWnd, bool bSendXMLAnnotations, int hWndProcessData) { }
        public void SBSDKDetach(int hWnd) { }
        public int SBSDKGetXYDestinationWnd() { return 0; }
        public void SBSDKProcessData() { }
        public _SBCSDK_TOOL_TYPE SBSDKGetToolType(int iPointerID) { return default(_SBCSDK_TOOL_TYPE); }
        public void SBSDKGetToolColor(int iPointerID, out int red, out int green, out int blue) { red = 0; green = 0; blue = 0; }
        public float SBSDKGetToolOpacity(int iPointerID) { return 0; }
        public void SBSDKGetToolFillColor(int iPointerID, out int red, out int green, out int blue) { red = 0; green = 0; blue = 0; }
        public float SBSDKGetToolFillOpacity(int iPointerID) { return 0; }
        public int SBSDKGetToolWidth(int iPointerID) { return 0; }
        public bool SBSDKIsABoardConnected() { return _board != 0; }
        public int SBSDKGetConnectedBoardCount() { return _board; }
        public int SBSDKGetBoardCount() { return _board; }
        public bool SBSDKIsBoardProjected(int iPointerID) { return false; }
        public int SBSDKGetBoardNumberFromPointerID(int iPointerID) { return _board; }
        public bool SBSDKGetSoftwareVersion(out int iMajor, out int iMinor, out int iUpdate, out int iBuild) { iMajor = 0; iMinor = 0; iUpdate = 0; iBuild = 0; return false; }
        public int SBSDKGetCurrentBoard() { return _board; }
        public void SBSDKGetCurrentTool() { }
        public void SBSDKSetSendMouseEvents(int hAttachedWnd, _SBCSDK_MOUSE_EVENT_FLAG iTools, int iPointerID) { }
        public void SBSDKSetSendXMLToolChanges(bool bSendXMLToolChanges) { _sendXMLToolChanges = bSendXMLToolChanges; }
        public string SBSDKGetXMLToolStr(int iPointerID) { return _toolXml; }
        public _SBCSDK_BOARD_STATUS SBSDKGetBoardStatus(int iBoardNumber) { return iBoardNumber == 1 && _board == 1 ? _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_ATTACHED : _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_DETACHED; }
        public bool SBSDKIsConnected() { return false; }
        public void SBSDKGetMultiPointerMode(int iBoardNumber) { }
        public void SBSDKSetMultiPointerMode(int iBoardNumber, bool bOn) { }
        public void SBSDKSetToolXMLStr(string bstrXMLTool) { _toolXml = bstrXMLTool; ReportTool(); }
        public void SBSDKRegisterProjectedWindowByName(string bstrWindowTitle, bool bSendXMLAnnotations) { }
        public _SBCSDK_PEN_TRAY_TOOL SBSDKGetPenTrayToolType(int iPointerID) { return default(_SBCSDK_PEN_TRAY_TOOL); }
        public void SBSDKRegisterDataMonitor() { }
        public _SBCSDK_MOUSE_STATE SBSDKGetMouseState() { return default(_SBCSDK_MOUSE_STATE); }
        public void SBSDKSetMouseState(_SBCSDK_MOUSE_STATE mouseState) { }
        public bool SBSDKIsBoardDViT(int iBoardNumber) { return false; }
        public void SBSDKSetDViTTrackerMode(int iBoardNumber, bool bOn) { }
        public void SBSDKSendMultiPointContacts(bool bOn) { }
        public void SBSDKGetContactData(int iIndex, out int hWnd, out _SBCSDK_CONTACT_STATE iState, out int lTimeStamp, out int iId, out float fX, out float fY, out float fVelocityX, out float fVelocityY, out float fWidth, out float fHeight, out float fPCAAngle, out float fIntensity, out float fPCAWidth, out float fPCAHeight) { hWnd = 0; iState = default(_SBCSDK_CONTACT_STATE); lTimeStamp = 0; iId = 0; fX = 0; fY = 0; fVelocityX = 0; fVelocityY = 0; fWidth = 0; fHeight = 0; fPCAAngle = 0; fIntensity = 0; fPCAWidth = 0; fPCAHeight = 0; }
        public void SBSDKSendGestures(int hWnd, _SBCSDK_GESTURE_EVENT_FLAG iFlag, int iBoardNumber) { }
        public void SBSDKCaptureContacts(int iBoardNumber, _SBCSDK_CAPTURE_FLAG iFlag) { }
        public void SBSDKAllowFocusForSDKContacts(int hWnd, bool bAllowFocus) { }
        public void SBSDKGetBoardCapabilities(int iBoardNumber, _SBCSDK_BOARD_CAPABILITIES iCapability) { }
        public int SBSDKGetAttachedWndCount() { return 0; }
        public int SBSDKGetAttachedWndAtIndex(int index) { return 0; }
        public void SBSDKSendXMLAnnotation(int uRemoteId, string bstrXMLAnnot) { }
        public void SBSDKGetBoardOrientRect(int iBoardNumber, out int x, out int y, out int width, out int height)
        {
            var r = SBSDKGetBoardStatus(iBoardNumber) == _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_ATTACHED ? System.Windows.Forms.Screen.PrimaryScreen.Bounds : System.Drawing.Rectangle.Empty;
            x = r.X; y = r.Y; width = r.Width; height = r.Height;
        }
        public void SBSDKSetToReceiveProximityData(int iBoardNumber, bool bOn) { }
        public void SBSDKGetBoardDoubleSetting(_SBCSDK_GET_BOARD_DOUBLE_SETTING iSetting, int iBoardNumber, out double dValue) { dValue = 0; }
        public void SBSDKGetPenTrayToolTypeEx(int iPointerID, out _SBCSDK_PEN_TRAY_TOOL iPenTrayTool) { iPenTrayTool = default(_SBCSDK_PEN_TRAY_TOOL); }
        public void SBSDKIsDeviceHIDOnly(int iBoardNumber) { }
        public void SBSDKGetIntHardwareParameter(int iBoardNumber, _SBCSDK_INT_HARDWARE_PARAMETER iParameter) { }

        public void UnlockAPI(string bstrKey) { }
        public void SBSDKSendVolumeMuteEvents(bool bOn) { }
        public void SBSDKSetVolume(int iBoardNumber, _SBCSDK_VOLUME_DEVICE iDevice, float fVolume) { }
        public void SBSDKSetMute(int iBoardNumber, _SBCSDK_MUTE_DEVICE iDevice, bool bOn) { }
        public void SBSDKGetBoardModelNumber(int iBoardNumber, out byte bModelNumber) { bModelNumber = 0; }
        public void SBSDKGetPenTrayExists(int iBoardNumber) { }
        public void SBSDKSendToolChanges(_SBCSDK_TOOL_CHANGE_TYPE iSendToolChanges) { ReportTool(); }
    }
}

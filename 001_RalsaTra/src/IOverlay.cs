using System;
using SMARTInkWindowTracker;

using DraveZo;
using DraleRix;
using DraleRix.Events;

namespace RalsaTra
{
    /// <summary>
    /// Identity of an overlay plugin, given as a name and a numeric version.
    /// </summary>
    public class OverlayInfo
    {
        public double Version { get; set; }
        public string Identifier { get; set; }

        public OverlayInfo() { }
        /// <summary>
        /// Version defaults to 0.0 when omitted.
        /// </summary>
        public OverlayInfo(string identifier, double version = 0.0) 
        {
            this.Identifier = identifier;
            this.Version = version;
        }

        /// <summary>
        /// Two null identifiers count as the same, and a null argument never does. Comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public bool HasSameIdentifier(OverlayInfo oInfo)
        {
            return oInfo != null && ((this.Identifier != null && oInfo.Identifier != null) ? this.Identifier.Equals(oInfo.Identifier) :
                                                                                            this.Identifier == oInfo.Identifier);
        }

        /// <summary>
        /// Different identifiers are never newer, whatever their versions are.
        /// </summary>
        public bool IsNewerThan(OverlayInfo oInfo)
        {
            return this.HasSameIdentifier(oInfo) && ( this.Version > oInfo.Version);
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is OverlayInfo) {
                OverlayInfo oInfo = (OverlayInfo)obj;
                // Exact double comparison. For example, 1.1 and 1.10000001 are not equal.
                return oInfo.Version == this.Version && this.HasSameIdentifier(oInfo);
            } else  {
                return false;
            }
        }

        /// <summary>
        /// Uses the same fields as Equals, so equal objects give equal hashes. For example,
        /// "NullOverlay" with version 1.0 hashes the string "NullOverlay1".
        /// </summary>
        public override int GetHashCode()
        {
            String s = Identifier + Version;
            return s.GetHashCode();
        }

    }

    public interface IOverlay
    {
        /// <summary>
        /// A method to retrieve information about the overlay as displayed in the SMART Ink Settings window
        /// </summary>
        /// <returns></returns>
        OverlayInfo GetOverlayInfo();

        /// <summary>
        /// The main entry point for the plugin, called by the OverlayManager when a the window tracker 
        /// advises a window is behing created that matches the rules for that plugin.
        /// The template for this function is:
        /// {
        ///     IOverlay myOverlay = new MyOverlay();
        ///     myOverlay.Show();
        ///     return myOverlay;
        /// }
        /// </summary>
        /// <param name="helper">an interface object provided by the overlay manager for interating with SMART Ink, check IOverlayHelper for details</param>
        /// <param name="processInfo">contains basic process information such as the process' name, and on 32bit machines the process's full path</param>
        /// <param name="windowTracker">an interface object provided by the overlay manager where the overlay requests information about the hwnd it is watching
        ///                         signing up for information such as the window's client rectangle is required, any additional event signups beyond those
        ///                         required by SMART Ink (ForgroundHwndChange, MinimizeStartEvent, MinimizeEndEvent, LocationEvent(probably), RestoreEvent, ZOrderEvent)
        ///                         can be made using this interface object</param>
        /// <returns></returns>
        IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker);

        /// <summary>
        /// called by SMART Ink when an event requires the overlay window becomes visible
        /// </summary>
        void Show();

        /// <summary>
        /// called by SMART Ink when an event requires the overlay window becomes hidden
        /// </summary>
        void Hide();

        /// <summary>
        /// called by SMART Ink when the overlay manager deems it necessary to close and outlive the overlay and unload the plugin
        /// </summary>
        void Close();

        /// <summary>
        /// called by SMARTInk to set the overlay into a given input mode, this alerts the overlay topushing input to SMART Board
        /// mode (which absorbes ink events in the overlay and sends them to SMART Board) or OverlayMode (which leaves the ink in the overlay).
        /// </summary>
        /// <param name="mode"></param>
        void SetOverlayMode(OverlayMode mode);

        /// <summary>
        /// Called by SMART Ink when the overlay manager requests the overlay clear it's current ink
        /// </summary>
        void ClearInk();

        /// <summary>
        /// Called by SMART Ink when it needs to know if there is a viable stroke on screen.
        /// </summary>
        /// <returns></returns>
        bool HasVisibleInk();

        /// <summary>
        /// not sure why, but this still needs to be part of the interface.
        /// </summary>
        void OnNBTransparentModeChanged();

        /// <summary>
        /// Used to change the overlay settings
        /// </summary>
        /// <param name="settingSubtype"></param>
        /// <param name="newValue"></param>
        void SettingUpdated(string settingSubtype, object newValue);
        /// <summary>
        /// Called to pass overlay options from the SDK. A NullOverlay ignores them.
        /// </summary>
        void Configure(SMARTInkSDK.OverlayOptions opts);
        /// <summary>
        /// Sets the drawing area in WPF coordinates. A NullOverlay ignores it.
        /// </summary>
        void SetViewport(System.Windows.Rect viewport);

        /// <summary>
        /// the overlay must be able to return a valid window handle in any state.  this method is usually implemented by:
        /// {
        ///     return m_window.Handle; 
        /// }
        /// </summary>
        /// <returns></returns>
        IntPtr GetWindowHandle();

        /// <summary>
        /// called so we know not to loose the dropdown when SMART Ink steals focus (Simple overlay does this now)
        /// </summary>
        /// <returns></returns>
        Boolean IsContextMenuShown();

        /// <summary>
        /// A NullOverlay always returns false here, because it never closes.
        /// </summary>
        Boolean IsClosed { get; }
    }

    /// <summary>
    /// Services the overlay manager gives each overlay in CreateOverlay, covering board tools,
    /// pointer lookups, running-application checks and messages to add-ins.
    /// </summary>
    public interface IOverlayHelper
    {
        /// <summary>
        /// this is how the overlay informs other objects (host, SMARTInk, AddinManager) that the overlay status has changed
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="bHasInk"></param>
        void OverlayInkStateChanged(IntPtr hWnd, bool bHasInk);

        PrivilegedAccessClient GetPrivilegedAccessClient();

        /// <summary>
        /// Gets the correct tool to use with the specified touch or pen id is is associated with.
        /// </summary>
        /// <param name="pointerId">The touch or pen pointer id.</param>
        /// <returns>The tool to use.</returns>
        InkTool GetToolForPointerId(int pointerId);
        /// <summary>
        /// Like GetToolForPointerId, but for the pen tool on that pointer.
        /// </summary>
        InkTool GetPenToolForPointerId(int pointerId);
        /// <summary>
        /// Maps a touch or pen pointer to the board that produced it.
        /// </summary>
        int GetBoardIdFromPointerId(int pointerId);
        bool SupportsTouchRecognition(int boardNum);
        bool SupportsTouchInput(int boardNum);
        bool SupportsPenId(int boardNum);

        event ToolChangedExHandler OnToolChange;
        event BoardNumberChangeHandler BoardNumberChanged;
        event CalligraphicInkChangeHandler CalligraphicInkChanged;

        /// <summary>
        /// The color defaults to default(Color), which is all zeros, and width 0 is passed through
        /// unchanged.
        /// </summary>
        void SetSBSDKTool(DraveZo.SBSDK.InputType inputType, ToolType tool, int width = 0, System.Windows.Media.Color color = new System.Windows.Media.Color(), bool isHighlighter = false);
        /// <summary>
        /// Same as SetSBSDKTool, but for one board picked by id.
        /// </summary>
        void SetSBSDKToolEx(int boardId, DraveZo.SBSDK.InputType inputType, ToolType tool, int width = 0, System.Windows.Media.Color color = new System.Windows.Media.Color(), bool isHighlighter = false);
        void SetSBSDKToolFromXML(int boardNum, string xmlTool);
        void SetAllOverlayModes(OverlayMode mode);

        bool GetBoardDriversCalligraphicInkSetting();

        void SendAddinMessage(IntPtr m_hWndAttached, System.Collections.Generic.Dictionary<string, string> messageData, bool hWndIsFullScreenWnd);
        void AskAddinToShowPenToolRibbon(int boardId);

        SBSDKConnector GetSBSDKConnector();

        /// <summary>
        /// Finds the overlay that hosts the given window.
        /// </summary>
        IOverlay GetOverlayForWindow(IntPtr hWnd);
        IntPtr GetOverlayTargetWindow(IntPtr hWnd);
        void NewNoteWindowCreated(int pointerId, IntPtr hWnd);
        
        bool IsOrientRunning();
        bool IsNotebookRunning();
        bool IsMPRunning();
        bool IsAddinEnabledOfficeRunning();
        System.Windows.Media.Color GetPenHWColorFromPointerId(int pointerId);
        /// <summary>
        /// Asks the manager to remove every overlay for the given process.
        /// </summary>
        void RemoveOverlaysByRequest(IProcessInfo process);
        void RequestShutdownSMARTInk();

        /// <summary>
        /// True when a full-screen tool window (e.g. a slide show) covers the display; its handle
        /// is returned in hWnd.
        /// </summary>
        bool IsFullScreenToolRunning(string displayId, out IntPtr hWnd);
        DraveZo.BrushPattern.BrushPatternMap GetBrushPatternMap(int pointerId);
        /// <summary>
        /// A HID or mouse pointer went down in hWnd at the screen point pt.
        /// </summary>
        void HIDOrMouseContactDown(int boardId, int pointerId, IntPtr hWnd, System.Windows.Point pt);
    }
}

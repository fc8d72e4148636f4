using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Shapes;
using InkToolbars;
using VellaNia;
using VellaNia.Events;
using DraveZo;
using DraveZo.SBSDK;
using DraveZo.Tracker;
using DraleRix;
using DraleRix.Events;
using SMARTInkWindowTracker;
using VelleVioWindowTracker;
using RalsaTra;
using BelnoRex;
using MixpanelUsage;
using System.Windows.Automation;
using DraveZo.BrushPattern;
using ScreenCaptureLib;
using InkToolbars.View.BoardAwareControls;
using InputType = DraveZo.SBSDK.InputType;

namespace BelnoRex
{
    public partial class SMARTNote : DPIAwareWindow, IToolSource, ISBSDKToolChanger
    {
        private const double NoteResizeThreshold = 9; //used instead of QuickToolsShowStylusDistanceThreshold, which is used in IS. 
        private bool m_bWindowResizing = false;
        private System.Windows.Point m_lastResizePoint;
        private IOverlayHelper m_helper;
        private System.Windows.Media.SolidColorBrush visibleToMouseBrush;

        // board aware
        BoardAwareConsumer _boardAwareConsumer;

        private DisplayUtils _displayUtils;
        private double pixelsPerCM = 25.6;
        private ToolbarSize _showSize;
        private DateTime _createTime;
        private bool _bNoteCaptured = false;
        public int PointID { get; set; }
        private List<int> _boardIds = new List<int>();
        public List<int> BoardIDs
        {
            get
            {
                return _boardIds;
            }
            set
            {
                _boardIds = value;
                // Recomputed on every assignment because the largest toolbar size depends on the
                // whole set of boards the note overlaps.
                _showSize = m_helper.GetSBSDKConnector().GetMaxScaledToolbarSize(_boardIds);

                UpdatePixelsPerCM();

                // check whether need size override
                object o = DraveZo.Settings.GetSettingValue(null, "SizeOverride");
                // A stored size override, when present, always wins over the size computed from
                // the boards.
                if (o != null)
                    _showSize = (ToolbarSize)o;
            }
        }
        private MouseInteractionState _mouseInteractionState = MouseInteractionState.Captured;

        private double _noteOpacity = 1.0;
        public double NoteOpacity
        {
            get
            {
                return _noteOpacity;
            }
            set
            {
                _noteOpacity = value;
                SetNoteOpacity(_noteOpacity);
            }
        }

        public bool InNBTransparentMonitors { get; set; }

        public SMARTNote(IOverlayHelper helper, System.Windows.Rect frame, IBoardDataSource boardDataSource = null, bool bFromXMLAnnot = false, double width = 0.0, double height = 0.0)
        {
            // transparent visible to mouse
            visibleToMouseBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0xff, 0xff, 0xff));
            // The alpha of 1 looks transparent but still makes the layer hit-testable, so mouse
            // input reaches it when this brush is its background; a null background would let
            // clicks pass through. Freezing makes the brush read-only so the one instance can be
            // reused for every assignment.
            visibleToMouseBrush.Freeze();

            m_helper = helper;
            InitializeComponent();

            FontFamily prop = DraveZo.LocalizationUtils.GetInstance().GetProperFontFamily();
            if (prop != null)
                this.FontFamily = prop;

            m_helper.OnToolChange += new ToolChangedExHandler(note_OnToolChange);
            this.textBoxNote.IsReadOnly = true;
            this.textBoxNote.IsReadOnlyCaretVisible = false;


            this.textBoxNote.PreviewMouseDown += this.InkLayerComponent.UserControl_PreviewMouseDown;
            this.InkLayerComponent.BoardAwareInkLayerResizeNeeded += InkLayerComponent_NoteWindowResize;
            this.InkLayerComponent.VisibleInkStateChanged += new VisibleInkStateChangeHandler(InkLayerComponent_VisibleInkStateChanged);

            InkLayerComponent.ToolSource = this;
            InkLayerComponent.ToolChanger = this;
            InkLayerComponent.BoardDataSource = boardDataSource;

            InkLayerComponent.SetHelper(m_helper);

            this.gridResize.ContactDown += gridResize_ContactDown;
            this.gridResize.ContactMove += gridResize_ContactMove;
            this.gridResize.ContactUp += gridResize_ContactUp;

            MouseHook.GlobalMouseDown += new MouseHook.GlobalMouseDownHandler(Note_GlobalMouseDown);
            m_helper.BoardNumberChanged += new BoardNumberChangeHandler(OverlayHelper_BoardNumberChanged);

            ScreenCaptureLib.ScreenCapture.ScreenCaptureStateChanged += new ScreenCaptureLib.ScreenCaptureStateChangedHandler(ScreenCapture_ScreenCaptureStateChanged);
            this.overlayMenu.WindowCaptureTriggered += overlayMenu_WindowCaptureTriggered;

            m_bDefaultCalligraphic = m_helper.GetBoardDriversCalligraphicInkSetting();

            this.Left = frame.Left;
            this.Top = frame.Top;
            this.Width = frame.Width;
            this.Height = frame.Height;

            if (bFromXMLAnnot)
            {
                // Restoring from an annotation pads the saved content size and enforces a larger
                // floor, e.g. width 100 gives max(470, 555) = 555 and width 300 gives 670; height
                // 100 gives max(360, 390) = 390.
                this.Width = Math.Max(width + 370, 555);
                this.Height = Math.Max(height + 260, 390);
            }

            // Must run after the frame is applied and before the display utilities are
            // initialised, since the BoardIDs setter it may trigger fills in _showSize, which Init
            // reads below.
            CheckBoardIds();
            
            this.NoteOpacity = GetDefaultNoteOpacity();

            this.InNBTransparentMonitors = false;

            _displayUtils = new DisplayUtils();
            // If CheckBoardIds found no change in boards, _showSize still holds its default value
            // here.
            _displayUtils.Init("VellaNia", "AcetateLayer", _showSize);

            overlayMenu.IsForNote = true;

            InkLayerComponent.MarkerInkLayer.SetTouchMonitor(helper as ITouchMonitor);
        }

        // for autocapture
        private async void overlayMenu_WindowCaptureTriggered(object sender, EventArgs e)
        {
            // Only recorded here; it is reported with the note-closed statistics event.
            _bNoteCaptured = true;

            NativeInteropHelpers.ForceWindowIntoForeground(m_hWndNote);
            // The 200 ms wait runs off the UI thread so the window can come to the front and
            // repaint before its rectangle is read for the capture.
            await Task.Run(() => { System.Threading.Thread.Sleep(200); return; });
            Rect capRect = NativeInteropHelpers.GetWindowRectEx(m_hWndNote);

            await ScreenCapture.CaptureRectangle(capRect, m_helper.GetSBSDKConnector(), CaptureTarget.NoteApp);
        }

        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            base.OnStylusDown(e);

            SetNoteAsForegroundToolset(this.PointToScreen(e.GetPosition(this)));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            BoardInfo binfo = BoardInfo.GetInstance();
            foreach (int boardIndex in this.BoardIDs)
            {
                // Only boards that support mouse input alone make a mouse press claim the
                // foreground toolset; the first such board is enough, hence the early return.
                if (binfo.IsBoardOnlySupportMouse(boardIndex))
                {
                    SetNoteAsForegroundToolset(this.PointToScreen(e.GetPosition(this)));

                    return;
                }
            }
        }

        // used to set current interface in note as foreground toolset 
        private void SetNoteAsForegroundToolset(System.Windows.Point pt)
        {
            foreach (int boardindex in this.BoardIDs)
            {
                // Sent once per board the note overlaps; with an empty board list nothing is sent.
                this.m_helper.HIDOrMouseContactDown(boardindex, this.PointID, this.m_hWndNote, pt);
            }
        }

        private void ScreenCapture_ScreenCaptureStateChanged(object sender, ScreenCaptureStateEventArgs e)
        {
            if (overlayMenu != null)
            {
                if (e.CaptureState == ScreenCaptureState.CAPTURE_STARTING)
                {
                    overlayMenu.CaptureStarting();
                }
                else if (e.CaptureState == ScreenCaptureState.CAPTURE_STOPPING)
                {
                    overlayMenu.CaptureEnded();
                }
            }
        }


        public const int GWLP_USERDATA = -21;
        public IntPtr HWND { get { return m_hWndNote; } }
        IntPtr m_hWndNote;

        System.Windows.Forms.Screen m_workScreen = null;  // get work area height when resizing

        private void SetNoteOpacity(double opacity)
        {
            this.NoteTitleBar.Background.Opacity = opacity;
            this.textBoxNote.Background.Opacity = opacity;
        }

        bool? _calligraphicOverride = null;

        #region ISBSDKToolChanger Members

        public void OnContactDown(Int32 hWnd, Int32 contactId, System.Windows.Point pt, Size size)
        {
            // _boardAwareConsumer is created in NoteWindow_Loaded, so these contact callbacks must
            // not arrive before the window has loaded.
            _boardAwareConsumer.ContactDown(hWnd, contactId, pt, size);
        }

        public void OnContactUp(Int32 hWnd, Int32 contactId, System.Windows.Point pt, Size size)
        {
            _boardAwareConsumer.ContactUp(hWnd, contactId, pt, size);
        }

        public void OnContactMove(Int32 hWnd, Int32 contactId, System.Windows.Point pt, Size size)
        {
            _boardAwareConsumer.ContactMove(hWnd, contactId, pt, size);
        }

        #endregion

        void OverlayHelper_BoardNumberChanged(object sender, EventArgs e)
        {
            this.CheckBoardIds();
        }

        private async void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before the statistics are sent, so a slow or failed send never
            // keeps the note open. The duration is measured from the time set in
            // NoteWindow_Loaded.
            this.Close();

            TimeSpan duration = DateTime.Now - _createTime;

            if (MixpanelUtils.IsUsageTrackingEnabled())
            {
                await MixpanelUtils.GetInstance().SendNoteClosedEvent((int)duration.TotalSeconds, _bNoteCaptured);
            }
        }

        public void note_OnToolChange(object sender, ToolChangedExEventArgs e)
        {
            if (!IsLoaded)//note窗口还没加载（onload）的时候，不能设置画笔，会出现异常。
                return;

            // Tool changes for boards this note does not overlap are ignored; an empty board list
            // ignores them all.
            if (!this.BoardIDs.Contains(e.BoardId))
            {
                return;// Don't care unless it's a board we're interested in
            }

            InkTool tool = null;
            if (e.Tool != null)
            {
                // The note keeps its own clone instead of the sender's instance, and a null tool
                // stays null and clears the assignment.
                tool = e.Tool.Clone();
            }

            InputType inputType = SBSDKContactTypeHelper.GetInstance().InputTypeForHIDDeviceId(e.PointerId);

            if (inputType == InputType.Mouse)
            {
                // Mouse tools are taken whatever the board type; the other input types below are
                // taken only when there is no board or only HID boards.
                MouseAssignedTool = tool;
            }

            if (inputType == InputType.HIDPen && NoBoardsOrHIDOnly())
            {
                HIDPenAssignedTool = tool;
            }

            if (inputType == InputType.HID && NoBoardsOrHIDOnly())
            {
                HIDFingerAssignedTool = tool;
            }

            if (inputType == InputType.BoardInput && NoBoardsOrHIDOnly())
            {
                // The same instance goes to all three slots. Each setter runs the
                // Select-propagation check and the overlay-state update again, so the last
                // assignment decides the final state.
                InkTool clonedTool = tool;
                MouseAssignedTool = clonedTool;
                HIDPenAssignedTool = clonedTool;
                HIDFingerAssignedTool = clonedTool;
            }
        }

        void InkLayerComponent_SBAwareInkLayerLoaded(object sender, RoutedEventArgs e)
        {
            this.InkLayerComponent.Width = this.NoteFrame.Width;
            this.InkLayerComponent.Height = this.NoteFrame.Height;
        }

        private async void NoteWindow_Loaded(object sender, RoutedEventArgs e)
        {
            m_hWndNote = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Stores the value 4 in the window's GWLP_USERDATA slot as soon as the handle exists.
            NativeInterop.GetInstance().SetWindowLong(m_hWndNote, GWLP_USERDATA, 4);

            _boardAwareConsumer = new BoardAwareConsumer(this, m_helper.GetSBSDKConnector());

            // On no board, the menu is sized to the screen the note is on.
            System.Drawing.Rectangle boardRect = BoardIDs.Count > 0 ? BoardInfo.GetInstance().GetBoardRect(BoardIDs[0], ignoreTaskbar: false) : System.Windows.Forms.Screen.FromHandle(m_hWndNote).Bounds;
            overlayMenu.UpdateComponentSize(_displayUtils, boardRect.Height);

            overlayMenu.AttachedWindowPtr = m_hWndNote;
            // Claims the foreground toolset at the note's top-left corner in screen coordinates as
            // soon as the window loads.
            SetNoteAsForegroundToolset(this.PointToScreen(new System.Windows.Point(0, 0)));

            m_helper.GetSBSDKConnector().MultiPointerModeChanged += new DViTMultiPointerModeHandler(SMARTNote_MultiPointerModeChanged);

            // The creation time is taken at load, not in the constructor, so the reported open
            // duration covers only the time the note was shown.
            _createTime = DateTime.Now;

            if (MixpanelUtils.IsUsageTrackingEnabled())
            {
                await MixpanelUtils.GetInstance().SendNoteCreateEvent();
            }

            Logger.Log(LogLevel.Fine, "NoteLoaded", "after send MixPanel events");
        }

        private void SMARTNote_MultiPointerModeChanged(object sender, DViTMultiPointerModeEventArgs e)
        {
            if (e.IsOn)
                MouseAssignedTool = new SelectionTool();
        }

        private void gridResize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            gridResize.CaptureMouse();

            this.m_lastResizePoint = gridResize.PointToScreen(e.GetPosition(this.gridResize));
            // -5 is the pointer id used for the mouse throughout this class, and
            // GetToolForPointerId also treats it as mouse input.
            this.DoImgResizeMouseDown(-5);
        }

        private void gridResize_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gridResize.ReleaseMouseCapture();
            this.DoImgResizeMouseUp(-5);
        }

        void gridResize_ContactDown(int contactId, System.Windows.Point pt, Size size)
        {
            this.m_lastResizePoint = gridResize.PointToScreen(pt);
            this.DoImgResizeMouseDown(contactId);
        }

        void gridResize_ContactMove(int contactId, System.Windows.Point pt, Size size)
        {
            if (m_bWindowResizing)
            {
                System.Windows.Point ptCurr = gridResize.PointToScreen(pt);
                // Touch moves must travel more than 9 units from the last anchor before resizing,
                // which filters small contact jitter; the mouse path has no threshold.
                if (PointHelper.GetDistance(ptCurr, this.m_lastResizePoint) > NoteResizeThreshold)
                {
                    this.ResizeNoteFromResizeBtn(ptCurr);
                }
            }
        }

        void gridResize_ContactUp(int contactId, System.Windows.Point pt, Size size)
        {
            this.DoImgResizeMouseUp(contactId);
        }

        private void DoImgResizeMouseDown(int contactId)
        {
            if (contactId == -5)
            {
                imgResize.CaptureMouse();
            }

            m_bWindowResizing = true;
            System.Drawing.Point point = new System.Drawing.Point((int)this.m_lastResizePoint.X, (int)this.m_lastResizePoint.Y);
            // Fixes the screen that limits the resize at the moment the gesture starts; it is not
            // re-evaluated while dragging.
            this.m_workScreen = System.Windows.Forms.Screen.FromPoint(point);
        }

        private void DoImgResizeMouseUp(int contactId)
        {
            if (contactId == -5)
                imgResize.ReleaseMouseCapture();

            m_bWindowResizing = false;
        }


        private void imgResize_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Point ptCurr = imgResize.PointToScreen(e.GetPosition(imgResize));

            if (m_bWindowResizing)
            {
                this.ResizeNoteFromResizeBtn(ptCurr);
            }
        }

        private void ResizeNoteFromResizeBtn(System.Windows.Point curPoint)
        {
            // Called before every resize step, ahead of the window size changes below.
            InkLayerComponent.InklayerMaxPoint();

            // prevent resize with the out size mouse
            if (curPoint.X >= this.m_workScreen.Bounds.Right - 12)
            {
                // Keeps the dragged corner 12 pixels inside the right and bottom edges of the
                // screen where the resize began.
                curPoint.X = this.m_workScreen.Bounds.Right - 12;
            }

            if (curPoint.Y >= this.m_workScreen.Bounds.Bottom - 12)
            {
                curPoint.Y = this.m_workScreen.Bounds.Bottom - 12;
            }

            double offsetx = curPoint.X - this.m_lastResizePoint.X;
            double offsety = curPoint.Y - this.m_lastResizePoint.Y;

            // wpf unit, not actual pixel
            double widthTarget = this.Width;
            double heightTarget = this.Height;
            bool bIsMinTagetWidth = false;
            bool bIsMinTagetHeight = false;

            // The offsets are in device pixels and the window size is in WPF units, so they are
            // divided by the DPI factor, e.g. a 30 px drag at DPIX 1.5 adds 20 units.
            widthTarget += offsetx / DPIUtils.DPIX;
            heightTarget += offsety / DPIUtils.DPIY;

            if (widthTarget < 370)
            {
                // The minimum note size is 370 x 260 units, the same floor NoteWindowResize
                // enforces.
                this.Width = 370;
                bIsMinTagetWidth = true;
            }
            else
                this.Width = widthTarget;

            if (heightTarget < 260)
            {
                this.Height = 260;
                bIsMinTagetHeight = true;
            }
            else
                this.Height = heightTarget;

            this.UpdateLayout();

            // While clamped at the minimum, the anchor moves to the window's actual corner in
            // pixels, e.g. Left 100 + Width 370 at DPIX 1.25 gives 587.5, so a later drag outward
            // grows the note only once it passes that corner.
            if (!bIsMinTagetWidth)
                m_lastResizePoint.X = curPoint.X;
            else
                m_lastResizePoint.X = (this.Left + this.Width) * DPIUtils.DPIX;

            if (!bIsMinTagetHeight)
                m_lastResizePoint.Y = curPoint.Y;
            else
                m_lastResizePoint.Y = (this.Top + this.Height) * DPIUtils.DPIY;
        }

        public void SetFirstStroke(int pointerID, List<System.Windows.Point> firstPoints)
        {
            int count = firstPoints.Count;
            if (count > 0)
            {
                System.Windows.Point pt = TranslateDesktop2Client(this, firstPoints[0]);
                // Replays the captured points as one contact: the first as a down and the rest as
                // moves, with hWnd 0 and an empty size. An empty list sends no contact at all.
                this._boardAwareConsumer.ContactDown(0, pointerID, pt, System.Windows.Size.Empty);

                for (int i = 1; i < count; i++)
                {
                    pt = TranslateDesktop2Client(this, firstPoints[i]);
                    this._boardAwareConsumer.ContactMove(0, pointerID, pt, System.Windows.Size.Empty);
                }
            }

            this.UpdateLayout();
            // With direction None no case in the resize switch matches, so this only enforces the
            // 370 x 260 minimum and re-applies Left and Top after the layout pass.
            InkLayerComponent_NoteWindowResize(this, new ParentWindowResizeNeededEventArgs(ExpansionRelativeLocation.None, 1));
        }

        public static System.Windows.Point TranslateDesktop2Client(SMARTNote noteWindow, System.Windows.Point point)
        {
            System.Windows.Point value = point;

            try
            {
                // PointFromScreen needs a presentation source, so before the window is shown, or
                // if conversion throws, the point is returned unchanged in desktop coordinates.
                if (PresentationSource.FromVisual(noteWindow) != null)
                {
                    // translate to coords relative to current window
                    value = noteWindow.PointFromScreen(value);
                    // PointFromScreen yields WPF units, and this multiplies them back to device
                    // pixels, e.g. 40 units at DPI 1.5 gives 60.
                    value = new System.Windows.Point(value.X * DPIUtils.DPIX, value.Y * DPIUtils.DPIY);
                }
            }
            catch (Exception x)
            {
                Logger.LogException("SMARTNote:TranslateDesktop2Client", x);
            }

            return value;
        }

        void InkLayerComponent_NoteWindowResize(object sender, ParentWindowResizeNeededEventArgs e)
        {
            ExpansionRelativeLocation where = e.Towards;
            int factor = e.Factor;

            // only support 4 independent directions which is more suitable to note
            // factor is added for multiple parent window resizing
            if (where == ExpansionRelativeLocation.NorthEastModeWithYExpansion)
            {
                // A diagonal request is split in two. The horizontal growth runs first through a
                // recursive call, then the vertical growth runs below using the window's updated
                // geometry.
                this.InkLayerComponent_NoteWindowResize(this, new ParentWindowResizeNeededEventArgs(ExpansionRelativeLocation.NorthEast, factor));
                where = ExpansionRelativeLocation.North;
            }
            else if (where == ExpansionRelativeLocation.SouthEast)
            {
                this.InkLayerComponent_NoteWindowResize(this, new ParentWindowResizeNeededEventArgs(ExpansionRelativeLocation.NorthEast, factor));
                where = ExpansionRelativeLocation.South;
            }
            else if (where == ExpansionRelativeLocation.NorthWestModeWithYExpansion)
            {
                this.InkLayerComponent_NoteWindowResize(this, new ParentWindowResizeNeededEventArgs(ExpansionRelativeLocation.NorthWest, factor));
                where = ExpansionRelativeLocation.North;
            }
            else if (where == ExpansionRelativeLocation.SouthWest)
            {
                this.InkLayerComponent_NoteWindowResize(this, new ParentWindowResizeNeededEventArgs(ExpansionRelativeLocation.NorthWest, factor));
                where = ExpansionRelativeLocation.South;
            }

            // The display is picked from the note's centre, so a note straddling two displays is
            // limited by the display holding its midpoint.
            Rect displayRect = DisplayMapper.GetDisplayRectFromPointWPF(new System.Windows.Point(this.Left + this.Width / 2, this.Top + this.Height / 2));

            double needExtension = 0;

            // Each step grows the note by 70 units per factor, e.g. factor 2 gives 140.
            double extension = 70 * factor;

            double left = this.Left, top = this.Top, width = this.ActualWidth, height = this.ActualHeight;

            switch (where)
            {
                case ExpansionRelativeLocation.NorthWest:
                    // Near the display edge, growth stops at the edge, e.g. with Left 30 units
                    // from the edge, the note grows 30 and its left side lands on the edge.
                    if (this.Left - displayRect.Left < extension)
                    {
                        needExtension = this.Left - displayRect.Left;
                        left = displayRect.Left;
                        width = width + (int)needExtension;
                    }
                    else
                    {
                        needExtension = extension;
                        left = left - needExtension;
                        width = width + needExtension;
                    }
                    break;

                case ExpansionRelativeLocation.NorthEast:
                    double width_plus = width;

                    // The 20-unit margin is used only to decide whether the space is short; when
                    // it is, the note grows all the way to the edge. E.g. right 1920, Left 1500,
                    // width 380 leaves 40, and 40 - 20 = 20 < 70, so it grows 40.
                    if (displayRect.Right - this.Left - width_plus - 20 < extension)
                    {
                        needExtension = displayRect.Right - this.Left - width_plus;
                    }
                    else
                    {
                        needExtension = extension;
                    }

                    width += needExtension;
                    break;

                case ExpansionRelativeLocation.North:
                    if (this.Top - displayRect.Top < extension)
                    {
                        needExtension = this.Top - displayRect.Top;
                        top = displayRect.Top;
                        height = height + (int)needExtension;
                    }
                    else
                    {
                        needExtension = extension;
                        top = top - needExtension;
                        height = height + needExtension;
                    }
                    break;

                case ExpansionRelativeLocation.South:
                    double height_plus = height;

                    // Same rule as the right edge: a 20-unit margin for the check, then full
                    // growth to the bottom of the display when space is short.
                    if (displayRect.Bottom - this.Top - height_plus - 20 < extension)
                    {
                        needExtension = displayRect.Bottom - this.Top - height_plus;
                    }
                    else
                    {
                        needExtension = extension;
                    }

                    height += needExtension;
                    break;
            }

            // The minimum is applied after the extension, so it can make the window bigger than
            // the extension alone.
            Width = width < 370 ? 370 : width;
            Height = height < 260 ? 260 : height;

            if (needExtension > 0)
            {
                // The ink layer only ever grows. The extension in window units is divided by the
                // current scale factor, and nothing is passed when the note did not grow.
                this.InkLayerComponent.SetBoardAwareInkLayerSize(needExtension / this.CurrentWindowScaleFactor, where);
            }

            // Position is set after size, so growing left or up moves the origin only once the new
            // width or height is in place.
            Left = left;
            Top = top;
        }



        #region Disables KeyBoard on AppBar Codes
        public static void MakeRectExcludeTopAndBottomTaskbar(ref System.Windows.Rect rect)
        {
            IntPtr taskbarWnd = NativeInterop.GetInstance().FindWindow("Shell_TrayWnd", "");
            if (taskbarWnd != IntPtr.Zero && NativeInterop.GetInstance().IsWindowVisible(taskbarWnd))
            {
                Rect taskbarRect = NativeInteropHelpers.GetWindowRectEx(taskbarWnd);
                // Only a visible taskbar that spans the rectangle's full width and lies inside it
                // is removed. A top-docked taskbar shifts the top down, a bottom-docked one only
                // trims the height, and side-docked taskbars leave the rectangle unchanged.
                if (!rect.IsEmpty && rect.Contains(taskbarRect) && rect.Left == taskbarRect.Left && rect.Right == taskbarRect.Right)
                    if (rect.Top == taskbarRect.Top)
                    {
                        rect.Offset(0, taskbarRect.Height);
                        rect.Height -= taskbarRect.Height;
                    }
                    else if (rect.Bottom == taskbarRect.Bottom)
                        rect.Height -= taskbarRect.Height;
            }
        }
        #endregion

        private void Note_ContactDown(int contactId, System.Windows.Point ptClient)
        {
            try
            {
                if (PresentationSource.FromVisual(this) != null)
                {
                    Note_GlobalMouseDown(this, new GlobalMouseEventArgs(this.PointToScreen(ptClient)));

                    InkTool tool = this.GetToolForPointerId(contactId);
                    // A Select tool on an inactive note brings the note's window to the foreground
                    // so the selection can act on it.
                    if(tool != null && tool.ToolType == ToolType.Select && !this.IsActive)
                    {
                        WindowTrackerHelpers helpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
                        helpers.SetAttachedWndToForegroundWindow(m_hWndNote);
                    }
                }
            }
            catch (Exception x)
            {
                Logger.LogException("SMARTNote:Note_ContactDown", x);
            }
        }

        private void Note_GlobalMouseDown(object sender, GlobalMouseEventArgs e)
        {
            bool retval = false;

            try
            {
                this.InkLayerComponent.GlobalMouseDown(e.MousePoint, retval);
            }
            catch (Exception x)
            {
                Logger.LogException("SMARTNote:Note_GlobalMouseDown", x);
                // Logged and then rethrown, so the hook's caller still sees the failure.
                throw;
            }
        }

        private void CheckBoardIds(bool initialCheck = false)
        {
            // The note rectangle is given to the board lookup in device pixels, not WPF units.
            Rect noteRect = new Rect(Left * DPIUtils.DPIX, Top * DPIUtils.DPIY, Width * DPIUtils.DPIX, Height * DPIUtils.DPIY);

            if (DraleRix.BoardInfo.GetInstance() == null)
                return;

            List<int> boardIds = DraleRix.BoardInfo.GetInstance().WindowLocation(noteRect);

            bool bSame = true;
            // The lists are compared as sets of the same size, so order does not matter. BoardIDs
            // is assigned only when the set differs, which avoids recomputing the toolbar size and
            // pixels per cm on every move.
            if (BoardIDs == null || boardIds.Count != BoardIDs.Count)
            {
                bSame = false;
            }
            else
            {
                foreach (int bdId in boardIds)
                {
                    if (!this.BoardIDs.Contains(bdId))
                    {
                        bSame = false;
                    }
                }
            }

            if (!bSame)
            {
                BoardIDs = boardIds;
            }
        }

        #region IOverlayControl Members
        public void SetOverlayMode(OverlayMode mode)
        {
        }

        void ToolBarMenu_SmartInkActivatedChanged(OverlayMode newMode, bool bSaveValue = true, bool animate = true, bool applyToAllOverlays = false)
        {
            this.m_helper.SetAllOverlayModes(newMode);
        }

        #endregion

        private void NoteWindow_Closing(object sender, CancelEventArgs e)
        {
        }

        private void NoteWindow_Closed(object sender, EventArgs e)
        {
            // A new delegate with the same target and method compares equal, so this removes the
            // handler added in NoteWindow_Loaded.
            m_helper.GetSBSDKConnector().MultiPointerModeChanged -= new DViTMultiPointerModeHandler(SMARTNote_MultiPointerModeChanged);

            this.textBoxNote.PreviewMouseDown -= this.InkLayerComponent.UserControl_PreviewMouseDown;
            this.InkLayerComponent.BoardAwareInkLayerResizeNeeded -= InkLayerComponent_NoteWindowResize;
            this.InkLayerComponent.Loaded -= new RoutedEventHandler(InkLayerComponent_SBAwareInkLayerLoaded);
            this.InkLayerComponent.VisibleInkStateChanged -= new VisibleInkStateChangeHandler(InkLayerComponent_VisibleInkStateChanged);

            MouseHook.GlobalMouseDown -= Note_GlobalMouseDown;
            m_helper.BoardNumberChanged -= OverlayHelper_BoardNumberChanged;
            m_helper.OnToolChange -= new ToolChangedExHandler(note_OnToolChange);
            ScreenCaptureLib.ScreenCapture.ScreenCaptureStateChanged -= new ScreenCaptureLib.ScreenCaptureStateChangedHandler(ScreenCapture_ScreenCaptureStateChanged);
            InkLayerComponent.Shutdown();
        }

        public void UpdateSetting(string setting, object o)
        {
            if (setting == "transmitpen")
            {

            }
            else if (setting == "configmode")
            {
                if (IsLoaded)
                {

                }
            }
            else if (setting == "showigesture")
            {
                if (IsLoaded)
                {
                }
            }
        }


        private void NoteWindow_LocationChanged(object sender, EventArgs e)
        {
            this.CheckBoardIds();
            UpdatePositionAndSize();
        }

        private void UpdatePositionAndSize()
        {
        }

        public void MenuActionRequest(string requestType, params object[] args)
        {
            switch (requestType)
            {
                case "clearall":
                    this.InkLayerComponent.ClearAll();
                    break;
                case "setcalligraphic":
                    // args[0] must be a bool or the cast throws; an empty argument list leaves the
                    // override unchanged.
                    if (args.Length > 0)
                        _calligraphicOverride = (bool)args[0];
                    break;
            }
        }

        private bool NoBoardsOrHIDOnly(BoardInfo boardInfo = null)
        {
            BoardInfo binfo = boardInfo != null ? boardInfo : BoardInfo.GetInstance();
            // True when there is no board list or none of the boards is a non-HID attached board,
            // which includes an empty list.
            return this._boardIds == null || !HIDHelper.HasNonHIDAttachedBoard(binfo, _boardIds);
        }

        public InkTool GetToolForPointerId(int pointerId)
        {
            InkTool t = null;

            // The mouse id uses the note's own mouse tool; if that tool is null it falls through
            // to the lookup by input type below.
            if (pointerId == -5 && this.MouseAssignedTool != null)
            {
                t = this.MouseAssignedTool;
            } // mouse input
            else
            {
                if (this.NoBoardsOrHIDOnly())
                {
                    InputType inputType = SBSDKContactTypeHelper.GetInstance().InputTypeForHIDDeviceId(pointerId);
                    switch (inputType)
                    {
                        case InputType.Mouse:
                            t = this.MouseAssignedTool;
                            break;
                        case InputType.HID:
                            t = this.HIDFingerAssignedTool;
                            break;
                        case InputType.HIDPen:
                            t = this.HIDPenAssignedTool;
                            break;
                        case InputType.HIDEraser:
                            // The HID eraser always gets a fresh EraserInkTool rather than a
                            // stored assignment.
                            t = new EraserInkTool();
                            break;
                        case InputType.BoardInput:
                            t = this.m_helper.GetToolForPointerId(pointerId);
                            break;
                    }
                }
                else
                {
                    t = this.m_helper.GetToolForPointerId(pointerId);
                }
            }

            return t;
        }

        public MouseInteractionState MouseInteractionST
        {
            get
            {
                return _mouseInteractionState;
            }
            set
            {
                _mouseInteractionState = value;
                // A null background leaves the marker layer click-through for mouse and touch,
                // while the near-transparent brush makes it catch input.
                InkLayerComponent.MarkerInkLayer.Background = (value == MouseInteractionState.Captured) ? null : visibleToMouseBrush;
            }
        }

        // mouse input
        InkTool mouseAssignedTool;
        private InkTool MouseAssignedTool
        {
            get
            {
                return mouseAssignedTool;
            }
            set
            {
                // May first copy a newer Select tool into all three slots; the setter then assigns
                // the mouse slot anyway and recomputes the overlay state from all three.
                this.IsToolAppliedToAllHIDTypes(value);
                mouseAssignedTool = value;
                this.UpdateOverlayStateForToolAssignment();
            }
        }

        // hid input
        InkTool hidFingerAssignedTool;
        InkTool hidPenAssignedTool;

        private void UpdateOverlayStateForToolAssignment()
        {
            bool isMouseOtherTool = mouseAssignedTool != null && mouseAssignedTool.ToolType != ToolType.Select;
            bool isFingerOtherTool = hidFingerAssignedTool != null && hidFingerAssignedTool.ToolType != ToolType.Select;
            bool isPenOtherTool = hidPenAssignedTool != null && hidPenAssignedTool.ToolType != ToolType.Select;

            bool isOtherToolInstalled = isMouseOtherTool || isFingerOtherTool || isPenOtherTool;

            // Any slot holding a tool other than Select switches the layer to HID-only; all empty
            // or all Select restores mouse and touch.
            this.MouseInteractionST = isOtherToolInstalled ? MouseInteractionState.Visible : MouseInteractionState.Captured;
        }

        private bool IsToolAppliedToAllHIDTypes(InkTool value, bool bForceApply = false)
        {
            // Only Select tools, or any tool when forced, spread to every input type, and only if
            // they are strictly newer than each tool currently held; a null slot counts as older.
            if (value != null && (bForceApply || value.ToolType == ToolType.Select))
            {
                if (this.MouseAssignedTool == null || value.CreationTimestamp > this.MouseAssignedTool.CreationTimestamp)
                {
                    if (this.HIDPenAssignedTool == null || value.CreationTimestamp > this.HIDPenAssignedTool.CreationTimestamp)
                    {
                        if (this.HIDFingerAssignedTool == null || value.CreationTimestamp > this.HIDFingerAssignedTool.CreationTimestamp)
                        {
                            this.AssignToAllHIDTools(value);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void AssignToAllHIDTools(InkTool tool)
        {
            // Writes the fields directly, bypassing the setters, so the propagation and overlay
            // update do not run again from here.
            hidFingerAssignedTool = tool;
            hidPenAssignedTool = tool;
            mouseAssignedTool = tool;
        }

        protected InkTool HIDFingerAssignedTool
        {
            get
            {
                return hidFingerAssignedTool;
            }
            set
            {
                this.IsToolAppliedToAllHIDTypes(value);
                hidFingerAssignedTool = value;
                UpdateOverlayStateForToolAssignment();
            }
        }

        protected InkTool HIDPenAssignedTool
        {
            get
            {
                return hidPenAssignedTool;
            }
            set
            {
                this.IsToolAppliedToAllHIDTypes(value);
                hidPenAssignedTool = value;
                UpdateOverlayStateForToolAssignment();
            }
        }

        private bool OnHIDOnlyBoards()
        {
            // No boards counts as HID-only. With boards, every one must be in HID-only mode, and
            // if board info is unavailable the result stays true.
            bool retVal = _boardIds == null || _boardIds.Count == 0;
            if (!retVal)
            {
                // If we manage to maintain the impossible dream that a note can belong to multiple boards, we need to rethink the following
                retVal = true;
                BoardInfo binfo = BoardInfo.GetInstance();
                if (binfo != null)
                {
                    // The for-loop weeds out any board where this note appears that is not just in HID Only mode.
                    foreach (int boardIndex in _boardIds)
                    {
                        // A single board that is not HID-only makes the result false.
                        retVal &= binfo.IsHIDModeOnly(boardIndex);
                    }
                }
            }

            return retVal;
        }

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, System.Windows.Media.Color color = new System.Windows.Media.Color(), bool isHighlighter = false)
        {
            if (this.OnHIDOnlyBoards())
            {
                // deal with highlighter here
                if (tool == ToolType.Pen)
                {
                    if (isHighlighter)
                        tool = ToolType.Highlighter;
                }

                InkTool inkTool = InkTool.FromProperties(tool, width, color, this.m_bDefaultCalligraphic);

                if (inputType == InputType.Mouse)
                {
                    MouseAssignedTool = inkTool;
                }
                else if (inputType == InputType.HID)
                {
                    HIDFingerAssignedTool = inkTool;
                }
                else if (inputType == InputType.HIDPen)
                {
                    HIDPenAssignedTool = inkTool;
                }
            }
            else
            {
                m_helper.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
            }
        }


        public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int width = 0, System.Windows.Media.Color color = new System.Windows.Media.Color(), bool isHighlighter = false)
        {
            BoardInfo info = BoardInfo.GetInstance();
            // Mouse tools on a board that is not mouse-only are built and kept by the note itself;
            // everything else goes to the HID path or to the helper.
            if (inputType == InputType.Mouse && info != null && !info.IsBoardOnlySupportMouse(boardNum))
            {
                InkTool inkTool = new InkTool();

                // deal with highlighter here
                if (tool == ToolType.Pen)
                {
                    if (isHighlighter)
                        tool = ToolType.Highlighter;
                }

                // Built from the requested properties using the board drivers' calligraphic
                // setting read in the constructor.
                this.MouseAssignedTool = InkTool.FromProperties(tool, width, color, this.m_bDefaultCalligraphic);
            }
            else if (info != null && info.IsHIDModeOnly(boardNum))
            {
                SetSBSDKTool(inputType, tool, width, color, isHighlighter);
            }
            else
            {
                m_helper.SetSBSDKToolEx(boardNum, inputType, tool, width, color, isHighlighter);
            }
        }


        private void NoteWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePositionAndSize();
        }

        private bool m_bDefaultCalligraphic;

        private double GetDefaultNoteOpacity(DraveZo.IRegistry reg = null)
        {
            int iOpacity = 100;

            object iOpacityValue = DraveZo.Settings.GetSettingValue("SMART Note", "Opacity", reg);

            if (iOpacityValue != null && iOpacityValue is int)
            {
                iOpacity = (int)iOpacityValue;
            }

            // The stored setting is a percentage, e.g. 75 gives 0.75; a missing or non-integer
            // value gives full opacity 1.0.
            return iOpacity / (100.0);
        }

        public void SendTextInput(string s)
        {
            if (m_helper != null)
            {
                m_helper.GetPrivilegedAccessClient().SendTextInput(s);
            }
        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            if (m_helper != null)
            {
                m_helper.GetPrivilegedAccessClient().SendMouseInput(flags, ptScreen);
            }
        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen)
        {
            if (m_helper != null)
            {
                m_helper.GetPrivilegedAccessClient().SendMouseInput(flags, ptScreen);
            }
        }

        #region IToolSource Members
        /// <summary>
        /// NoteWindow is a slave of the AcetateLayer which is the piece that is intelligent about the concept of ink tools.
        /// </summary>
        public void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, System.Windows.Media.Color color = new System.Windows.Media.Color(), bool isHighlighter = false)
        {
            //do nothing
        }

        #endregion

        public bool IsContextMenuShown()
        {
            return this.InkLayerComponent.IsContextMenuShown();
        }

        private void textBlockSMARTNote_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only accepts the left button, so other buttons are filtered out first.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        void InkLayerComponent_VisibleInkStateChanged(object sender, VisibleInkStateChangedEventArgs e)
        {
            if (e.HasVisibleInk)
            {
                this.overlayMenu.Show();
            }
            else
            {
                this.overlayMenu.Dismiss();
            }
        }

        void overlayMenu_ClearInk(object sender, RoutedEventArgs e)
        {
            this.InkLayerComponent.ClearAll();
            this.overlayMenu.Dismiss();
        }

        void overlayMenu_MenuShowing(object sender, EventArgs e)
        {
            this.InkLayerComponent.ClearSelection();
        }

        void InkLayerComponent_ContactDown(int contactId, System.Windows.Point pt, Size size)
        {
            this.overlayMenu.DismissContextMenu();
        }

        public BrushPatternMap GetPatternMap(int pointerId)
        {
            return m_helper.GetBrushPatternMap(pointerId);
        }

        private void UpdatePixelsPerCM()
        {
            if (BoardIDs?.Count > 0)
            {
                // Only the first board decides the pixels per cm; with no boards the previous
                // value, 25.6 at first, is kept.
                pixelsPerCM = m_helper.GetSBSDKConnector().GetPixelsPerCM(BoardIDs[0]);
            }
        }
    }

}

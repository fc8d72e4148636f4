/*
 * Runs a full-screen ink toolbar window that pairs a button strip with a pen-tools tray panel.
 * Tool choices go out as XML through the FSToolbarToolSelectedWithXML event. The constructor wires
 * the button, tool-change and command events, and Window_Loaded then makes the native window
 * non-activating and creates the board consumer. Callers size the window with UpdateComponentSize,
 * place it with ShowToolbar and hide it with HideToolbar, while the InteractionState property and
 * the EXTEND button set the tray panel's state. When the tray opens too close to the display's top
 * edge, a storyboard slides the window down, and each move clamps the window back inside the
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using ScreenCaptureLib;
using DraveZo;
using DraveZo.Tracker;
using DraleRix;
using SMARTInkWindowTracker;
using RalsaTra;
using ToolbarSize = DraveZo.ToolbarSize;

namespace InkToolbars.View.FullScreenToolbar
{
   public partial class FullScreenToolbarWindow : Window, IScreenCaptureLaucher, IToolbarWindow
   {   
     /// <summary>
     /// Win32 index passed to GetWindowLong and SetWindowLong to read or write the extended window
     /// style.
     /// </summary>
     public const Int32 GWL_EXSTYLE = -20;
     /// <summary>
     /// Extended style bit that stops a window from becoming the active window when it is clicked,
     /// so clicking the toolbar does not take activation away from the window that has it.
     /// </summary>
     public const Int32 WS_EX_NOACTIVATE = 0x08000000;
     /// <summary>
     /// Display resources stored by UpdateComponentSize; the slide animation and the tray size
     /// queries read it, so they expect UpdateComponentSize to have run first.
     /// </summary>
     private DisplayUtils _dispUtils;

     [DllImport("user32.dll")]
     public static extern IntPtr SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);
     [DllImport("user32.dll")]
     public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

     /// <summary>
     /// Handle of the full-screen window the toolbar serves; it is sent as the HWND of add-in
     /// messages and checked for visibility before the toolbar reappears after a capture.
     /// </summary>
     private IntPtr _fsHandle = IntPtr.Zero;
     /// <summary>
     /// This window's own handle, filled in by Window_Loaded; while it is zero, ShowToolbar skips
     /// both z-order calls.
     /// </summary>
     private IntPtr _hWnd = IntPtr.Zero;

     /// <summary>
     /// Raised with tool XML when the pen tray changes tool, when selection is clicked, or when the
     /// eraser size changes.
     /// </summary>
     public event FSToolbarToolSelectedWithXMLHandler FSToolbarToolSelectedWithXML;

     /// <summary>
     /// Last eraser size chosen in the eraser panel; it starts at Medium.
     /// </summary>
     private EraserSize _eraserSize = EraserSize.Medium;
     /// <summary>
     /// Created in Window_Loaded only when a helper was supplied; AssociateToolbarWithWindow
     /// returns at once while it is null.
     /// </summary>
     private BoardAwareConsumer _consumer;

     //Helper to call to do some overlay related tasks
     private RalsaTra.IOverlayHelper _helper;

     // Dependency property used to communicate interaction state changes between 
     // objects and consumers.
     public static readonly DependencyProperty InteractionStateProperty =
        DependencyProperty.Register("InteractionState",
        typeof(InteractionState),
        typeof(FullScreenToolbarWindow),
        new UIPropertyMetadata(InteractionState.Hidden,
        OnInteractionStatePropertyChanged));
     public InteractionState InteractionState
     {
       get { return (InteractionState)GetValue(InteractionStateProperty); }
       set { SetValue(InteractionStateProperty, value); }
     }
     private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
     {
        (obj as FullScreenToolbarWindow).OnInteractionStateChanged(args);
     }
     /// <summary>
     /// Hidden returns before the tray panel is touched; the tray panel itself is set to Hidden by
     /// HideToolbar and by the EXTEND toggle. Any other state is copied to the tray panel.
     /// </summary>
     private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
     {
        var oldState = (InteractionState)args.OldValue;
        var newState = (InteractionState)args.NewValue;
      if (newState == InteractionState.Hidden)
      {
        return;
      }

      fullScreenTrayPanel.InteractionState = newState;
      // Only a change to Extended, or from Idle to Active, runs the top-edge check; for example
      // Active to Extended checks, but Extended to Active does not.
      if (newState == InteractionState.Extended
        || (oldState == InteractionState.Idle
          && newState == InteractionState.Active))
      {
        double neededSpace = CheckTopEdgeFSInkToolbar(this);
        if (neededSpace > 0)
        {
          // A slide that is still running is removed before a new one starts, so two storyboards
          // never animate Top at once.
          if (_moveToolbarBottomAnimation != null)
          {
            _moveToolbarBottomAnimation.Remove();
          }
          _moveToolbarBottomAnimation = MoveToolbarOffTopEdgeAnimation(neededSpace);
          _moveToolbarBottomAnimation.Begin();
        }
      }
     }

     /// <summary>
     /// Builds the slide from the current display resources, toolbar size and extra tray column,
     /// and hooks its completion so the final position is kept.
     /// </summary>
     private Storyboard MoveToolbarOffTopEdgeAnimation(double neededSpace)
     {
      ToolbarLocationChangedOffTopEdgeAnimation animation = new ToolbarLocationChangedOffTopEdgeAnimation(_dispUtils, _toolbarSize, neededSpace, colMainToolbarExtra, this);
      animation.Completed += topAnimation_completed;
      return animation;
     }

     /// <summary>
     /// The field is cleared first so a later trigger does not remove this storyboard again. Remove
     /// drops the animated value, so Top is then set to the animation's target to keep the window
     /// where it slid.
     /// </summary>
     private void topAnimation_completed(object sender, EventArgs e)
     {
      var anim = _moveToolbarBottomAnimation;
      _moveToolbarBottomAnimation = null;
      if (anim != null)
      {
        anim.Remove();
        this.Top = (anim as ToolbarLocationChangedOffTopEdgeAnimation).TargetWindowTop;
      }
     }

     /// <summary>
     /// Paired with RestoreFromHidingForCapture around a screen capture.
     /// </summary>
     public void HideForCapture()
     {
      this.Hide();
     }

     /// <summary>
     /// Shows the toolbar again only while the full-screen window is visible, so it stays hidden if
     /// that window was hidden during the capture.
     /// </summary>
     public void RestoreFromHidingForCapture()
     {
      if (this.IsFullScreenHandleVisible())
      {
        this.Show();
      }
     }

    public System.Windows.Point GetControlCenterPointScreen(out double width)
    {
      return fullScreenToolbarCtrl.GetControlCenterPointScreen(out width);
    }

    /// <summary>
    /// Every move of the window is clamped back inside the display by CheckScreenBoundaries.
    /// </summary>
    private void FullScreenToolbarWindow_OnLocationChanged(object sender, EventArgs e)
     {
       this.CheckScreenBoundaries();
     }

     public IntPtr FullScreenHandle
     {
         get { return _fsHandle; }
         // The setter passes the handle on to the button strip as well, so both hold the same
         // value.
         set { _fsHandle = value;
           fullScreenToolbarCtrl.FullScreenHandle = value;
         }
     }

     public IntPtr WindowHandle { get { return _hWnd; } }

     //Id of the Display the FSToolbar is on.
     public string DisplayId
     {
        get { return _displayId; }
        set {           
           // Setting the id rescales the grid by that display's DPI factors; with factors of 1.5
           // the grid is drawn at 150%. Both factors start at 1 before the lookup.
           _displayId = value;
           // logical to pixels tranmsform given DPI
           double factorX = 1;
           double factorY = 1;
           DPIUtils.GetCurrentDisplayDPIFactor(_displayId, out factorX, out factorY);
           System.Windows.Media.ScaleTransform myScaleTransform = new System.Windows.Media.ScaleTransform(factorX, factorY);
           this.fsToolbarGrid.LayoutTransform = myScaleTransform;
        } 
     }

    /// <summary>
    /// Boards this toolbar serves; AddBoardId keeps it free of duplicates.
    /// </summary>
    private System.Collections.Generic.List<int> _boardIds = new List<int>();

     System.Windows.Media.Color _physicalToolbarColor;
     public System.Windows.Media.Color PhysicalPenColor
     {
      get { return _physicalToolbarColor; }
      set {
             // Setting the color also repaints the button strip's background; the ToolbarType
             // setter derives it from the toolbar type.
             _physicalToolbarColor = value;
             fullScreenToolbarCtrl.SetBackgroundColor(_physicalToolbarColor);
          }
     }

    private int _pointerId;

     public int PointerId
    {
      get { return _pointerId; }
      set { _pointerId = value; }
    }

     /// <summary>
     /// Mark this toolbar instance as needing position recalculation
     /// </summary>
    public void MarkForPositionRecalculation()
    {
      // Only raises the flag; ClearPositionRecalculationFlag lowers it again.
      _needsPositionRecalculation = true;
    }

    public bool NeedsPositionRecalculation()
    {
      return _needsPositionRecalculation;
    }

    public void ClearPositionRecalculationFlag()
    {
      _needsPositionRecalculation = false;
    }

    /// <summary>
    /// The hWnd argument is the full-screen window's handle, not this window's, which exists only
    /// from Window_Loaded on. The toolbar item is built before the events are wired.
    /// </summary>
    public FullScreenToolbarWindow(IOverlayHelper helper, IntPtr hWnd)
    {
      _helper = helper;
      _fsHandle = hWnd;
      this.InitializeComponent();
           
      FontFamily ff = DraveZo.LocalizationUtils.GetInstance().GetProperFontFamily(false);
      // The localized font replaces the default only when one is returned.
      if (ff != null)
      {
        FontFamily = ff;
      }
      // The wheel stays collapsed; UpdateComponentSize also sets its row to zero height.
      fullScreenWheelControl.Visibility = Visibility.Collapsed;
      this.penToolsTrayControl.SetOverlayHelper(helper);
      this.SetToolbarItems();
      
      this.fullScreenToolbarCtrl.OnButtonClick += new OnButtonClickHandler(onButtonClick);
      this.penToolsTrayControl.ToolChanged += fullScreenPenToolsTray_ToolChanged;
      this.penToolsTrayControl.OnCommand += fullScreenToolbar_OnCommand;

      eraserPanel.EraserSizeChanged += new EraserSizeChangedHandler(eraserPanel_EraserSizeChanged);
      
      this.fullScreenTrayPanel.SetCommandButtonEnabled("PPT_CAPTURE", true);
    }

    public ToolbarType ToolbarType
    {
      set { this._toolbarType = value;  
      // Each toolbar type maps to a color through ToolbarTypeHelper, so changing the type repaints
      // the toolbar.
      PhysicalPenColor = ToolbarTypeHelper.GetLogicalColorForToolbarType(value);}
      get { return _toolbarType;}
    }

    public void HideToolbar()
    {
      HideToolbar(0);
    }

    public bool IsGeneric { get; set; }

    internal void AddBoardId(int boardId)
    {
      // Ids that are already present are ignored, so each board is listed once, in the order it
      // was first added.
      if (!this._boardIds.Contains(boardId))
      {
        this._boardIds.Add(boardId);
      }
    }

    internal IEnumerable<int> BoardIds
    {
      get { return this._boardIds.AsEnumerable(); }
    }

    /// <summary>
    /// Update notebook information.
    /// </summary>
    /// <param name="pageCount">Total number of pages in the notebook.</param>
    /// <param name="pageIndex">Current page indext in the notebook.</param>
    public void UpdateNotebookInfo(int pageCount, int pageIndex)
    {
      this.fullScreenToolbarCtrl.SetFullScreenInfo(pageCount, pageIndex);
    }

    /// <summary>
    /// Update notebook information.
    /// </summary>
    /// <param name="mode">Indicates IWB / Blank mode.</param>
    public void UpdateNotebookMode(int mode)
    {
    }

    private void fullScreenPenToolsTray_ToolChanged(ExtendedToolbarWindow toolbarWindow, string toolChangeXml)
    {
      // Null or empty XML is dropped; otherwise the event is raised again with this window as the
      // sender instead of the pen tray's window.
      if(toolChangeXml == null || toolChangeXml == "")
      {
        return;
      }
 
      if (FSToolbarToolSelectedWithXML != null && !String.IsNullOrWhiteSpace(toolChangeXml))
      {
        FSToolbarToolSelectedWithXML(this, toolChangeXml);
      }
    }

    /// <summary>
    /// Unrecognized commands are ignored. Capture uses this window's display and passes a null
    /// connector when there is no helper.
    /// </summary>
    private async void fullScreenToolbar_OnCommand(string command)
    {
      if (command == "PPT_ADD_PAGE")
      {
        this.SendAddinCommandMessage("AddPagePPTPresentation");
      }
      else if(command == "PPT_CLEAR_PAGE")
      {
        // The key is pressed through the button strip before the clear-page message goes to the
        // add-in.
        this.fullScreenToolbarCtrl.PressKey(69);
        this.SendAddinCommandMessage("ClearPagePPTPresentation");
      }
      else if (command == "PPT_CAPTURE")
      {
        await ScreenCapture.CaptureDisplay(this.DisplayId, this._helper?.GetSBSDKConnector(), CaptureTarget.Notebook, null);
      }
    }

    /// <summary>
    /// Builds an OverlayMessage whose SubType is the command and whose HWND is the full-screen
    /// handle as a decimal string, and sends it to that handle; a helper must be present.
    /// </summary>
    private void SendAddinCommandMessage(string command)
    {
      Dictionary<string, string> messageParams = new Dictionary<string, string>();
      messageParams["Type"] = "OverlayMessage";
      messageParams["SubType"] = command;
      messageParams["HWND"] = _fsHandle.ToString();
      this._helper.SendAddinMessage(_fsHandle, messageParams, true);
    }

    public void Shutdown()
    {
      // Unhooks the handlers that the constructor attached, then shuts down the pen tray.
      this.fullScreenToolbarCtrl.OnButtonClick -= onButtonClick;
      this.penToolsTrayControl.ToolChanged -= fullScreenPenToolsTray_ToolChanged;
      this.penToolsTrayControl.OnCommand -= fullScreenToolbar_OnCommand;
      this.penToolsTrayControl.Shutdown();
    }
    
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // EnsureHandle creates the native handle if needed; OR-ing in WS_EX_NOACTIVATE keeps the
      // other extended styles.
      _hWnd = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
      int wl = GetWindowLong(_hWnd, GWL_EXSTYLE);
      wl = wl | WS_EX_NOACTIVATE;
      SetWindowLong(_hWnd, GWL_EXSTYLE, wl);

      if (_helper != null)
      {
        // The consumer is built here because it needs the loaded window and the helper's
        // connector.
        _consumer = new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
      }

     
      fullScreenToolbarCtrl.FullScreenHandle = _fsHandle;
    }
    
    /// <summary>
    /// Construct ToolbarItems
    /// </summary>
    private void SetToolbarItems()
    {
      // Construct ToolbarItem for PenTray
      ToolbarItem penTrayItem = new ToolbarItem();
      // The pen tray is the only item given to the tray panel.
      penTrayItem.TrayPanel = this.penToolsTrayControl;
      this.fullScreenTrayPanel.ToolbarItem = penTrayItem;
    }

    private bool ShouldShowToolbarItem(ToolbarItem item, IEnumerable<int> boardids)
    {
      // True when the item should show on at least one board; an empty list gives false.
      bool show = false;
      foreach(int boardid in boardids)
      {
        show |= this.ShouldShowToolbarItem(item, boardid);
      }
      return show;
    }

    private bool ShouldShowToolbarItem(ToolbarItem item, int boardId)
    {
      // Every item except the eraser item shows. The eraser item shows only on a board where
      // SupportsPenId is false, so on a board that supports pen ids it is hidden.
      return(item != this.eraserToolbarItem 
        || ! BoardInfo.GetInstance().SupportsPenId(boardId));
    }
    
    public void AssociateToolbarWithWindow(int hWnd)
    {
      if (this._consumer == null)
      {
        return;
      }

      // A handle equal to this toolbar's own window is ignored.
      if (new WindowInteropHelper(Window.GetWindow(this)).Handle.ToInt32() == hWnd)
      {
        return;
      }
      string processRegName = null;
      // If the process lookup fails, the name stays null and is passed on as null.
      try
      {
        // first get the processRegName to which the penTray is being displayed
        processRegName = new ProcessInfo(new System.IntPtr(hWnd)).GetProcessRegistryName();
      }
      catch (Exception)
      {
      }

      InkToolbars.Model.ToolsetConfig.ToolSet.AppNameFromAppRealName(processRegName);
     }

    public void ShowToolbar(Double ptLeftTopX, Double ptLeftTopY, bool bShouldBeTopMost = true, int hwndBehind = 0)
    {
      // Position is set first, then z-order: not topmost with a window to go behind moves it
      // behind that window, topmost moves it to the top, and otherwise only Topmost changes.
      this.Left = ptLeftTopX;
      this.Top = ptLeftTopY;

      Topmost = bShouldBeTopMost;
      if (!bShouldBeTopMost && hwndBehind != 0 && _hWnd != IntPtr.Zero)
      {
        NativeInteropHelpers.MoveBehindWindow(_hWnd, new IntPtr(hwndBehind));
      }
      else if (bShouldBeTopMost && _hWnd != IntPtr.Zero)
      {
        NativeInteropHelpers.MoveToTopOfZOrder(_hWnd);
      }

      if (!this.IsVisible)
      {
        // Only the first showing sets Idle, and Idle does not run the top-edge check in
        // OnInteractionStateChanged.
        this.InteractionState = InteractionState.Idle;
        this.Show();
      }
    }

    public void HideToolbar(int boardId)
    {
      // Clearing the flag makes the next EXTEND click open the tray again.
      this._showTray = false;
      this.SetFingerToSelection();
      // The tray state is written only when it is not already Hidden.
      if (this.fullScreenTrayPanel.InteractionState != InteractionState.Hidden)
      {
        this.fullScreenTrayPanel.InteractionState = InteractionState.Hidden;
      }
      this.Hide();
    }

    public InkTool CurrentTool
    {
      get { return this.penToolsTrayControl.CurrentTool; }
    }

    public void SetCurrentTool(InkTool tool, int pointerId = 0)
    {
      this.penToolsTrayControl.SetCurrentTool(tool, pointerId);
    }

    public void UpdateComponentSize(DisplayUtils dispUtils, DraveZo.ToolbarSize size)
    {
      this._dispUtils = dispUtils;
      this._toolbarSize = size;
      // The main column is the wheel row width plus the shadow allowance from the display
      // resources for the given size.
      this.colMainToolbar.Width = new GridLength((Double)dispUtils.GetResource(size, "doubleWheelRowWidth")
      + (Double)dispUtils.GetResource(size, "doubleShadowAllowance")  
      );

      this.trayPanelRow.Height = new GridLength((Double)dispUtils.GetResource(
        size, 
        "doubleTrayPanelMaxHeight"));
      this.WheelRow.Height = new GridLength((Double)dispUtils.GetResource(size, "doubleWheelRowHeight"));
      
      this.fullScreenToolbarCtrl.UpdateComponentSize(dispUtils, size);
      this.fullScreenTrayPanel.UpdateComponentSize(dispUtils, size);
      // The wheel row ends at zero height, which matches the wheel collapsed in the constructor.
      this.WheelRow.Height = new GridLength(0);
      var scale = this.fullScreenTrayPanel.ToolbarItem.TrayPanel.GetRequiredSize(_dispUtils, _toolbarSize);
      // Tray width beyond the main column turns the bottom shadow on; a 300 tray with a 250 column
      // gives 50, so the shadow is on with width 245. Unlike UpdateToolbarItemSizeChanged, this
      // does not widen the extra column.
      var neededWidth = Math.Max(0, scale.Width - this.colMainToolbar.Width.Value);
      this.fullScreenTrayPanel.EnableBottomShadow(neededWidth > 0, this.colMainToolbar.Width.Value - 5);  
    }    
    
    public double GetWindowHeight()
    {
      // Sum of the two row heights in layout units; CheckTopEdgeFSInkToolbar multiplies it by the
      // DPI factor.
      return toolbarRow.Height.Value + trayPanelRow.Height.Value;
    } 

    public bool IsWindowVisible()
    {
      // EnsureHandle creates the handle if needed, so the call works even before Window_Loaded.
      IntPtr thisHandle = new WindowInteropHelper(this).EnsureHandle();
      if (DraveZo.NativeInterop.GetInstance(null).IsWindowVisible(thisHandle))
      {
        return true;
      }

      return false;
    }

    public bool IsFullScreenHandleVisible()
    {
      if (DraveZo.NativeInterop.GetInstance(null).IsWindowVisible(_fsHandle))
      {
        return true;
      }

      return false;
    }

    public Point GetTopLeftPosition()
    {
      return new Point(this.Left, this.Top);
    }

    #region OnButtonClicked

    public void onButtonClick(ButtonLabel lab)
    {
      // EXIT, PREVIOUS and NEXT reset the boards' input, while EXTEND toggles the tray.
      switch (lab)
      {
        case ButtonLabel.EXIT:
        case ButtonLabel.PREVIOUS:
        case ButtonLabel.NEXT:
          {
            this.SetFingerToSelection();
            break;
          }


        case ButtonLabel.EXTEND:
          {
            this._showTray = !this._showTray;
            if (this._showTray)
            {
              this.fullScreenTrayPanel.InteractionState = InteractionState.Extended;
              // Setting the tray panel's state here does not run the window's InteractionState
              // callback, so the top-edge check is started directly.
              this.moveToolbarBottomAnimationTrigger(this.fullScreenTrayPanel.InteractionState);
            }
            else
            {
              this.fullScreenTrayPanel.InteractionState = InteractionState.Hidden;
              this.SetFingerToSelection();
            }
            break;
          }

        default:
          break;
      }
    }

    
    /// <summary>
    /// Returns how far the window must move down for the tray to fit below the top of the working
    /// area, or 0. With top 0, Top -100, height 150, tray 60 and factor 1: 0 + 100 - 150 + 60 = 10,
    /// so it slides 10 down.
    /// </summary>
    private double CheckTopEdgeFSInkToolbar(FullScreenToolbarWindow window)
    {
      Rect displayRect = DisplayMapper.GetWorkingAreaForDisplay(DisplayId);
      
      //no big monitor
      if (!(displayRect.Height + displayRect.Width > 0))
      {
        return 0;
      }

      double factorX, factorY;
      DPIUtils.GetCurrentDisplayDPIFactor(DisplayId, out factorX, out factorY);
      Size extraWorkingArea = new Size(window.ActualWidth * factorX, window.penToolsTrayControl.ActualHeight * factorY);
      double neededSpace = displayRect.Y - window.Top - window.GetWindowHeight() * factorY + extraWorkingArea.Height;
    
      if(neededSpace <= 0)
      {
        return 0;
      }
      return neededSpace;
    }

    public void CheckScreenBoundaries()
    {
      // Top may sit above the display by the scaled tray row height, so the tray area can lie
      // off-screen. The right and bottom checks come last, so a window larger than the display
      // ends up aligned to the right and bottom edges. With Left 1900, width 200 and right edge
      // 1920, Left becomes 1720.
      Rect displayRect = DisplayMapper.GeRectangleWPFForDisplay(DisplayId);

      double factorX, factorY;
      DPIUtils.GetCurrentDisplayDPIFactor(DisplayId, out factorX, out factorY);

      var penTrayPanelHeight = trayPanelRow.Height.Value * factorY;
      //no big monitor
      if (!(displayRect.Height + displayRect.Width > 0))
      {
        return;
      }

      if (Left < displayRect.Left)
      {
       Left = displayRect.Left;
      }
      if (Left + this.ActualWidth > displayRect.Right)
      {
        Left = displayRect.Right - this.ActualWidth;
      }
      if (Top < displayRect.Top - penTrayPanelHeight)
      {
        Top = displayRect.Top - penTrayPanelHeight;
      }
      if (Top + this.ActualHeight > displayRect.Bottom)
      {
        Top = displayRect.Bottom - this.ActualHeight;
      }
    }

    private void moveToolbarBottomAnimationTrigger(InteractionState state)
    {
      // Same slide logic as OnInteractionStateChanged, run when EXTEND opens the tray.
      double neededSpace = CheckTopEdgeFSInkToolbar(this);

      if (neededSpace > 0)
      {
        if (_moveToolbarBottomAnimation != null)
        {
          _moveToolbarBottomAnimation.Remove();
        }
        _moveToolbarBottomAnimation = MoveToolbarOffTopEdgeAnimation(neededSpace);
        _moveToolbarBottomAnimation.Begin();
      }
    }

    private Storyboard _moveToolbarBottomAnimation;

    private void SetFingerToSelection()
    {
     
      // Without a helper there is no connector, so the boards are left as they are.
      if (_helper == null)
      {
        return;
      }
      List<int> boardIds = DraleRix.BoardInfo.GetInstance().WindowLocation(DisplayMapper.GetScreenBoundsForDisplay(DisplayId));
      DraleRix.BoardInfo _boardInfo = DraleRix.BoardInfo.GetInstance();
      // For each board inside the display's bounds: a touch-enabled board that is not SP624 touch
      // gets Erase on touch input, a HID-only board gets Erase on pen input, and any other board
      // is left unchanged.
      foreach (int b in boardIds)
      {
        if (_boardInfo.IsTouchRecognitionEnabled(b) && !_boardInfo.IsBoardSP624Touch(b))//allow SP624
        {
          _helper.GetSBSDKConnector().SetSBSDKToolEx(b, DraveZo.SBSDK.InputType.Touch, DraveZo.ToolType.Erase, 0, new System.Windows.Media.Color(), false);
        }
        else if (_boardInfo.IsHIDModeOnly(b))
        {
          _helper.GetSBSDKConnector().SetSBSDKToolEx(b, DraveZo.SBSDK.InputType.Pen, DraveZo.ToolType.Erase, 0, new System.Windows.Media.Color(), false);
        }
      }
    }
    public void UpdateToolbarItemSizeChanged(bool allowMove, bool allowInteractionStateChange)
    {
      // Returns when no tray item or tray panel is set.
      if(this.fullScreenTrayPanel.ToolbarItem == null || this.fullScreenTrayPanel.ToolbarItem.TrayPanel == null)
      {
        return;
      }
      // Resize PenTray MainGrid based on required size
      if (this.fullScreenTrayPanel.ToolbarItem != null && this.fullScreenTrayPanel.ToolbarItem.TrayPanel != null)
      {
        var scale = this.fullScreenTrayPanel.ToolbarItem.TrayPanel.GetRequiredSize(_dispUtils, _toolbarSize);
        var neededWidth = Math.Max(0, scale.Width - this.colMainToolbar.Width.Value);
        //Not Enough horizantal space of Monitor to display the part of the right shadow of TrayPanel.
        this.fullScreenTrayPanel.EnableBottomShadow(neededWidth > 0, this.colMainToolbar.Width.Value - 5);
        // The extra column takes the tray width beyond the main column, so a 300 tray with a 250
        // column gets 50. The slide animation also receives this column.
        this.colMainToolbarExtra.Width = new GridLength(neededWidth);
      }
    }

    public void DoSelectionClick()
    {
      // The selection tool's XML goes out through the same event as other tool changes.
      var selectionTool = new SelectionTool();
      ChangeTool(this, selectionTool.ToXML());
    }

    public void DoEraserClick()
    {
    }

    public void DoNavigationClick()
    {

    }

    private void ChangeTool(FullScreenToolbarWindow toolbarWindow, string toolChangeXml)
    {
      if (FSToolbarToolSelectedWithXML != null && !String.IsNullOrWhiteSpace(toolChangeXml))
      {
        FSToolbarToolSelectedWithXML(this, toolChangeXml);
      }
    }
    
    //Handling of EraserSize Changed event
    void eraserPanel_EraserSizeChanged(EraserSize size)
    {
      // The size is stored, and its enum value becomes the eraser tool's size in the XML that is
      // sent.
      this._eraserSize = size;
      var eraserTool = new EraserInkTool((int)size);
      ChangeTool(this, eraserTool.ToXML());
    }

    private bool _needsPositionRecalculation;
    private string _displayId;
    private ToolbarType _toolbarType;
    private ToolbarSize _toolbarSize;
  
    #endregion

    /// <summary>
    /// True while the tray is open through EXTEND; HideToolbar clears it.
    /// </summary>
    private bool _showTray;

    public void ShowFavoritePanel()
    {
    }
  }
}

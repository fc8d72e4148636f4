/*
 * Hosts the pen, color and width buttons of an ink toolbar panel, plus one reusable popout window
 * that shows a color picker, a creative pen picker, a pen type selector or a line properties
 * control. Every user choice becomes tool XML. The XML starts from the current tool's creation XML
 * or the default pen, ToolChangeXMLUtilities patches in color, width, dash, opacity and line
 * endings, and SendToolChange stamps the pointer id and raises ToolChanged. The host pushes the
 * active tool back through SetCurrentTool, which refreshes the sub-controls and swaps which color
 * and width button sets are shown. SetHelper must run before any tool change or popout use,
 * because it supplies _helper and creates the popout window. UpdateComponentSize applies sizing
 * resources, while DisplayMode and CurrentToolSet switch between the selection UI and the
 * close/accept or message layouts.
 */
using DraveZo;
using SMARTInkWindowTracker;
using RalsaTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using InkToolbars.Events;
using InkToolbars.View.InkToolbar.Components;
using System.Windows.Input;
using InkToolbars.Model.ToolsetConfig;
using static VellaNia.Ink;
using System.Diagnostics;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    /// <summary>
    /// Interaction logic for PenSelectionPanel.xaml
    /// </summary>
    public partial class PenSelectionPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        /// <summary>
        /// Last sizing inputs seen by UpdateComponentSize. A null _dispUtils means the sizing
        /// resources have not been applied yet, and several click handlers check it before resizing
        /// popout controls.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        /// <summary>
        /// Starts at EvalNONE. The CurrentToolSet setter acts only when the value actually changes.
        /// </summary>
        private WindowEvaluationClass _currentToolSet = WindowEvaluationClass.EvalNONE;
        /// <summary>
        /// Passed to the popout window and checked in SendToolChange to decide whether a non-pen
        /// pointer should apply the tool locally.
        /// </summary>
        private string _displayId = string.Empty;
        /// <summary>
        /// Source of the board drivers' calligraphic setting used for every default pen; it is null
        /// until SetHelper runs.
        /// </summary>
        private IOverlayHelper _helper;
        /// <summary>
        /// Each color set has exactly four buttons. UpdateColorsForToolType relies on that, because
        /// it carries the checked state from one set to another by index.
        /// </summary>
        private ColorButton[] _penColorButtons;
        private ColorButton[] _fancyPenColorButtons;
        private ColorButton[] _highlighterColorButtons;
        private ColorButton[] _creativeColorButtons;
        /// <summary>
        /// Points at whichever color set is currently shown. btnMoreColors_Click compares it by
        /// reference against _creativeColorButtons to choose which picker to open.
        /// </summary>
        private ColorButton[] _currentColorButtons;
        /// <summary>
        /// Both width sets also have four buttons, so UpdateWidthsForToolType can carry the checked
        /// width across sets by index.
        /// </summary>
        private WidthItemButton[] _standardWidthButtons;
        private WidthItemButton[] _thickerWidthButtons;
        /// <summary>
        /// The width set currently shown; null until the first UpdateWidthsForToolType call.
        /// </summary>
        private WidthItemButton[] _currentWidthButtons;
        /// <summary>
        /// One window reused for all four popout controls, with its ContentElement telling which
        /// one is showing. It is created in SetHelper and set to null when the window closes.
        /// </summary>
        private PopoutMenuWindow _popoutWindow;
        private ColorPickerCtrl _colorPickerControl;
        private CreativePenPickerCtrl _creativePenPickerControl;
        private PenTypeSelectionCtrl _penTypeSelection;
        private LinePropertiesCtrl _linePropertiesControl;
        // Cache the last actual creation tool used in the Tools panel - so when you click on it, that tool type is set even if you aren't changing a property.
        private InkTool _lastSelectedCreationTool = null;
        /// <summary>
        /// Last tool given to SetCurrentTool, or the SelectionTool substituted for the transparent
        /// white highlighter. GetAssociatedToolXML builds most property changes from it.
        /// </summary>
        private InkTool _currentInkTool = null;
        /// <summary>
        /// Stamped into every tool XML by SendToolChange. SetCurrentTool updates it unless the call
        /// is internal; color picker events, property events with a positive id and
        /// button_ReceivePointID also update it.
        /// </summary>
        private int _currentPointerId = 0;
        /// <summary>
        /// Process-wide render mode to restore in HidePopout. It is captured at construction and
        /// again before the color picker forces software rendering.
        /// </summary>
        private RenderMode _origProcessRenderMode;
        private bool _isFavoritePenMode = false;
        /// <summary>
        /// Set only when PanelHiding hides a visible popout. PanelShowing uses it to reshow the
        /// popout, and IsVisibleChanged uses it to leave the pin flyout state alone during that
        /// hide.
        /// </summary>
        private bool _bHidingForCapture = false;

        /// <summary>
        /// Raised by SendToolChange with a null sender and the final XML, which already carries the
        /// pointer id.
        /// </summary>
        public event ToolbarToolSelectedWithXMLHandler ToolChanged;
        public event PenSelectionDialogClosedHandler PanelCloseButtonClicked;
        /// <summary>
        /// Raised after CurrentToolSet swaps the visible content and calls UpdateLayout, so
        /// GetRequiredSize sees the new actual size when the host resizes.
        /// </summary>
        internal event InkToolbars.Events.ToolbarWindowResizingHandler NeedToolbarWindowResized;
        /// <summary>
        /// Notifies the host application that the current set of recent colors should
        /// be updated on the toolbar.
        /// </summary>
        public event RecentColorsUpdatedHandler RecentColorsUpdated;

        /// <summary>
        /// Notifies the host application that a pen contact at the specified point needs to 
        /// be monitored to deal with dismissing the Properties popout when clicking outside it
        /// </summary>
        public event MonitorTouchEventHandler MonitorTouchDown;

        /// <summary>
        /// Builds the popout controls and routes their events into the tool-change logic. The
        /// button arrays must be filled here, because the Update*ForToolType methods dereference
        /// them on the first SetCurrentTool call.
        /// </summary>
        public PenSelectionPanel()
        {
            InitializeComponent();

            // ColorSelected rebuilds the tool XML with the picked color; RecentColorsUpdated is
            // only relayed to the host.
            _colorPickerControl = new ColorPickerCtrl();
            _colorPickerControl.ColorSelected += _colorPickerControl_ColorSelected;
            _colorPickerControl.RecentColorsUpdated += _colorPickerControl_RecentColorsUpdated;

            // Creative picker clicks share creative_color_Click, so a preset chosen in the popout
            // follows the same path as one chosen on the panel.
            _creativePenPickerControl = new CreativePenPickerCtrl();
            _creativePenPickerControl.CreativeButtonClicked += creative_color_Click;

            _penColorButtons = new ColorButton[] { btnBlack, btnRed, btnGreen, btnBlue };
            _fancyPenColorButtons = new ColorButton[] { btnBlack, btnRed, btnFancyGreen, btnBlue };
            _highlighterColorButtons = new ColorButton[] { btnHYellow, btnHGreen, btnHCyan, btnHMagenta };
            _creativeColorButtons = new ColorButton[] { btnC0, btnC1, btnC2, btnC3 };
            _standardWidthButtons = new WidthItemButton[] { btnThinner, btnThin, btnThick, btnThicker };
            _thickerWidthButtons = new WidthItemButton[] { btnW6, btnW10, btnW15, btnW21 };

            // The pen type selector and the line properties control both feed
            // _penSelection_propertyChanged, which dispatches on the event's PropType.
            _penTypeSelection = new PenTypeSelectionCtrl();
            _penTypeSelection.propertyChanged += _penSelection_propertyChanged;

            _linePropertiesControl = new LinePropertiesCtrl();
            _linePropertiesControl.propertyChanged += _penSelection_propertyChanged;

            // Keeps the starting render mode, so HidePopout can restore it even if the color
            // picker was never opened.
            _origProcessRenderMode = RenderOptions.ProcessRenderMode;
        }

        /// <summary>
        /// Must be called before tools are sent or popouts opened: _helper is dereferenced by
        /// DefaultPenTool, GetAssociatedToolXML and SendToolChange, and the popout window is
        /// created here. It also seeds _lastSelectedCreationTool with the default pen, so
        /// SelectLastOrDefault always has a tool to send afterwards.
        /// </summary>
        public void SetHelper(IOverlayHelper helper, string displayId)
        {
            _helper = helper;
            _displayId = displayId;
            _lastSelectedCreationTool = PolylineInkTool.GetDefault(helper.GetSBSDKConnector().GetBoardDriversCalligraphicInkSetting());

            // Each call creates a new popout window. Window.GetWindow may return null while this
            // control is not yet inside a window, which is why UserControl_Loaded sets the owner
            // again.
            _popoutWindow = new PopoutMenuWindow(helper, displayId);
            _popoutWindow.Owner = Window.GetWindow(this);
            _popoutWindow.MonitorContactDown += _popoutWindow_MonitorContactDown;
            // If UpdateComponentSize already ran before the helper arrived, the new popout gets
            // the stored sizing now; otherwise the later UpdateComponentSize call will size it.
            if (_dispUtils != null)
            {
                _popoutWindow.UpdateComponentSize(_dispUtils, _size);
            }
            // Closing the window drops the reference; IsVisibleChanged keeps the pin flyout state
            // in step with hides.
            _popoutWindow.Closed += _popoutWindow_Closed;
            _popoutWindow.IsVisibleChanged += _popoutWindow_IsVisibleChanged;

            btnBasicPen.SetCalligraphicDefault(helper.GetBoardDriversCalligraphicInkSetting());
            _creativePenPickerControl.SetHelper(helper);
        }

        /// <summary>
        /// Forwards contacts that land in the popout to the host, which monitors them so a later
        /// touch outside can dismiss the popout. Nothing happens when no one is subscribed.
        /// </summary>
        private void _popoutWindow_MonitorContactDown(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorTouchDown != null)
            {
                MonitorTouchDown(w, contactId, pt, size);
            }
        }

        /// <summary>
        /// Unsubscribes and clears the field, so code paths that check _popoutWindow for null skip
        /// the closed window.
        /// </summary>
        private void _popoutWindow_Closed(object sender, EventArgs e)
        {
            _popoutWindow.Closed -= _popoutWindow_Closed;
            _popoutWindow = null;
        }

        public event DependencyPropertyChangedEventHandler DisplayModeChanged;
        /// <summary>
        /// Dependency property that defaults to Selecting. Its static callback forwards changes to
        /// the instance method, so bindings and direct sets both update the UI.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
          "DisplayMode", typeof(PenSelectionDialogMode),
          typeof(PenSelectionPanel),
          new UIPropertyMetadata(PenSelectionDialogMode.Selecting,
            new PropertyChangedCallback(OnDisplayModePropertyChanged))
        );
        public PenSelectionDialogMode DisplayMode
        {
            get { return (PenSelectionDialogMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// The null-conditional call ignores any other DependencyObject type.
        /// </summary>
        private static void OnDisplayModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PenSelectionPanel)?.OnDisplayModeChanged(args);
        }

        /// <summary>
        /// Raises DisplayModeChanged first, then shows the close X and the accept button in
        /// Creating and Editing, with the add or save text and title. Selecting shows the push pin
        /// instead, collapses the accept button and leaves the title as it was.
        /// </summary>
        protected virtual void OnDisplayModeChanged(DependencyPropertyChangedEventArgs args)
        {
            DisplayModeChanged?.Invoke(this, args);

            switch (((PenSelectionDialogMode)args.NewValue))
            {
                case PenSelectionDialogMode.Creating:
                    closeButton.Visibility = Visibility.Visible;
                    pushPinControl.Visibility = Visibility.Hidden;
                    btnCloseAction.Visibility = Visibility.Visible;
                    tbCloseAction.Text = StringConstants.STR_FAVORITE_PEN_PANEL_ADD_BUTTON;
                    tbTitle.Text = StringConstants.STR_FAVORITE_PEN_PANEL_ADD_TITLE;
                    break;
                case PenSelectionDialogMode.Editing:
                    closeButton.Visibility = Visibility.Visible;
                    pushPinControl.Visibility = Visibility.Hidden;
                    btnCloseAction.Visibility = Visibility.Visible;
                    tbCloseAction.Text = StringConstants.STR_FAVORITE_PEN_PANEL_SAVE_BUTTON;
                    tbTitle.Text = StringConstants.STR_FAVORITE_PEN_PANEL_CUSTOMIZE_PEN;
                    break;
                case PenSelectionDialogMode.Selecting:
                    closeButton.Visibility = Visibility.Hidden;
                    pushPinControl.Visibility = Visibility.Visible;
                    btnCloseAction.Visibility = Visibility.Collapsed;
                    break;
            }

            // Resetting to EvalNONE makes the next real tool-set assignment count as a change.
            // When the old value was something else, the setter's last branch also makes g visible
            // again if it was hidden.
            CurrentToolSet = WindowEvaluationClass.EvalNONE;
        }

        /// <summary>
        /// Reports a Cancel close action to the host; without subscribers it does nothing.
        /// </summary>
        internal void Cancel()
        {
            if (PanelCloseButtonClicked != null)
            {
                PenSelectionDialogClosedEventArgs args = new PenSelectionDialogClosedEventArgs(PenSelectionDialogCloseAction.Cancel);
                PanelCloseButtonClicked(this, args);
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Reports AddAccept in Creating mode and EditAccept in any other mode. In Selecting mode
        /// the accept button is collapsed, so it cannot normally be clicked.
        /// </summary>
        private void btnCloseAction_Click(object sender, RoutedEventArgs e)
        {
            if (PanelCloseButtonClicked != null)
            {
                PenSelectionDialogClosedEventArgs args = new PenSelectionDialogClosedEventArgs(DisplayMode == PenSelectionDialogMode.Creating ? PenSelectionDialogCloseAction.AddAccept : PenSelectionDialogCloseAction.EditAccept);
                PanelCloseButtonClicked(this, args);
            }
        }

        /// <summary>
        /// Get the InkTool which represents the default pen.
        /// </summary>
        public InkTool DefaultPenTool
        {
            // Builds a fresh default pen on each read, so callers never share one instance;
            // _helper must already be set.
            get
            {
                return PolylineInkTool.GetDefault(_helper.GetBoardDriversCalligraphicInkSetting());
            }
        }

        /// <summary>
        /// Sets the popout owner again once the control is in its window, because the owner chosen
        /// in SetHelper may have been null.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_popoutWindow != null)
            {
                _popoutWindow.Owner = Window.GetWindow(this);
            }
        }

        /// <summary>
        /// Works only when the hosting window is an ExtendedToolbarWindow; in any other window the
        /// click does nothing.
        /// </summary>
        private void btnOfficePensTab_Click(object sender, RoutedEventArgs e)
        {
            ExtendedToolbarWindow tb = Window.GetWindow(this) as ExtendedToolbarWindow;
            if (tb != null)
            {
                tb.AskAddinToShowPenToolRibbon();
            }
        }

        public bool HidingForCapture
        {
            get
            {
                return _bHidingForCapture;
            }
            set
            {
                _bHidingForCapture = value;
            }
        }

        /// <summary>
        /// The creative picker is always notified. The popout is hidden only if it is visible, and
        /// only then is the capture flag recorded, so PanelShowing reshows only a popout that
        /// really was open.
        /// </summary>
        internal void PanelHiding(bool bHidingForCapture = false)
        {
            _creativePenPickerControl.PanelHiding();
            if (_popoutWindow != null && _popoutWindow.IsVisible)
            {
                _bHidingForCapture = bHidingForCapture;
                _popoutWindow.Hide();
            }
        }

        /// <summary>
        /// Reshows the popout only after a capture hide, then clears the flag. After an ordinary
        /// hide it does nothing.
        /// </summary>
        internal void PanelShowing()
        {
            if (_popoutWindow != null && _bHidingForCapture)
            {
                _popoutWindow.Show();
                _bHidingForCapture = false;
            }
        }

        /// <summary>
        /// Entry point when a pen contacts this panel
        /// </summary>
        /// <remarks>Called to see if the contact is inside the popout window, and close the popout if not, 
        /// or provide a hint that the contact is inside the popout, so it can be monitored for touch-outside if necessary</remarks>
        /// <param name="w">The window in which the contact occurred (still assumes this panel belongs to a window that can get WPF events)</param>
        /// <param name="contactId">The contactId of the contact</param>
        /// <param name="pt">The location of the contact in window coordinates</param>
        /// <param name="size">The contact size</param>
        internal void WindowContactDown(Window w, int contactId, Point pt, Size size)
        {
            // We monitor contacts down from the calling window. If the pt is not within the popout window
            // (or child of the popout window), close the popout.
            if (w != null && _popoutWindow != null && _popoutWindow.IsVisible)
            {
                // Test if the contact pt is located within the popout window
                Point ptCheck = w.TranslatePoint(pt, _popoutWindow);
                // A null hit means the contact point falls outside the popout's content.
                IInputElement inputElementInPopout = _popoutWindow.InputHitTest(ptCheck);
                if (inputElementInPopout == null)
                {
                    // The point is tested again against this panel. A hit on one of the three
                    // "more" buttons returns early, so that button's click can toggle the popout;
                    // hiding it here first would make the toggle reopen it.
                    ptCheck = w.TranslatePoint(pt, this);
                    DependencyObject o = this.InputHitTest(ptCheck) as DependencyObject;
                    if (o != null)
                    {
                        BoardAwareControls.BoardButton BoardButton = XAMLHelpers.FindParent<BoardAwareControls.BoardButton>(o);
                        if (BoardButton == this.btnMoreColors || BoardButton == this.btnMorePens || BoardButton == this.btnMoreProps)
                        {
                            return;
                        }

                    }
                    // hide our UI, since we were told pointer was outside all visible UI of this window
                    this.PanelHiding();
                }
            }
        }

        /// <summary>
        /// Switches the title between the favorite-pen add title and the normal panel label as soon
        /// as the value is set.
        /// </summary>
        public bool IsFavoritePenMode
        {
            get { return _isFavoritePenMode; }
            set
            {
                _isFavoritePenMode = value;
                tbTitle.Text = _isFavoritePenMode ? StringConstants.STR_FAVORITE_PEN_PANEL_ADD_TITLE : StringConstants.STR_NOTEBOOK_PANEL_LABEL;
            }
        }

        /// <summary>
        /// Write-only and change-driven. EvalMSO and EvalBLACKLIST replace g with o only in
        /// Selecting mode. Any other value, including those two outside Selecting, restores g when
        /// it is not visible. Each branch calls UpdateLayout before raising the resize request.
        /// </summary>
        public WindowEvaluationClass CurrentToolSet
        {
            set
            {
                if (_currentToolSet != value)
                {
                    _currentToolSet = value;

                    // Hides the popout and g, shows o with the tool-set button and top-aligned
                    // text, and hides the help link.
                    if (_currentToolSet == WindowEvaluationClass.EvalMSO && DisplayMode == PenSelectionDialogMode.Selecting)
                    {
                        if (_popoutWindow != null && _popoutWindow.IsVisible)
                        {
                            _popoutWindow.Hide();
                        }
                        g.Visibility = Visibility.Hidden;
                        btnOfficePensBtn.Visibility = Visibility.Visible;

                        o.Visibility = Visibility.Visible;
                        lblBlacklistHelp.Visibility = Visibility.Hidden;
                        tbOfficeText.Text = StringConstants.STR_OFFICE_TOOLSET;
                        tbOfficeText.VerticalAlignment = VerticalAlignment.Top;
                        this.UpdateLayout();
                        if (this.NeedToolbarWindowResized != null)
                        {
                            this.NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true));
                        }
                    }
                    else if (_currentToolSet == WindowEvaluationClass.EvalBLACKLIST && DisplayMode == PenSelectionDialogMode.Selecting)
                    {
                        if (_popoutWindow != null && _popoutWindow.IsVisible)
                        {
                            _popoutWindow.Hide();
                        }
                        btnOfficePensBtn.Visibility = Visibility.Hidden;
                        g.Visibility = Visibility.Hidden;
                        o.Visibility = Visibility.Visible;
                        lblBlacklistHelp.Visibility = Visibility.Visible;
                        tbOfficeText.Text = StringConstants.STR_NO_ACETATE_MESSAGE;
                        tbOfficeText.VerticalAlignment = VerticalAlignment.Center;
                        this.UpdateLayout();
                        if (this.NeedToolbarWindowResized != null)
                        {
                            this.NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true));
                        }
                    }
                    else if (!g.IsVisible)
                    {
                        tbTitle.Text = _isFavoritePenMode ? StringConstants.STR_FAVORITE_PEN_PANEL_ADD_TITLE : StringConstants.STR_NOTEBOOK_PANEL_LABEL;
                        o.Visibility = Visibility.Hidden;
                        g.Visibility = Visibility.Visible;
                        this.UpdateLayout();
                        if (this.NeedToolbarWindowResized != null)
                        {
                            this.NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An index inside CreativePens.DEFAULT_CREATIVE_PENS gives the button that preset; an
        /// index outside it hides the button. For example, with three presets btnC3 is hidden.
        /// </summary>
        private void SetConfigOrHideButton(int index, CreativePenColorButton btn)
        {
            if (index >= 0 && index < CreativePens.DEFAULT_CREATIVE_PENS.Length)
            {
                CreativePenConfig penConfig = CreativePens.DEFAULT_CREATIVE_PENS[index];
                btn.SetConfigForButton(penConfig, false);
            }
            else
            {
                btn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Called when the pen selection panel is displayed, to make sure any tools such as the last selected item
        /// are set at the appropriate times.
        /// </summary>
        public void SelectLastOrDefault()
        {
            if (_lastSelectedCreationTool != null)
            {
                SendToolChange(_lastSelectedCreationTool.CreationXML);
            }
        }

        /// <summary>
        /// A null tool is ignored. fromInternal is true only when SendToolChange reapplies a tool
        /// locally, and then the stored pointer id is kept. The sub-controls are updated first,
        /// then the visible button sets, then every child of g that implements
        /// IToolDisplayComponent.
        /// </summary>
        public void SetCurrentTool(InkTool tool, int pointerId = 0, bool fromInternal = false)
        {
            bool eraserToggle = false;
            if (tool == null)
            {
                return;
            }
            // Workaround - OI9 sends us "white" for the white highlighter but empty string isn't a valid input for xsd, so we need to map white to our empty color for highlighter
            if (tool.PenType == PenTypes.HIGHLIGHTER_PEN && (tool as PolylineInkTool).PenColor == Color.FromArgb(0, 255, 255, 255))
            {
                // The transparent white highlighter becomes a SelectionTool. eraserToggle then
                // keeps the color and property buttons visible further down.
                tool = new SelectionTool();
                eraserToggle = true;
            }
            if (!fromInternal)
            {
                // Only external callers replace the pointer id that SendToolChange will stamp.
                _currentPointerId = pointerId;
            }
            _currentInkTool = tool;
            // Only creation tools are remembered, so selecting, erasing or stamping leaves
            // SelectLastOrDefault pointing at the last pen.
            if (tool != null && tool.IsCreationTool())
            {
                _lastSelectedCreationTool = tool;
            }

            _colorPickerControl.SetCurrentTool(tool);
            _creativePenPickerControl.SetCurrentTool(tool);
            _penTypeSelection.CurrentTool = tool;
            _linePropertiesControl.SetCurrentTool(tool, true);
            UpdateColorsForToolType(tool);
            UpdateWidthsForToolType(tool);
            foreach (UIElement space in g.Children)
            {
                IToolDisplayComponent idc = space as IToolDisplayComponent;
                if (idc != null)
                {
                    idc.SetCurrentTool(tool);
                }
            }
            // The color and property buttons are hidden for selection, eraser and stamp tools,
            // except for the SelectionTool substituted for the white highlighter.
            bool bHide = (tool != null && !eraserToggle && (tool is SelectionTool || tool is EraserInkTool || tool is StampInkTool));
            btnMoreColors.Visibility = bHide ? Visibility.Hidden : Visibility.Visible;
            btnMoreProps.Visibility = bHide ? Visibility.Hidden : Visibility.Visible;
        }

        #region ISizingComponent Implementation

        /// <summary>
        /// UpdateLayout forces measure and arrange, so ActualWidth and ActualHeight reflect the
        /// current content. Both parameters are ignored.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            this.UpdateLayout();
            return new Size(this.ActualWidth, this.ActualHeight);
        }

        public bool ShouldLeftAlignArrow()
        {
            // Position the arrow pointer on the right for the popout window
            return false;
        }

        public void WheelToggle()
        {
        }

        /// <summary>
        /// Child components of g and o, plus the two picker controls, are resized on every call.
        /// The styling block below runs only on the first call or when the ToolbarSize differs from
        /// the stored one.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            foreach (UIElement space in g.Children)
            {
                ISizingComponent sz = space as ISizingComponent;
                if (sz != null)
                {
                    sz.UpdateComponentSize(dispUtils, size);
                }
            }

            foreach (UIElement space in o.Children)
            {
                ISizingComponent sz = space as ISizingComponent;
                if (sz != null)
                {
                    sz.UpdateComponentSize(dispUtils, size);
                }
            }

            _colorPickerControl.UpdateComponentSize(dispUtils, size);
            _creativePenPickerControl.UpdateComponentSize(dispUtils, size);

            // _dispUtils is null on the first call, so the block always runs once. After that, a
            // call with the same size skips the resource lookups.
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;

                // The creative preset buttons are configured here, under the size check, so that
                // they are set up on every size change.
                SetConfigOrHideButton(0, btnC0);
                SetConfigOrHideButton(1, btnC1);
                SetConfigOrHideButton(2, btnC2);
                SetConfigOrHideButton(3, btnC3);

                // One margin value sets all four margin rows and columns. GetResource returns
                // object, so the unboxing casts here throw if the resource is not the expected
                // type.
                double marginSize = (double)dispUtils.GetResource(size, "pensPanelMarginSize");
                marginLeft.Width = new GridLength(marginSize);
                marginRight.Width = marginLeft.Width;
                marginTop.Height = marginLeft.Width;
                marginBottom.Height = marginLeft.Width;

                double moreButtonSize = (double)dispUtils.GetResource(size, "doubleToolPropertiesIconsSize");
                btnMorePens.Width = moreButtonSize;
                btnMorePens.Height = moreButtonSize;
                btnMorePens.Margin = (Thickness)dispUtils.GetResource(size, "pensPanelMoreButtonTopMargin");

                btnMoreColors.Width = moreButtonSize;
                btnMoreColors.Height = moreButtonSize;
                btnMoreColors.Margin = (Thickness)dispUtils.GetResource(size, "pensPanelMoreButtonMiddleMargin");

                btnMoreProps.Width = moreButtonSize;
                btnMoreProps.Height = moreButtonSize;
                btnMoreProps.Margin = (Thickness)dispUtils.GetResource(size, "pensPanelMoreButtonBottomMargin");

                // Corporate installs collapse both the more-pens button and btnPenOther; other
                // installs show more-pens.
                if (!SettingsHelper.IsCorporateInstall())
                {
                    btnMorePens.Visibility = Visibility.Visible;
                }
                else
                {
                    btnMorePens.Visibility = Visibility.Collapsed;
                    btnPenOther.Visibility = Visibility.Collapsed;
                }

                tbTitle.Style = (Style)dispUtils.GetResource(size, "PenSelectionStyle");
                tbTitle.Text = _isFavoritePenMode ? StringConstants.STR_FAVORITE_PEN_PANEL_ADD_TITLE : StringConstants.STR_NOTEBOOK_PANEL_LABEL;
                tbTitle.Margin = (Thickness)dispUtils.GetResource(size, "pensPanelTitleMargin");

                pushPinControl.UpdateComponentSize(dispUtils, size);

                // _dispUtils and _size were just assigned from the parameters, so they look up the
                // same resources.
                btnCloseAction.Style = _dispUtils.GetResource(_size, "ActivatedButtonStylePrimaryBlue") as Style;
                btnCloseAction.Margin = new Thickness(0, marginSize, 0, marginSize);
                btnCloseAction.VerticalAlignment = VerticalAlignment.Center;
                tbCloseAction.Style = _dispUtils.GetResource(_size, "FavoriteBaseEditStyle") as Style;

                double closeWidth = (double)dispUtils.GetResource(size, "doublePushPinImageSize");
                closeButton.Style = (Style)_dispUtils.GetResource(_size, "XButtonStyle");
                closeButton.FontFamily = new FontFamily("Segoe UI Symbol, Wingdings 2");
                closeButton.FontSize = (double)_dispUtils.GetResource(_size, "pensPanelCloseButtonFontSize");
                closeButton.Width = closeWidth;
                closeButton.Height = closeWidth;

                tbOfficePensBtn.Text = StringConstants.STR_OFFICE_TOOLSET_BTN;

                tbOfficePensBtn.Style = _dispUtils.GetResource(_size, "FavoriteBaseEditStyle") as Style;
                btnOfficePensBtn.Style = _dispUtils.GetResource(_size, "ActivatedButtonStylePrimaryBlue") as Style;
                btnOfficePensBtn.VerticalAlignment = VerticalAlignment.Center;

                tbOfficeText.Text = StringConstants.STR_OFFICE_TOOLSET;
                tbOfficeText.Margin = new Thickness(15, 0, 15, 10);
                tbOfficeText.Style = (Style)dispUtils.GetResource(size, "PenTrayToolSetNameStyle");

                tbBlacklistHelp.Style = (Style)dispUtils.GetResource(size, "PenTrayToolSetNameStyle");
                tbBlacklistHelp.Text = StringConstants.STR_NO_ACETATE_MORE_LINK;
                lblBlacklistHelp.Cursor = Cursors.Hand;
                // The popout is missing before SetHelper and after it closes; otherwise it is
                // resized with the panel.
                if (_popoutWindow != null)
                {
                    _popoutWindow.UpdateComponentSize(dispUtils, size);
                }
                // Reapplies the current tool so the button visibility matches the new layout.
                // Before any tool is set, _currentInkTool is null and the call returns at once.
                SetCurrentTool(_currentInkTool);
            }
        }

        /// <summary>
        /// Picks a color set. A highlighter polyline gets the highlighter set. A fancy custom pen
        /// that is neither crayon nor paintbrush gets the creative set, and a crayon or paintbrush
        /// gets the fancy set. Everything else, including null and non-pen tools, gets the pen set.
        /// Color buttons in g are then shown or hidden to match, except btnColorOther.
        /// </summary>
        private void UpdateColorsForToolType(InkTool tool)
        {
            ColorButton[] colorButtons = _penColorButtons;
            bool bCreativePenConfig = false;
            PolylineInkTool plt = tool as PolylineInkTool;
            if (plt != null)
            {
                if (plt.IsHighlighter)
                {
                    colorButtons = _highlighterColorButtons;
                }
            }
            else
            {
                CustomInkTool custom = tool as CustomInkTool;
                if (custom != null)
                {
                    if (custom.IsFancyPen && !custom.IsCrayon && !custom.IsPaintbrush)
                    {
                        colorButtons = _creativeColorButtons;
                        bCreativePenConfig = true;
                    }
                    else if (custom.IsCrayon || custom.IsPaintbrush)
                    {
                        colorButtons = _fancyPenColorButtons;
                    }
                }
            }

            foreach (UIElement space in g.Children)
            {
                ColorButton button = space as ColorButton;
                if (button != null && button != btnColorOther)
                {
                    if (colorButtons.Contains(button))
                    {
                        button.Show();
                    }
                    else
                    {
                        button.Hide();
                    }
                }
            }
            // Carries the checked position into the new set by index. For example, btnRed at index
            // 1 of the pen set turns into btnHGreen when switching to highlighters. The old set's
            // checked flags are not cleared here.
            if (_currentColorButtons != null && _currentColorButtons != colorButtons)
            {
                for (int i = 0; i < _currentColorButtons.Length; i++)
                {
                    if (_currentColorButtons[i].IsChecked == true)
                    {
                        colorButtons[i].IsChecked = true;
                    }
                }
            }
            _currentColorButtons = colorButtons;
            // In the creative set, the creative "other" button replaces the ordinary one and takes
            // over its checked state only if it already holds tool XML. In the other sets, the
            // ordinary button returns and is checked only if its color is not fully transparent.
            if (bCreativePenConfig)
            {
                bool bWasChecked = btnColorOther.IsChecked == true;
                btnColorOther.Hide();
                btnCreativeColorOther.Show();
                if (bWasChecked)
                {
                    if (!string.IsNullOrEmpty(btnCreativeColorOther.ToolXML))
                    {
                        btnCreativeColorOther.IsChecked = true;
                    }
                }
            }
            else
            {
                bool bWasChecked = btnCreativeColorOther.IsChecked == true;
                btnCreativeColorOther.Hide();
                btnColorOther.Show();
                if (bWasChecked)
                {
                    // Only bother if the new button has a color set
                    if (btnColorOther.Color.A != 0)
                    {
                        btnColorOther.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Highlighter polylines and every fancy custom pen, including crayons and paintbrushes,
        /// get the thicker width set; all other tools get the standard set. btnThicknessOther is
        /// left out of the show/hide loop.
        /// </summary>
        private void UpdateWidthsForToolType(InkTool tool)
        {
            WidthItemButton[] widthButtons = _standardWidthButtons;
            PolylineInkTool plt = tool as PolylineInkTool;
            if (plt != null)
            {
                if (plt.IsHighlighter)
                {
                    widthButtons = _thickerWidthButtons;
                }
            }
            else
            {
                CustomInkTool ct = tool as CustomInkTool;
                if (ct != null && ct.IsFancyPen)
                {
                    widthButtons = _thickerWidthButtons;
                }
            }

            foreach (UIElement space in g.Children)
            {
                WidthItemButton button = space as WidthItemButton;
                if (button != null && button != btnThicknessOther)
                {
                    if (widthButtons.Contains(button))
                    {
                        button.Show();
                    }
                    else
                    {
                        button.Hide();
                    }
                }
            }
            // Same index carry as for colors. For example, a checked btnThick at index 2 becomes
            // btnW15 when switching to the thicker set.
            if (_currentWidthButtons != null && _currentWidthButtons != widthButtons)
            {
                for (int i = 0; i < _currentWidthButtons.Length; i++)
                {
                    if (_currentWidthButtons[i].IsChecked == true)
                    {
                        widthButtons[i].IsChecked = true;
                    }
                }
            }
            _currentWidthButtons = widthButtons;
        }

        #endregion

        #region Popout Handling

        private void btnMoreColors_Click(object sender, RoutedEventArgs e)
        {
            // Resolve the button's left edge to device coordinates
            Point pt = new Point(0, btnMoreColors.ActualHeight / 2);
            // Converts to screen pixels, then divides by DPI so the popout gets device-independent
            // coordinates.
            pt = btnMoreColors.PointToScreen(pt);
            pt = DPIUtils.DivideByDPI(pt);

            // The creative set is showing only when the current tool is a fancy non-crayon,
            // non-paintbrush pen, so those pens get the preset picker instead of the free color
            // picker.
            if (_currentColorButtons == _creativeColorButtons)
            {
                // Creative pen - different content
                ShowPopout(pt, _creativePenPickerControl);
            }
            else
            {
                // Stores the current mode only when it is not already SoftwareOnly, so opening the
                // picker twice does not overwrite the stored mode with SoftwareOnly.
                if (RenderOptions.ProcessRenderMode != RenderMode.SoftwareOnly)
                {
                    _origProcessRenderMode = RenderOptions.ProcessRenderMode;
                }
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                ShowPopout(pt, _colorPickerControl);
            }
        }

        /// <summary>
        /// Acts as a toggle. If the same content is already visible, it only hides it; if other
        /// content is visible, that content is hidden and replaced. It marks the pin flyout as open
        /// on the outer window, and it expects _popoutWindow to exist.
        /// </summary>
        private void ShowPopout(Point ptTarget, IPopoutPanel el)
        {
            if (_popoutWindow.IsVisible)
            {
                _popoutWindow.Hide();
                if (_popoutWindow.ContentElement == el)
                {
                    return;
                }
            }
            _popoutWindow.SetContentPanel(ptTarget, el);
            Window outer = Window.GetWindow(this);
            if (outer != null)
            {
                InkToolbars.View.InkToolbar.Components.Pin.SetPinFlyoutOpen(outer);
            }

            // We must show the popout window before the Showing notification, as the creative pen colors 
            // panel uses that to check colors still supported (DPI mode check occured in Show() event handler)
            _popoutWindow.Show();
            el.Showing();
        }

        /// <summary>
        /// Clears the pin flyout only if a visible popout was hidden, but always restores the saved
        /// process render mode.
        /// </summary>
        public void HidePopout()
        {
            if (_popoutWindow != null && _popoutWindow.IsVisible)
            {
                _popoutWindow.Hide();

                Window outer = Window.GetWindow(this);
                if (outer != null)
                {
                    InkToolbars.View.InkToolbar.Components.Pin.ClearPinFlyoutOpen(outer);
                }
            }
            RenderOptions.ProcessRenderMode = _origProcessRenderMode;
        }

        
        /// <summary>
        /// When the popout becomes hidden, the pin flyout is cleared, except during a capture hide,
        /// so that state survives until PanelShowing. The null check covers events that arrive
        /// after the window closed.
        /// </summary>
        private void _popoutWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_popoutWindow != null)
            {
                if (!((bool)e.NewValue) && !_bHidingForCapture)
                {
                    Window outer = Window.GetWindow(this);
                    if (outer != null)
                    {
                        InkToolbars.View.InkToolbar.Components.Pin.ClearPinFlyoutOpen(outer);
                    }
                }
            }
        }



        #endregion

        #region Events

        /// <summary>
        /// For polyline tools, the line properties control is refreshed first so it reflects the
        /// current tool before the new pen type is applied. Then the clicked button's tool XML goes
        /// through SelectPenType.
        /// </summary>
        private void penType_Click(object sender, RoutedEventArgs e)
        {
            if (_dispUtils != null && _currentInkTool != null && _currentInkTool is PolylineInkTool)
            {
                _linePropertiesControl.CurrentTool = _currentInkTool;
                _linePropertiesControl.UpdateComponentSize(_dispUtils, _size);
            }
            string newToolXML = (sender as PenButton).ToolXML;
            SelectPenType(newToolXML);
        }

        /// <summary>
        /// Empty XML or XML that fails to parse is ignored. The button sets switch to the new type,
        /// and each property the tool supports is then overwritten with the panel's current choice:
        /// the visible checked color and width, the dash style, the opacity and the line end
        /// markers.
        /// </summary>
        private void SelectPenType(string toolXML)
        {
            if (string.IsNullOrEmpty(toolXML))
            {
                return;
            }
            // Bare in mind this may retrieve a null tool
            InkTool tool = InkTool.FromXML(toolXML);
            if (tool == null)
            {
                return;
            }
            UpdateColorsForToolType(tool);
            UpdateWidthsForToolType(tool);

            // Preset fancy pen checks
            var customTool = tool as CustomInkTool;
            if (customTool != null && customTool.IsFancyPen && !customTool.IsCrayon && !customTool.IsPaintbrush)
            {
                // We should have one of the presets checked - its XML gives us our color
                foreach (var b in _currentColorButtons)
                {
                    var cpBtn = b as CreativePenColorButton;
                    if (cpBtn != null && b.IsChecked == true)
                    {
                        toolXML = cpBtn.ToolXML;
                    }
                }
            }
                       
            // Now, update any other pen properties that apply to this pen type with our save settings
            if (tool.SupportsProperty(InkTool.Property.COLORED))
            {
                toolXML = ToolChangeXMLUtilities.ReplaceStrokeColor(toolXML, GetSelectedColor(tool));
            }
            if (tool.SupportsProperty(InkTool.Property.DIMENSIONAL) || tool.SupportsProperty(InkTool.Property.PRESSURE_WIDTH))
            {
                // A dash array is passed only for dimensional tools. Tools that support only
                // pressure width get null.
                var dashArray = tool.SupportsProperty(InkTool.Property.DIMENSIONAL) ? _linePropertiesControl.GetCurrentLineStyle() : null;
                toolXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(toolXML, GetSelectedLineWidth(tool), dashArray);
            }
            if (tool.SupportsProperty(InkTool.Property.OPACITY))
            {
                double opacity = _linePropertiesControl.GetCurrentOpacity();
                toolXML = ToolChangeXMLUtilities.ReplaceOpacity(toolXML, opacity);
            }
            if (tool.SupportsProperty(InkTool.Property.LINE_ENDINGS))
            {
                MarkerStyle styLineStart = _linePropertiesControl.GetCurrentLineStartMarkerStyle();
                MarkerStyle styLineEnd = _linePropertiesControl.GetCurrentLineEndMarkerStyle();
                // A NONE marker leaves that end of the line as it is in the XML.
                if (styLineStart != MarkerStyle.NONE)
                {
                    toolXML = ToolChangeXMLUtilities.ReplaceLineEndProperties(toolXML, true, styLineStart);
                }
                if (styLineEnd != MarkerStyle.NONE)
                {
                    toolXML = ToolChangeXMLUtilities.ReplaceLineEndProperties(toolXML, false, styLineEnd);
                }
            }
            SendToolChange(toolXML);
        }

        /// <summary>
        /// The popout closes only on a final selection, so intermediate picks keep the picker open.
        /// Unlike color_Click, the base tool is the pen button checked in the panel, not the
        /// current tool.
        /// </summary>
        void _colorPickerControl_ColorSelected(object sender, ColorSelectedEventArgs e)
        {
            if (_popoutWindow != null && e.IsFinalSelection)
            {
                _popoutWindow.Hide();
            }

            // Get the pen type selected in the panel
            string toolXML = GetSelectedPenTypeToolChange();

            // If no pen type is selected, then create a new ink tool  
            //  with the default pen type
            if (string.IsNullOrEmpty(toolXML))
            {
                // Falls back to the default pen when no pen button in g is checked.
                toolXML = PolylineInkTool.GetDefault(_helper.GetBoardDriversCalligraphicInkSetting()).CreationXML;
            }

            // Update the current ink tool with the new pen color
            InkTool currentInkTool = InkTool.FromXML(toolXML);
            if (currentInkTool == null)
            {
                return;
            }

            if (e != null)
            {
                // The pointer id comes from the picker's event, so the tool goes to whoever picked
                // the color.
                _currentPointerId = e.PointerId;
            }

            if (currentInkTool != null && currentInkTool.SupportsProperty(InkTool.Property.COLORED) && !string.IsNullOrEmpty(toolXML))
            {
                // The picked color replaces the stroke color, and the other supported properties
                // are refilled from the panel's current selections.
                toolXML = ToolChangeXMLUtilities.ReplaceStrokeColor(toolXML, e.Color);
            }
            if (currentInkTool != null && currentInkTool.SupportsProperty(InkTool.Property.PRESSURE_WIDTH) && !string.IsNullOrEmpty(toolXML))
            {
                var dashArray = currentInkTool.SupportsProperty(InkTool.Property.DIMENSIONAL) ? _linePropertiesControl.GetCurrentLineStyle() : null;
                toolXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(toolXML, GetSelectedLineWidth(currentInkTool), dashArray);
                
            }
            if (currentInkTool != null && currentInkTool.SupportsProperty(InkTool.Property.OPACITY) && !string.IsNullOrEmpty(toolXML))
            {
                double opacity = _linePropertiesControl.GetCurrentOpacity();
                toolXML = ToolChangeXMLUtilities.ReplaceOpacity(toolXML, opacity);
            }
            if (currentInkTool != null && currentInkTool.SupportsProperty(InkTool.Property.LINE_ENDINGS) && !string.IsNullOrEmpty(toolXML))
            {
                MarkerStyle styLineStart = _linePropertiesControl.GetCurrentLineStartMarkerStyle();
                if (styLineStart != MarkerStyle.NONE)
                {
                    toolXML = ToolChangeXMLUtilities.ReplaceLineEndProperties(toolXML, true, styLineStart);
                }
                MarkerStyle styLineEnd = _linePropertiesControl.GetCurrentLineEndMarkerStyle();
                if (styLineEnd != MarkerStyle.NONE)
                {
                    toolXML = ToolChangeXMLUtilities.ReplaceLineEndProperties(toolXML, false, styLineEnd);
                }
            }
            SendToolChange(toolXML);
        }
        
        /// <summary>
        /// Relays the picker's recent-colors change to the host, keeping the original sender.
        /// </summary>
        void _colorPickerControl_RecentColorsUpdated(object sender, RecentColorsUpdatedEventArgs e)
        {
            if (RecentColorsUpdated != null)
            {
                RecentColorsUpdated(sender, e);
            }
        }

        /// <summary>
        /// The list is handed to the color picker unchanged; the null check is only defensive,
        /// since the constructor always creates the picker.
        /// </summary>
        public void SetRecentColors(List<Color> colorList)
        {
            if (_colorPickerControl != null)
            {
                _colorPickerControl.SetRecentColors(colorList);
            }
        }

        /// <summary>
        /// Called when the user selects a predefined color.
        /// </summary>
        /// <remarks>
        /// The logic intentionally uses the Pen from the Current Inking
        /// Tool instead of the Pen from the inking tool that represents
        /// whatever is currently checked in the dialog box.  
        /// </remarks>
        private void color_Click(object sender, RoutedEventArgs e)
        {
            // Non-ColorButton senders are ignored. The base is GetAssociatedToolXML, so stamps and
            // unknown tools become the default pen before recoloring.
            ColorButton cb = sender as ColorButton;
            if (cb == null)
            {
                return;
            }
            Color c = cb.Color;
            string toolXML = GetAssociatedToolXML();
            InkTool currentInkTool = InkTool.FromXML(toolXML);
            if (currentInkTool == null)
            {
                return;
            }

            if (currentInkTool != null && currentInkTool.SupportsProperty(InkTool.Property.COLORED) && !string.IsNullOrEmpty(toolXML))
            {
                toolXML = ToolChangeXMLUtilities.ReplaceStrokeColor(toolXML, c);
                // After recoloring, XML that contains "tool contact" also has its "source"
                // property removed.
                if (toolXML.Contains("tool contact"))
                    toolXML = ToolChangeXMLUtilities.RemoveProperty(toolXML, "source");
            }

            SendToolChange(toolXML);
        }

        /// <summary>
        /// Called when the user selects a width option
        /// </summary>
        /// <remarks>
        /// It intentionally uses the Pen from the Current Inking Tool, and
        /// not the Pen that was selected in the panel
        /// </remarks>
        private void width_Click(object sender, RoutedEventArgs e)
        {
            // For polyline tools, the line properties control is refreshed first. The width then
            // comes straight from the clicked button, not from GetSelectedLineWidth.
            if (_dispUtils != null && _currentInkTool != null && _currentInkTool is PolylineInkTool)
            {
                _linePropertiesControl.SetCurrentTool(_currentInkTool, true);
                _linePropertiesControl.UpdateComponentSize(_dispUtils, _size);
            }
            
            WidthItemButton wib = sender as WidthItemButton;
            if (wib == null)
            {
                return;
            }
            int iWidth = wib.PenWidth;
            string toolXML = GetAssociatedToolXML();
            InkTool currentInkTool = InkTool.FromXML(toolXML);
            if (currentInkTool == null)
            {
                return;
            }

            if (currentInkTool != null && currentInkTool.SupportsProperty(InkTool.Property.PRESSURE_WIDTH) && !string.IsNullOrEmpty(toolXML))
            {
                var dashArray = currentInkTool.SupportsProperty(InkTool.Property.DIMENSIONAL) ? _linePropertiesControl.GetCurrentLineStyle() : null;
                toolXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(toolXML, iWidth, dashArray);
            }

            SendToolChange(toolXML);
        }

        /// <summary>
        /// Empty XML is dropped. On a board display, a non-pen pointer applies the tool locally
        /// through SetCurrentTool with fromInternal true, which keeps _currentPointerId unchanged.
        /// The pointer id is then written into the XML before ToolChanged is raised.
        /// </summary>
        private void SendToolChange(string toolXML)
        {
            if (string.IsNullOrEmpty(toolXML))
            {
                return;
            }

            bool bIsPenPointer = Utilities.CheckPointerIDRepresentPen(_helper, _currentPointerId);
            string toolXMLWithID = toolXML;

            // On a full toolbar window, when we are sent a mouse input but last pen user was a boardpointer, 
            // we want to preserve the joint status for linking mouse+touch inks. 
            // So for mouse input, we refrain from updating _currentPointID in SetCurrentTool.  
            // Since the boardpointer is of the same user, it keeps the user joint with mouse
            // Otherwise, for a new boardpointer pointer id+mouse input +real pen pointer ids, we should preserve current behavior. 
            if (Utilities.IsPenIdBoard(_displayId) && !bIsPenPointer)
            {
                // InkTool.FromXML may return null, and SetCurrentTool ignores a null tool.
                this.SetCurrentTool(InkTool.FromXML(toolXML), 0, true);
            }
            toolXMLWithID = ToolManagerHelper.SetPointerId(toolXMLWithID, _currentPointerId);

            if (ToolChanged != null)
            {
                ToolChanged(null, toolXMLWithID);
            }
        }

        /// <summary>
        /// Gets the XML for the pen type that is currently selected in the tray
        /// </summary>
        /// <returns></returns>
        private string GetSelectedPenTypeToolChange()
        {
            // Returns the first checked PenButton in g's child order, or null so callers can fall
            // back to the default pen.
            foreach (UIElement space in g.Children)
            {
                PenButton selectedPenToolButton = space as PenButton;
                if (selectedPenToolButton != null)
                {
                    if (selectedPenToolButton.IsChecked == true)
                    {
                        return selectedPenToolButton.ToolXML;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the color that is currently selected
        /// </summary>
        private Color GetSelectedColor(InkTool currentTool)
        {
            // Only visible checked color buttons count, so checks left on a hidden set are
            // ignored. If none is found, the default for the tool type is used.
            foreach (UIElement space in g.Children)
            {
                // get the currently selected color button
                ColorButton cbColorButton = space as ColorButton;
                if (cbColorButton != null && cbColorButton.IsVisible)
                {
                    if (cbColorButton.IsChecked == true)
                    {
                        return cbColorButton.Color;
                    }
                }
            }
            return GetDefaultColor(currentTool);
        }

        /// <summary>
        /// Gets the default color for the specified pen type
        /// </summary>
        /// <param name="tool"></param>
        private Color GetDefaultColor(InkTool tool)
        {
            // Highlighter polylines default to highlighter yellow; all other tools, polyline or
            // not, default to black.
            PolylineInkTool plt = tool as PolylineInkTool;
            if (plt != null)
            {
                if (!plt.IsHighlighter)
                {
                    return PolylineInkTool.Black;
                }
                else
                {
                    return PolylineInkTool.HighlighterYellow;
                }
            }
            return PolylineInkTool.Black;
        }

        /// <summary>
        /// Gets the width that is currently selected
        /// </summary>
        private int GetSelectedLineWidth(InkTool tool)
        {
            // Only visible checked width buttons count; if none is found, the per-type default
            // from GetDefaultWidth is used.
            foreach (UIElement space in g.Children)
            {
                // get the currently selected width button
                WidthItemButton widthButton = space as WidthItemButton;
                if (widthButton != null && widthButton.IsVisible)
                {
                    if (widthButton.IsChecked == true)
                    {
                        return widthButton.PenWidth;
                    }
                }
            }
            return GetDefaultWidth(tool);
        }

        /// <summary>
        /// Gets the default width for the specified pen type
        /// </summary>
        /// <param name="tool"></param>
        private int GetDefaultWidth(InkTool tool)
        {
            // Returns 21 for highlighter polylines and 3 for every other tool.
            PolylineInkTool plt = tool as PolylineInkTool;
            if (plt != null)
            {
                if (!plt.IsHighlighter)
                {
                    return 3;
                }
                else
                {
                    return 21;
                }
            }
            return 3;
        }
        #endregion

        /// <summary>
        /// Toggles the pen type popout. The popout is placed at the bottom center of the button,
        /// using the owner window's Left and Top, and it opens only when that window is loaded. The
        /// selector is given the current tool, or the default pen if there is none.
        /// </summary>
        private void btnMorePens_Click(object sender, RoutedEventArgs e)
        {
            if (_dispUtils != null && _currentInkTool != null && _currentInkTool is PolylineInkTool)
            {
                _linePropertiesControl.CurrentTool = _currentInkTool;
                _linePropertiesControl.UpdateComponentSize(_dispUtils, _size);
            }
            // Returning here, when the selector was the visible content, makes a second click
            // close it without resizing or repositioning.
            if (_popoutWindow.IsVisible)
            {
                _popoutWindow.Hide();
                if (_popoutWindow.ContentElement == _penTypeSelection)
                {
                    return;
                }
            }

            // Calculate where the popout needs to be shown
            Point target = new Point(btnMorePens.ActualWidth / 2, btnMorePens.ActualHeight);
            Window ownerWindow = Window.GetWindow(this);
            if (ownerWindow != null && ownerWindow.IsLoaded)
            {
                target = btnMorePens.TranslatePoint(target, ownerWindow);
                target = new Point(ownerWindow.Left + target.X, ownerWindow.Top + target.Y);

                // Update UI for showing
                _penTypeSelection.CurrentTool = _currentInkTool == null ? this.DefaultPenTool : _currentInkTool;
                _penTypeSelection.UpdateComponentSize(_dispUtils, _size);

                ShowPopout(target, _penTypeSelection);
            }
        }

        /// <summary>
        /// Toggles the line properties popout next to the button's left edge. The tool comes from
        /// GetAssociatedToolXML, so stamps and unknown tools are shown as the default pen.
        /// </summary>
        private void btnMoreProps_Click(object sender, RoutedEventArgs e)
        {
            if (_popoutWindow.IsVisible)
            {
                _popoutWindow.Hide();
                if (_popoutWindow.ContentElement == _linePropertiesControl)
                {
                    return;
                }
            }

            // Get helper to show it under the button
            var inkTool = InkTool.FromXML(GetAssociatedToolXML());
            Point target = new Point(0, btnMoreProps.ActualHeight / 2);
            target = btnMoreProps.PointToScreen(target);
            target = DPIUtils.DivideByDPI(target);
            _linePropertiesControl.CurrentTool = inkTool;
            _linePropertiesControl.UpdateComponentSize(_dispUtils, _size);
            ShowPopout(target, _linePropertiesControl);
        }

        #region Property Controls

        /// <summary>
        /// Ignored until SetCurrentTool has given the panel a tool. Only positive pointer ids
        /// replace the stored one. The pen type case sends through SelectPenType and leaves ToolXML
        /// empty, so the final SendToolChange does nothing for that case, as it does for unknown
        /// property types.
        /// </summary>
        private void _penSelection_propertyChanged(object sender, PenPropertySelectedEventArgs e)
        {
            if (this._currentInkTool == null)
            {
                return;
            }
            if (e.PointerId > 0)
            {
                _currentPointerId = e.PointerId;
            }
            string ToolXML = "";
            switch (e.PropType)
            {
                case PropertyType.PropPenType:
                    var newToolType = e.PenType;
                    if (_popoutWindow.IsVisible)
                    {
                        _popoutWindow.Hide();
                    }
                    // Switch to a new pen type
                    SelectPenType(e.PenTypeBaseXML);
                    break;
                case PropertyType.PropWidth:
                    // The cast to int drops any fractional part of the width.
                    ToolXML = HandlePenWidthChange((int)e.PenWidth);
                    break;
                case PropertyType.PropLineEnd:
                    ToolXML = handleLineEndingChange(false, e.LineStartEndStyle);
                    break;
                case PropertyType.PropLineStart:
                    ToolXML = handleLineEndingChange(true, e.LineStartEndStyle);
                    break;
                case PropertyType.PropLineStyle:
                    ToolXML = HandleLineStyleChange(e.LineStyle);
                    break;
                case PropertyType.PropOpacity:
                    ToolXML = HandleOpacityChange(e.PenOpacity);
                    break;
                default:
                    break;
            }
            SendToolChange(ToolXML);
        }

        /// <summary>
        /// Refills the color from the panel, then applies the new width, with the dash array only
        /// for dimensional tools.
        /// </summary>
        private string HandlePenWidthChange(int penWidth)
        {
            string toolXML = GetAssociatedToolXML();
            var inkTool = InkTool.FromXML(toolXML);

            if (!string.IsNullOrEmpty(toolXML) && inkTool.SupportsProperty(InkTool.Property.COLORED) && !string.IsNullOrEmpty(toolXML))
            {
                toolXML = ToolChangeXMLUtilities.ReplaceStrokeColor(toolXML, GetSelectedColor(inkTool));
            }
            if (!string.IsNullOrEmpty(toolXML) && inkTool.SupportsProperty(InkTool.Property.PRESSURE_WIDTH) && !string.IsNullOrEmpty(toolXML))
            {
                var dashArray = inkTool.SupportsProperty(InkTool.Property.DIMENSIONAL) ? _linePropertiesControl.GetCurrentLineStyle() : null;
                // For example, a requested width of 3 is raised to 6 for this eraser type.
                if ((inkTool.PenType == PenTypes.ADVANCED_DRY_ERASER) && (penWidth < 6)) // min width of 6 for advanced eraser
                    penWidth = 6;
                toolXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(toolXML, penWidth, dashArray);
            }
            return toolXML;
        }

        /// <summary>
        /// Uses the current tool's creation XML. An empty XML, a missing tool, a stamp or an
        /// unknown tool type falls back to the default pen, which requires _helper.
        /// </summary>
        private string GetAssociatedToolXML()
        {
            string toolXML = string.Empty;
            toolXML = this._currentInkTool != null ? this._currentInkTool.CreationXML : null;
            if (string.IsNullOrEmpty(toolXML) || this._currentInkTool.ToolType == ToolType.Stamp || this._currentInkTool.ToolType == ToolType.stpeUnknown)
            {
                // Stamps or third party tools cannot be changed, so just create a new generic pen in that case.
                toolXML = PolylineInkTool.GetDefault(_helper.GetBoardDriversCalligraphicInkSetting()).CreationXML;
            }
            return toolXML;
        }

        /// <summary>
        /// Sends the patched XML right away and also returns it; _penSelection_propertyChanged then
        /// passes that return value to SendToolChange as well.
        /// </summary>
        private string HandleOpacityChange(double opacity)
        {
            string toolXML = GetAssociatedToolXML();
            var inkTool = InkTool.FromXML(toolXML);

            if (!string.IsNullOrEmpty(toolXML) && inkTool.SupportsProperty(InkTool.Property.OPACITY))
            {
                toolXML = ToolChangeXMLUtilities.ReplaceOpacity(toolXML, opacity);
                SendToolChange(toolXML);
            }
            return toolXML;
        }

        /// <summary>
        /// Only dimensional tools take the new dash array, combined with the currently selected
        /// width. Other tools get their XML back unchanged.
        /// </summary>
        private string HandleLineStyleChange(System.Collections.Generic.List<double> dashArray)
        {
            string toolXML = GetAssociatedToolXML();
            var inkTool = InkTool.FromXML(toolXML);

            if (!string.IsNullOrEmpty(toolXML) && inkTool.SupportsProperty(InkTool.Property.DIMENSIONAL))
            {
                toolXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(toolXML, GetSelectedLineWidth(inkTool), dashArray);
            }
            return toolXML;
        }

        /// <summary>
        /// isStart chooses the start marker or the end marker; tools without line endings are
        /// returned unchanged.
        /// </summary>
        private string handleLineEndingChange(bool isStart, MarkerStyle markerType)
        {
            string toolXML = GetAssociatedToolXML();
            var inkTool = InkTool.FromXML(toolXML);

            if (!string.IsNullOrEmpty(toolXML) && inkTool.SupportsProperty(InkTool.Property.LINE_ENDINGS))
            {
                toolXML = ToolChangeXMLUtilities.ReplaceLineEndProperties(toolXML, isStart, markerType);
            }
            return toolXML;
        }

        /// <summary>
        /// Sends the preset's XML after the button sets switch to match it and the selected width
        /// is applied with no dash array. It can also reset the creative "other" button, and it
        /// closes the popout only when the creative picker is showing and asks to close after a
        /// selection.
        /// </summary>
        private void creative_color_Click(object sender, RoutedEventArgs e)
        {
            var newButton = sender as CreativePenColorButton;
            if (newButton != null)
            {
                var newToolXML = newButton.ToolXML;
                if (!string.IsNullOrEmpty(newToolXML))
                {
                    // Update current tool width/ dash settings
                    var newTool = InkTool.FromXML(newToolXML);
                    if (newTool != null)
                    {
                        UpdateColorsForToolType(newTool);
                        UpdateWidthsForToolType(newTool);
                        // Read after UpdateWidthsForToolType, so the width comes from the set just
                        // switched to, with the index-carried check.
                        int selectedWidth = GetSelectedLineWidth(newTool);
                        newToolXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(newToolXML, selectedWidth, null);
                    }
                    SendToolChange(newToolXML);      
                }

                if (_creativePenPickerControl.ShouldForgetPreviousSelection)
                {
                    btnCreativeColorOther.SetConfigForButton(null, true);
                }
                if (_popoutWindow.IsVisible && _popoutWindow.ContentElement == _creativePenPickerControl && _creativePenPickerControl.ShouldCloseAfterSelect)
                {
                    _popoutWindow.Hide();
                }
            }
        }

        /// <summary>
        /// Asks the launcher helper for the help URL for a fixed topic, opens it with
        /// Process.Start, then logs a usage event.
        /// </summary>
        private void Blacklist_Help(object sender, EventArgs e)
        {
            // Do not collect current sender window data because we do not know what origin user app is
            Process.Start(SMARTAppLauncher.GetHelpURL("NoInk"));
            new UTAPI.Event(UTEnum.Events.BLACKLIST, UTEnum.Methods.OPENHELPFILE).log();
        }
        #endregion
        /// <summary>
        /// Stores the pointer id that the next SendToolChange will stamp into the tool XML.
        /// </summary>
        private void button_ReceivePointID(int pointID)
        {
            _currentPointerId = pointID;
        }
    }
}

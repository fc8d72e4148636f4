/*
 * A pen tray panel with three parts: a header showing the current toolset's icon and name, an
 * optional row of toolset selector buttons, and a body display control built for the current
 * toolset. The ToolChanged and OnCommand events of the body control are relayed out through this
 * control's own events. SetCurrentToolset follows the host's toolset only until the user clicks a
 * selector button; that manual choice holds until the control's visibility changes.
 * UpdateComponentSize supplies the DisplayUtils, and the header code dereferences them, so it must
 * run before toolsets are set or clicked. PenTypeButton is a toggle button that reads its tool
 * type from a pen config's XML template and swaps hot and normal images on contact and mouse.
 */
using System;
using RalsaTra;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelleVioWindowTracker;
using DraveZo;
using InkToolbars.Model.ToolsetConfig;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for PenToolsTrayControl.xaml
    /// </summary>
    public partial class PenToolsTrayControl : UserControl, IToolbarItemPanel
    {
        /// <summary>
        /// Re-raised from the body display control's events of the same kind.
        /// </summary>
        public event ToolbarToolSelectedWithXMLHandler ToolChanged;
        public event OnCommandHandler OnCommand;
        /// <summary>
        /// Raised when a new body control has been sized, so the host can resize its window.
        /// </summary>
        internal event InkToolbars.Events.ToolbarWindowResizingHandler NeedToolbarWindowResized;

        private const string calligraphicXML = "class=\"calligraphicink\"";


        private BoardAwareControls.BoardToggleButton _penTools = new BoardAwareControls.BoardToggleButton();
        private BoardAwareControls.BoardToggleButton _highlighterTools = new BoardAwareControls.BoardToggleButton();
        /// <summary>
        /// Current tool; it is stored even when no body control exists and is handed to each body
        /// control when it is built.
        /// </summary>
        private InkTool _inkTool = new InkTool();

        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        private List<BoardAwareControls.BoardToggleButton> _colorButtons = new List<BoardAwareControls.BoardToggleButton>();
        private List<BoardAwareControls.BoardToggleButton> _widthButtons = new List<BoardAwareControls.BoardToggleButton>();
        /// <summary>
        /// Selector buttons currently placed in gridHeader, rebuilt whenever the available list
        /// changes.
        /// </summary>
        private List<BoardAwareControls.BoardToggleButton> _toolsetButtons = new List<BoardAwareControls.BoardToggleButton>();
        /// <summary>
        /// Toolsets offered in the selector row, in insertion order; Contains checks keep
        /// duplicates out.
        /// </summary>
        private List<Model.ToolsetConfig.ToolSet> _availableToolsets = new List<Model.ToolsetConfig.ToolSet>();

        private Model.ToolsetConfig.ToolSet _toolSet;
        IOverlayHelper _helper;

        private DefaultToolSetDisplayControl _toolSetDisplayControl;

        private Dictionary<PenToolConfig, InkTool> _lastPenForConfig = new Dictionary<PenToolConfig,InkTool>();

        /// <summary>
        /// True when more than one toolset is available and rows aren't force-hidden; SetWidths
        /// uses it to give the header rows height or zero.
        /// </summary>
        bool _bShowToolSetRows;
        /// <summary>
        /// While set, _bShowToolSetRows is no longer recomputed when the list changes.
        /// </summary>
        bool _bForceHideToolSetRows;
        /// <summary>
        /// Makes the next UpdateComponentSize run its full pass even though the size is unchanged.
        /// </summary>
        bool bNeedsComponentSizeUpdate = false;
        /// <summary>
        /// Set by a selector click; while true, SetCurrentToolset returns early.
        /// </summary>
        bool _manualToolSet;

        public PenToolsTrayControl()
        {
            InitializeComponent();
        }

        internal void SetOverlayHelper(IOverlayHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Handlers are removed with freshly made delegates, which works because delegate equality
        /// compares target and method.
        /// </summary>
        internal void Shutdown()
        {
            if (_toolSetDisplayControl != null)
            {
                _toolSetDisplayControl.ToolChanged -= new ToolbarToolSelectedWithXMLHandler(PenToolsTrayControl_ToolChanged);
                _toolSetDisplayControl.OnCommand -= new OnCommandHandler(PenToolsTrayControl_OnCommand);
                _toolSetDisplayControl.Shutdown();
            }
        }

        /// <summary>
        /// Detaches the old body control from gridTray and its events, then builds a
        /// DefaultToolSetDisplayControl only for default-UI or notebook toolsets. For any other
        /// toolset the previous control object is re-attached with the new toolset. _toolSet must
        /// already be set.
        /// </summary>
        private void CreateDisplayForToolSet()
        {
            UIElement oldControl = _toolSetDisplayControl;
            UIElement newControl = oldControl;

            if(oldControl != null)
            {
                gridTray.Children.Remove(_toolSetDisplayControl);
                _toolSetDisplayControl.ToolChanged -= new ToolbarToolSelectedWithXMLHandler(PenToolsTrayControl_ToolChanged);
                _toolSetDisplayControl.OnCommand -= new OnCommandHandler(PenToolsTrayControl_OnCommand);
            }

            if(_toolSet.UsesDefaultUI || _toolSet is NotebookToolSet)
            {
                _toolSetDisplayControl = new DefaultToolSetDisplayControl();
            }
            

            if(_toolSetDisplayControl != null)
            {
                newControl = _toolSetDisplayControl;
                _toolSetDisplayControl.SetOverlayHelper(_helper);
                _toolSetDisplayControl.ToolChanged += new ToolbarToolSelectedWithXMLHandler(PenToolsTrayControl_ToolChanged);
                _toolSetDisplayControl.OnCommand += new OnCommandHandler(PenToolsTrayControl_OnCommand);
                _toolSetDisplayControl.CurrentToolSet = _toolSet;
                gridTray.Children.Add(newControl);
                
                // The body control starts from the stored tool with pointer id 0.
                _toolSetDisplayControl.SetCurrentTool(_inkTool, 0);

                // Update the layout of the tool set display if we were passed display utils
                if(_dispUtils != null)
                {
                    _toolSetDisplayControl.UpdateComponentSize(_dispUtils, _size);

                    // We have to tell the main window about this change, since the tools tray just got bigger/smaller
                    if (NeedToolbarWindowResized != null)
                    {
                        bNeedsComponentSizeUpdate = true; // we want to tell the toolbar window we need to do a sizing update, so that it recalculates the
                                                          // the heights/widths

                        // Trigger the resizing in the window
                        NeedToolbarWindowResized(this, new Events.ToolbarWindowResizingEventArgs(true, true));
                    }
                }

            }
            
            // Set width/height for this control
            if(newControl != null)
            {
                // Body sits in column 0, row 1 of gridTray.
                Grid.SetColumn(newControl, 0);
                Grid.SetRow(newControl, 1);
            }

            // Replays the recorded command states so a newly built body control matches earlier
            // calls.
            UpdateCommandButtonState();
        }

        /// <summary>
        /// Last enabled flag per command name, kept so it can be replayed to each new body control;
        /// accessed under a lock on itself.
        /// </summary>
        Dictionary<string, bool> _commandButtonState = new Dictionary<string, bool>();

        /// <summary>
        /// A repeated command name overwrites its earlier flag before the flags are pushed.
        /// </summary>
        internal void SetCommandButtonEnabled(string command, bool bEnabled)
        {
            lock (_commandButtonState)
            {
                _commandButtonState[command] = bEnabled;
            }

            UpdateCommandButtonState();
        }

        private void UpdateCommandButtonState()
        {
            if (_toolSetDisplayControl != null && _toolSetDisplayControl != null)
            {
                lock(_commandButtonState)
                {
                    foreach(string command in _commandButtonState.Keys)
                    {
                        bool bEnabled = _commandButtonState[command];
                        _toolSetDisplayControl.SetCommandButtonEnabled(command, bEnabled);
                    }
                }
            }
        }

        private void PenToolsTrayControl_NeedToolbarWindowResized(object sender, InkToolbars.Events.ToolbarWindowResizingEventArgs e)
        {
            if(NeedToolbarWindowResized != null)
                NeedToolbarWindowResized(sender, e);
        }

        private void PenToolsTrayControl_ToolChanged(ExtendedToolbarWindow sender, string formattedXML)
        {
            if (ToolChanged != null)
                ToolChanged(sender, formattedXML);
        }

        private void PenToolsTrayControl_OnCommand(string command)
        {
            if (OnCommand != null)
                OnCommand(command);
        }



        /// <summary>
        /// Write-only; it takes effect at the next change to the available list.
        /// </summary>
        public bool HideToolSetRows { set { _bForceHideToolSetRows = value; } }

        /**
         * SetCurrentToolset will change the display to the given toolset IF the user has not manually
         * chosen a different toolset yet
         */
        public void SetCurrentToolset(ToolSet toolSet)
        {
            if(_manualToolSet)
            {
                // User has selected a specific toolset - don't change it out from under them.
                return;
            }

            // Uses Equals, so setting an equal toolset leaves the body and header untouched.
            if(_toolSet == null || _toolSet.Equals(toolSet) == false)
            {
                _toolSet = toolSet;
                CreateDisplayForToolSet();
                
                // Throws NullReferenceException if UpdateComponentSize hasn't yet set _dispUtils;
                // a missing icon resource yields a null Source.
                imgCurrentToolset.Source = _dispUtils.GetResource(_size, toolSet.ResourceKey + "_Icon") as ImageSource;
                tbCurrentToolSetName.Text = toolSet.DisplayName;
            }

            // Runs even when the toolset is unchanged, which also refreshes the selector check
            // marks.
            AddAvailableToolset(toolSet);
        }

        /// <summary>
        /// Called with false, AdjustAvailableToolSetDisplay still updates which selector is
        /// checked.
        /// </summary>
        public void AddAvailableToolset(ToolSet toolSet)
        {
            bool bListChanged = false;
            if(!_availableToolsets.Contains(toolSet))
            {
                bListChanged = true;
                _availableToolsets.Add(toolSet);
            }

            AdjustAvailableToolSetDisplay(bListChanged);
        }

        /// <summary>
        /// Removes by case-insensitive AppName and moves off a removed current toolset. _toolSet
        /// must be non-null. The first switch goes through SetCurrentToolset, which does nothing
        /// while a manual choice is set; the later check clears that flag and falls back to a
        /// default from the list. Example: with [Default, AppX] current AppX, removing "appx"
        /// switches to a new default set, drops AppX, and rebuilds the row.
        /// </summary>
        public void RemoveAvailableToolset(string appName, bool bForceRemove = false)
        {
            // If the currently active tool set is the tool set that has been removed,
            // then switch to the default set
            if (_toolSet.AppName.Equals(appName, StringComparison.CurrentCultureIgnoreCase))
            {
                SetCurrentToolset(ToolSet.CreateDefaultToolset());
            }

            bool bListChanged = false;
            ToolSet ts = null;
            foreach(ToolSet toolSet in _availableToolsets)
            {
                // Look for the tool set that is being removed.
                if(toolSet.AppName.Equals(appName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ts = toolSet;
                    break;
                }
            }

            // check for IsDefaultToolSet to avoid removing all tool sets.
            if (ts != null && (ts.IsDefaultToolSet == false || bForceRemove))
            {
                _availableToolsets.Remove(ts);
                bListChanged = true;
            }

            // Look to see if the current tool set is still in the list
            bool bCurrentInSet = false;
            ToolSet defaultToolSet = null;
            foreach (ToolSet toolSet in _availableToolsets)
            {
                // This comparison is ordinal and case-sensitive, unlike the search above.
                if(_toolSet.AppName == toolSet.AppName)
                {
                    bCurrentInSet = true;
                }

                if(toolSet.IsDefaultToolSet)
                {
                    // If several defaults are listed, the last one is used.
                    defaultToolSet = toolSet as ToolSet;
                }
            }

            // Current tool set no longer in the list, so switch to the default
            if(!bCurrentInSet && defaultToolSet != null)
            {
                _manualToolSet = false;
                SetCurrentToolset(defaultToolSet);
            }

            AdjustAvailableToolSetDisplay(bListChanged);
        }

        /// <summary>
        /// Removes by equality only; unlike the AppName overload it never switches the current
        /// toolset.
        /// </summary>
        public void RemoveAvailableToolset(ToolSet toolSet)
        {
            bool bListChanged = false;
            if (_availableToolsets.Contains(toolSet))
            {
                _availableToolsets.Remove(toolSet);
                bListChanged = true;
            }

            AdjustAvailableToolSetDisplay(bListChanged);
        }

        /// <summary>
        /// Does nothing until _dispUtils is set. On a list change it recomputes row visibility,
        /// removes the old selector buttons and rebuilds them. Buttons are built only if at least
        /// one non-default toolset exists. Each call then syncs the checked states.
        /// </summary>
        private void AdjustAvailableToolSetDisplay(bool bListChanged)
        {
            if (_dispUtils != null)
            {
                if (_bForceHideToolSetRows == false && bListChanged == true)
                {
                    _bShowToolSetRows = _availableToolsets.Count > 1;
                    SetWidths();
                }

                if (bListChanged == true)
                {
                    foreach (BoardAwareControls.BoardToggleButton toolSetButton in _toolsetButtons)
                    {
                        if (gridHeader.Children.Contains(toolSetButton))
                        {
                            gridHeader.Children.Remove(toolSetButton);
                        }
                    }

                    _toolsetButtons.Clear();

                    if (_bShowToolSetRows)
                    {
                        bool bFoundNonDefaultToolSet = false;

                        foreach (ToolSet toolSet in _availableToolsets)
                        {
                            if (!toolSet.IsDefaultToolSet)
                            {
                                bFoundNonDefaultToolSet = true;
                                break;
                            }
                        }

                        if(bFoundNonDefaultToolSet)
                        {
                            double gridSize = (double)_dispUtils.GetResource(_size, "gridSize");
                            // Same height SetWidths gives this row when rows are shown.
                            toolAllToolSetsRow.Height = new GridLength(gridSize);

                            double iconSize = (double)_dispUtils.GetResource(_size, "penTrayToolSetIconsSize");

                            // Buttons start at column 2; the col > 5 check below stops after
                            // column 5, so at most four buttons (columns 2 to 5) are made.
                            int row = 2;
                            int col = 2;

                            foreach (ToolSet toolSet in _availableToolsets)
                            {
                                ToolSetSelectorButton toolSetButton = new ToolSetSelectorButton(toolSet);
                                toolSetButton.Click += new RoutedEventHandler(toolSetSelector_Click);
                                Grid.SetColumn(toolSetButton, col++);
                                Grid.SetRow(toolSetButton, row);
                                // The automation id embeds the AppName in upper case.
                                AutomationProperties.SetAutomationId(toolSetButton, "INK_TS_SELECTOR_" + toolSet.AppName.ToUpperInvariant());

                                toolSetButton.UpdateComponentSize(_dispUtils, _size);
                                gridHeader.Children.Add(toolSetButton);
                                _toolsetButtons.Add(toolSetButton);

                                // Make sure this doesn't get too crazy - we only have so much
                                // space for these things.
                                if (col > 5)
                                    break;
                            }
                        }
                        else
                        {
                            // Collapses the selector row when only default toolsets are listed.
                            toolAllToolSetsRow.Height = new GridLength(0);
                        }
                    }
                }

                // Now go through the buttons and select/deselect as necessary
                foreach (BoardAwareControls.BoardToggleButton toolsetButton in _toolsetButtons)
                {
                    // Matches by ordinal AppName, so every button whose Tag toolset has the
                    // current AppName is checked.
                    toolsetButton.IsChecked = ((toolsetButton.Tag as ToolSet).AppName == _toolSet.AppName);
                }
            }
        }

        /// <summary>
        /// Switches straight to the clicked toolset without the manual check and always rebuilds
        /// the body, even for the toolset already shown. The manual flag is set afterwards, even if
        /// the sender isn't a selector button.
        /// </summary>
        private void toolSetSelector_Click(object sender, RoutedEventArgs e)
        {
            ToolSetSelectorButton tsb = sender as ToolSetSelectorButton;
            if(tsb != null)
            {
                _toolSet = tsb.ToolSet;
                CreateDisplayForToolSet();
                imgCurrentToolset.Source = _dispUtils.GetResource(_size, tsb.ToolSet.ResourceKey + "_Icon") as ImageSource;
                tbCurrentToolSetName.Text = tsb.ToolSet.DisplayName;
                AddAvailableToolset(tsb.ToolSet);
            }

            _manualToolSet = true;
        }


        /// <summary>
        /// Cached by UpdateComponentSize; an empty Size until the first full pass.
        /// </summary>
        private Size _requiredSize;

        /// <summary>
        /// Both arguments are ignored; the cached size is returned.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            return _requiredSize;
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // A full pass runs only the first time, on a size change, or after the body was
            // rebuilt; a different dispUtils with the same size is ignored.
            if(_dispUtils == null || _size != size || bNeedsComponentSizeUpdate)
            {
                bNeedsComponentSizeUpdate = false;

                _dispUtils = dispUtils;
                _size = size;
                // SetWidths reads _dispUtils, so the fields must be stored first.
                SetWidths();
                double iconSize = (double)dispUtils.GetResource(size, "penTrayToolSetIconsSize");
                imgCurrentToolset.Width = iconSize;
                imgCurrentToolset.Height = iconSize;

                tbCurrentToolSetName.Style = dispUtils.GetResource(size, "PenTrayToolSetNameStyle") as Style;
                borderHeaderRows.Style = dispUtils.GetResource(size, "PenTrayHeaderBorderStyle") as Style;

                
                // Passing true forces the selector buttons to be rebuilt at the new size.
                AdjustAvailableToolSetDisplay(true);

                if (_toolSetDisplayControl != null)
                {
                    _toolSetDisplayControl.UpdateComponentSize(_dispUtils, _size);
                }

                double width = (double)dispUtils.GetResource(size,"doublePenTrayPanelWidth");
                // Forces a synchronous layout pass so ActualHeight reflects the sizes just set.
                this.UpdateLayout();
                _requiredSize = new Size(width, this.ActualHeight);
            }
        }

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }


        public InkTool CurrentTool
        {
            get
            {
                return _inkTool;
            }
        }

        public void SetCurrentTool(InkTool tool, int pointerId = 0)
        {
            _inkTool = tool;

            if(_toolSetDisplayControl != null)
            {
                _toolSetDisplayControl.SetCurrentTool(tool, pointerId);
            }
        }

        /// <summary>
        /// Does nothing while the current tool is a creation tool.
        /// </summary>
        public void SelectLastOrDefault()
        {
            if (CurrentTool.IsCreationTool() == false && _toolSetDisplayControl != null)
            {
                _toolSetDisplayControl.SelectLastOrDefault();
            }
        }

        

        /// <summary>
        /// The three side-column resources are optional and skipped when missing; gridSize is
        /// required and must be a double. With gridSize 40, the four tool columns are 40 wide, and
        /// both header rows are 40 tall when shown and 0 when hidden.
        /// </summary>
        public void SetWidths()
        {
            if (_dispUtils == null)
                return;

            object resource;

            resource = _dispUtils.GetResource(_size, "doubleToolTabColumnWidth");
            if (resource != null)
                toolTypeColumn.Width = new GridLength((double)resource);

            resource = _dispUtils.GetResource(_size, "doubleToolColumnDividerWidth");
            if (resource != null)
                toolsDividerColumn.Width = new GridLength((double)resource);

            resource = _dispUtils.GetResource(_size, "doubleToolColumnLeftBorderWidth");
            if (resource != null)
                toolRightSpacerColumn.Width = new GridLength((double)resource);

            // make all of the tool columns the same size
            double col = (double)_dispUtils.GetResource(_size, "gridSize");
            toolsColumn1.Width = new GridLength(col);
            toolsColumn2.Width = new GridLength(col);
            toolsColumn3.Width = new GridLength(col);
            toolsColumn4.Width = new GridLength(col);


            // Keep rows the same height as columns
            if (_bShowToolSetRows)
            {
                toolCurrentToolSetRow.Height = new GridLength(col);
                toolAllToolSetsRow.Height = new GridLength(col);
            }
            else
            {
                toolCurrentToolSetRow.Height = new GridLength(0);
                toolAllToolSetsRow.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// The handler fires on both showing and hiding.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // We reset back to auto-manage mode here, so that a toolset the user picked manually
            // only sticks until the tray is shown or hidden again.
            _manualToolSet = false;
        }

        public void HideTitle()
        {
            // Collapses only the current-toolset row; a later SetWidths with rows shown restores
            // it.
            toolCurrentToolSetRow.Height = new GridLength(0);
        }


        public void WheelToggle()
        {
        }
    }


    /// <summary>
    /// Toggle button for one PenToolConfig. Its tool type is fixed at construction, and its images
    /// exist only after UpdateComponentSize; before that the contact and mouse handlers set Content
    /// to null.
    /// </summary>
    public class PenTypeButton : BoardAwareControls.BoardToggleButton, ISizingComponent
    {
        public PenTypeButton(PenToolConfig config)
        {
            _penToolConfig = config;
            SelectToolTypeFromXML();
        }

        private PenToolConfig _penToolConfig;

        public PenToolConfig PenToolConfig
        {
            get
            {
                return _penToolConfig;
            }
        }

        private Image _normalStateImage;
        private Image _hotStateImage;

        /// <summary>
        /// Each call builds new normal and hot Image objects from the ResourceKey + "Icon" and
        /// ResourceKey + "IconHot" resources; a missing resource gives a null Source.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Set the image up
            double iconSize = (double)dispUtils.GetResource(size, "penTrayPenTypeIconsSize");
            ImageSource source = dispUtils.GetResource(size, _penToolConfig.ResourceKey + "Icon") as ImageSource;
            _normalStateImage = new Image();
            _normalStateImage.Width = iconSize;
            _normalStateImage.Height = iconSize;
            _normalStateImage.Source = source;
            this.Content = _normalStateImage;

            source = dispUtils.GetResource(size, _penToolConfig.ResourceKey + "IconHot") as ImageSource;
            _hotStateImage = new Image();
            _hotStateImage.Width = iconSize;
            _hotStateImage.Height = iconSize;
            _hotStateImage.Source = source;

            this.Style = dispUtils.GetResource(size, "PenToolTypeTabStyle") as Style;
        }

        public bool Matches(InkTool tool)
        {
            // Compares only the ToolType, so buttons for two configs of the same type both match
            // the same tool.
            return (tool != null) && (tool.ToolType == _toolType);
        }

        private ToolType _toolType = ToolType.Pen;

        /// <summary>
        /// Fills the template placeholders with sample values (black, width 3, no calligraphic
        /// part) so the XML can be parsed, and keeps the parsed tool's type. If parsing returns
        /// null and the filled XML is empty, the type becomes Spotlight; otherwise it stays Pen. A
        /// null XMLFormat throws at the first Replace.
        /// </summary>
        private void SelectToolTypeFromXML() // Do not call this method to select the button on the panel
        {
            string xml = _penToolConfig.XMLFormat;

            xml = xml.Replace("{color}", "#000000");
            xml = xml.Replace("{width}", "3");
            xml = xml.Replace("{calligraphic}", "");
            InkTool tempInkTool = InkTool.FromXML(xml);

            if (tempInkTool != null)
            {
                _toolType = tempInkTool.ToolType;
            }
            else
            {
                if (string.IsNullOrEmpty(xml))
                    _toolType = ToolType.Spotlight;
            }
        }


        // Contact Functionality
        public override void OnContactDown(int contactId, Point pt, Size size)
        {
            // The hot image shows on contact down and the normal one returns on contact up.
            base.OnContactDown(contactId, pt, size);
            this.Content = _hotStateImage;
        }

        public override void OnContactUp(int contactId, Point pt, Size size)
        {
            this.Content = _normalStateImage;
            base.OnContactUp(contactId, pt, size);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            // Mouse hover swaps the same two images as contact does.
            this.Content = _hotStateImage;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            this.Content = _normalStateImage;
            base.OnMouseLeave(e);
        }

    }

}

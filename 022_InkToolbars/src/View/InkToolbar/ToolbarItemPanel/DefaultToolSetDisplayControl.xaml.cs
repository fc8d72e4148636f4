/*
 * Builds an ink toolbar panel with two parts: a column of pen-type buttons, one for each pen
 * configuration in the assigned tool set, and a tray of color, width and command buttons for the
 * selected configuration. Setting CurrentToolSet or calling UpdateComponentSize rebuilds the
 * column, but only after both display utilities and a tool set are present. SetCurrentTool checks
 * the buttons that match an incoming tool and may switch the selected configuration, which
 * rebuilds the tray. Tray clicks fill the configuration's XML template with the checked color and
 * width and raise ToolChanged, while command clicks raise OnCommand. The last pointer id that any
 * button reports is shared state, used for eraser handling and written into the XML.
 */
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar;
using DraveZo;
using DraleRix;
using SMARTInkWindowTracker;
using RalsaTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Automation;
using System.Globalization;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for DefaultToolSetDisplayControl.xaml
    /// </summary>
    public partial class DefaultToolSetDisplayControl : UserControl
    {
        #region Variables

        /// <summary>
        /// Starts as a fresh InkTool, so CurrentTool is non-null until SetCurrentTool is first
        /// called.
        /// </summary>
        private InkTool _inkTool = new InkTool();
        /// <summary>
        /// Color and width buttons of the currently selected configuration; AddColors and AddWidths
        /// clear and refill them on every tray rebuild.
        /// </summary>
        private List<BoardToggleButton> _colorButtons = new List<BoardToggleButton>();
        private List<BoardToggleButton> _widthButtons = new List<BoardToggleButton>();
        private List<BoardToggleButton> _toolsetButtons = new List<BoardToggleButton>();
        /// <summary>
        /// Command buttons of the current tray; commandClick forwards a click only when the sender
        /// is in this list.
        /// </summary>
        private List<CommandSelectorButton> _commandButtons = new List<CommandSelectorButton>();
        private List<InkToolbars.Model.ToolsetConfig.ToolSet> _availableToolsets = new List<InkToolbars.Model.ToolsetConfig.ToolSet>();
        /// <summary>
        /// Attribute text put in place of the {calligraphic} placeholder when the board's
        /// calligraphic ink setting is on; otherwise the placeholder becomes empty.
        /// </summary>
        private const string calligraphicXML = @"class=""calligraphicink""";

        /// <summary>
        /// Cached by UpdateComponentSize and used to size every button created later; GenerateUI
        /// builds nothing until this is set.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        private InkToolbars.Model.ToolsetConfig.ToolSet _toolSet;
        /// <summary>
        /// Selected pen configuration. ResetUI nulls it, so the next SelectPenToolConfig call
        /// always rebuilds the tray.
        /// </summary>
        private InkToolbars.Model.ToolsetConfig.PenToolConfig _currentToolConfig;
        /// <summary>
        /// Remembered tool for each configuration, used to restore its color and width when it is
        /// selected again; a null entry means use the configuration defaults.
        /// </summary>
        private Dictionary<InkToolbars.Model.ToolsetConfig.PenToolConfig, PolylineInkTool> _lastPenForConfig = new Dictionary<PenToolConfig, PolylineInkTool>();

        private IOverlayHelper _helper;
        /// <summary>
        /// Last tool given to SetCurrentTool that reports IsCreationTool; SelectLastOrDefault
        /// replays it.
        /// </summary>
        private InkTool _lastCreationTool;

        /// <summary>
        /// Created at most once, and only for tool sets whose resource key is "OfficeApp"; Shutdown
        /// detaches its click handler.
        /// </summary>
        private ColorSelectorOfficeButton _colorOfficeButton;
        /// <summary>
        /// Zero means no pointer has been reported; penOption_Click stamps the id into the XML only
        /// when it is greater than zero.
        /// </summary>
        private int _currentPointerId = 0;

        /// <summary>
        /// Maps a command name to its enabled flag. Entries outlive tray rebuilds, so AddCommands
        /// can apply them to new buttons. Every access locks the dictionary.
        /// </summary>
        private Dictionary<string, bool> _commandEnabledState = new Dictionary<string, bool>();

        /// <summary>
        /// Raised with a null sender and the tool XML, which is null when the selected
        /// configuration has no template.
        /// </summary>
        public event ToolbarToolSelectedWithXMLHandler ToolChanged;
        public event OnCommandHandler OnCommand;

        #endregion

        public DefaultToolSetDisplayControl()
        {
            InitializeComponent();
        }

        public InkTool CurrentTool
        {
            get { return _inkTool; }
        }

        /// <summary>
        /// Records the pointer id and the tool and remembers creation tools, then re-checks the
        /// buttons. That step may select a different configuration and rebuild the tray.
        /// </summary>
        public void SetCurrentTool(InkTool tool, int pointerId)
        {
            _currentPointerId = pointerId;
            _inkTool = tool;
            if (_inkTool != null && _inkTool.IsCreationTool())
            {
                _lastCreationTool = _inkTool;
            }
            CheckButtonsToMatchCurrentTool();
        }

        public InkToolbars.Model.ToolsetConfig.ToolSet CurrentToolSet
        {
            set
            {
                // Rebuilds only when the value differs by Equals, so assigning the same tool set
                // keeps the current tray and remembered pens. While nothing is set yet, any value,
                // including null, triggers a rebuild.
                if (_toolSet == null || !_toolSet.Equals(value))
                {
                    _toolSet = value;
                    GenerateUI();
                }
            }
        }

        public void SetOverlayHelper(IOverlayHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Only the office button's click handler is detached here; handlers on the other buttons
        /// stay attached.
        /// </summary>
        public void Shutdown()
        {
            if (null != _colorOfficeButton)
            {
                _colorOfficeButton.Click -= new System.Windows.RoutedEventHandler(this.officePenOption_Click);
            }
        }

        /// <summary>
        /// Sized with the values current when it is created; a later UpdateComponentSize does not
        /// resize it, because this method returns early once the button exists.
        /// </summary>
        private void CreateColorOfficeButton()
        {
            if (null == _colorOfficeButton)
            {
                _colorOfficeButton = new ColorSelectorOfficeButton();
                _colorOfficeButton.UpdateComponentSize(_dispUtils, _size);
                _colorOfficeButton.Click += new System.Windows.RoutedEventHandler(officePenOption_Click);
                AutomationProperties.SetAutomationId(this._colorOfficeButton, "INK_OFFICE_COLOR_BUTTON");
            }
        }

        /// <summary>
        /// SetWidths needs _dispUtils, so the fields are stored first. The closing GenerateUI
        /// clears the remembered pens and the selected configuration.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;

            SetWidths();

            toolsBorderTop.Style = (Style)dispUtils.GetResource(size, "ToolsDividerBorderStyle");
            toolsBorderBottom.Style = (Style)dispUtils.GetResource(size, "ToolsDividerBorderStyle");
            toolTypeGrid.Background = (Brush)dispUtils.GetResource(size, "TrayPanelTabDarkBrush");

            GenerateUI();
        }

        #region UI Generation

        /// <summary>
        /// Clears only the pen-type column. Tray buttons stay until the next SelectPenToolConfig
        /// removes them, and the column's row definitions are kept, so their count only grows.
        /// </summary>
        private void ResetUI()
        {
            toolTypeGrid.Children.Clear();
            _currentToolConfig = null;
            _lastPenForConfig.Clear();
        }

        private void GenerateUI()
        {
            ResetUI();

            if (_dispUtils != null && _toolSet != null)
            {
                if (_toolSet.ResourceKey == "OfficeApp")
                {
                    CreateColorOfficeButton();
                }

                PopulatePenTypesTab();
            }
        }

        /// <summary>
        /// Adds one button per configuration, in the order the tool set returns them, each in its
        /// own row. Automation ids use the already incremented index, so the button in row 0 gets
        /// the suffix 1.
        /// </summary>
        private void PopulatePenTypesTab()
        {
            int rowIndex = 0;
            foreach (PenToolConfig config in _toolSet.GetToolConfigs())
            {
                PenTypeButton penTypeButton = new PenTypeButton(config);
                penTypeButton.Click += new RoutedEventHandler(penTypes_Click);
                penTypeButton.PointerIDReceived += new PointerIDEventHandler(penOption_PointerIDReceived);

                // Rows are added only when the grid has too few. With three configurations and one
                // existing row, two rows are added. Each addition also copies the first size row's
                // height to the extra-half row.
                if (this.toolTypeGrid.RowDefinitions.Count <= rowIndex)
                {
                    this.toolTypeGrid.RowDefinitions.Add(new RowDefinition());
                    this.toolPensRowExtraHalf.Height = this.toolPensSizeRow1.Height;
                }

                Grid.SetRow(penTypeButton, rowIndex++);
                this.toolTypeGrid.Children.Add(penTypeButton);
                if (_dispUtils != null)
                {
                    penTypeButton.UpdateComponentSize(_dispUtils, _size);
                }
                AutomationProperties.SetAutomationId(penTypeButton, "INK_DEFAULT_TS_PEN_TYPE_" + rowIndex); 
            }
        }

        /// <summary>
        /// Does nothing for null or for the configuration already selected. Otherwise it removes
        /// the old tray buttons, finds the color and width to pre-check, and lays out the new
        /// buttons from tray column 2.
        /// </summary>
        private void SelectPenToolConfig(PenToolConfig config)
        {
            if (config != null && config != _currentToolConfig)
            {

                _currentToolConfig = config;
                
                // Remove the buttons
                foreach (ColorSelectorButton btn in _colorButtons)
                {
                    gridToolsetTray.Children.Remove(btn);
                }
                foreach (WidthSelectorButton btn in _widthButtons)
                {
                    gridToolsetTray.Children.Remove(btn);
                }
                foreach (CommandSelectorButton btn in _commandButtons)
                {
                    gridToolsetTray.Children.Remove(btn);
                }
                RemoveColorOfficeButton();

                // Get the last color and width for the tool (look for last things we remembered, else use the default)
                bool restoredPreviousInkTool = _lastPenForConfig.ContainsKey(config) && _lastPenForConfig[config] != null;

                Color colorToCheck = restoredPreviousInkTool ? _lastPenForConfig[config].PenColor : config.DefaultColor;
                int widthToCheck = restoredPreviousInkTool ? _lastPenForConfig[config].PenWidth : config.DefaultWidth;

                // add the buttons
                int currentRow = this.AddColors(2, 0, config.GetColors(), colorToCheck);
                if (this.AddColorOfficeButton(2, currentRow))
                {
                    currentRow++;
                }
                this.AddWidths(2, currentRow, config.GetWidths(), widthToCheck);
                this.AddCommands(2, currentRow, config.GetCommands());

                // Positions the divider borders from the row of the selected pen-type button. Only
                // rows 0, 1 and 2 are handled; any other row leaves the borders as they were.
                foreach (var child in this.toolTypeGrid.Children)
                {
                    PenTypeButton button = child as PenTypeButton;
                    if (button == null || button.PenToolConfig != config)
                    {
                        continue;
                    }

                    int row = Grid.GetRow(button);

                    if (row == 0)
                    {
                        toolsBorderTop.Visibility = Visibility.Collapsed;
                        toolsBorderBottom.Visibility = Visibility.Visible;

                        Grid.SetRow(toolsBorderBottom, 1);
                        Grid.SetRowSpan(toolsBorderBottom, 3);
                    }
                    else if (row == 1)
                    {
                        toolsBorderTop.Visibility = Visibility.Visible;
                        toolsBorderBottom.Visibility = Visibility.Visible;

                        Grid.SetRow(toolsBorderTop, 0);

                        Grid.SetRow(toolsBorderBottom, 2);
                        Grid.SetRowSpan(toolsBorderBottom, 2);
                    }
                    else if (row == 2)
                    {
                        toolsBorderTop.Visibility = Visibility.Collapsed;
                        toolsBorderBottom.Visibility = Visibility.Visible;

                        Grid.SetRow(toolsBorderTop, 0);

                        Grid.SetRow(toolsBorderBottom, 0);
                        Grid.SetRowSpan(toolsBorderBottom, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Places four buttons per row in columns startCol to startCol+3, wrapping before a button
        /// is placed. With startCol 2 and five colors, the fifth reaches column 6, which is past 5,
        /// so it goes to row 1, column 2, and the method returns 2. An empty sequence returns 0.
        /// Every button whose color equals defaultColor is checked.
        /// </summary>
        private int AddColors(int startCol, int startRow, IEnumerable<Color> colors, Color defaultColor)
        {
            int currentRow = startRow;
            int currentColumn = startCol;

            _colorButtons.Clear();

            bool bNoColorButtons = true;
            foreach (var color in colors)
            {
                bNoColorButtons = false;
                if (currentColumn > 3 + startCol)
                {
                    currentRow++;
                    currentColumn = startCol;
                }

                ColorSelectorButton btn = new ColorSelectorButton(color, "penTrayColorIconsSize", "ToolbarBoardColorButtonStyle");
                btn.UpdateComponentSize(_dispUtils, _size);
                Grid.SetRow(btn, currentRow);
                Grid.SetColumn(btn, currentColumn);
                gridToolsetTray.Children.Add(btn);
                btn.Click += new RoutedEventHandler(penOption_Click);
                btn.PointerIDReceived += new PointerIDEventHandler(penOption_PointerIDReceived);
                _colorButtons.Add(btn);

                if (color == defaultColor)
                {
                    btn.IsChecked = true;
                }

                currentColumn++;

                AutomationProperties.SetAutomationId(btn, "INK_DEFAULT_TS_COLOR_" + color); 
            }

            if (bNoColorButtons)
            {
                return 0;
            }

            return (currentRow - startRow) + 1;
        }

        /// <summary>
        /// Keeps the latest pointer id from any tray or pen-type button; penOption_Click reads it.
        /// </summary>
        private void penOption_PointerIDReceived( int pointerId )
        {
            _currentPointerId = pointerId;
        }

        /// <summary>
        /// Same four-column layout as AddColors, but it wraps after a button is placed and returns
        /// nothing. Every button whose width equals defaultWidth is checked.
        /// </summary>
        private void AddWidths(int startCol, int startRow, IEnumerable<int> widths, int defaultWidth)
        {
            int currentRow = startRow;
            int currentColumn = startCol;

            _widthButtons.Clear();

            foreach (var width in widths)
            {
                WidthSelectorButton btn = new WidthSelectorButton(width);
                btn.UpdateComponentSize(_dispUtils, _size);
                Grid.SetRow(btn, currentRow);
                Grid.SetColumn(btn, currentColumn);
                gridToolsetTray.Children.Add(btn);
                btn.Click += new RoutedEventHandler(penOption_Click);
                btn.PointerIDReceived += new PointerIDEventHandler(penOption_PointerIDReceived);
                _widthButtons.Add(btn);

                if (width == defaultWidth)
                {
                    btn.IsChecked = true;
                }

                currentColumn++;
                if (currentColumn > 3 + startCol)
                {
                    currentRow++;
                    currentColumn = startCol;
                }
                AutomationProperties.SetAutomationId(btn, "INK_DEFAULT_TS_WIDTH_" + width); 
            }
        }

        /// <summary>
        /// Uses the four-column layout that AddWidths uses, then applies the stored enabled states.
        /// Specific automation ids are given only to the three command names tested here.
        /// </summary>
        private void AddCommands(int startCol, int startRow, IEnumerable<CommandData> commands)
        {
            int currentRow = startRow;
            int currentColumn = startCol;

            _commandButtons.Clear();

            foreach (var command in commands)
            {
                CommandSelectorButton commandSelectorButton = new CommandSelectorButton(command);
                commandSelectorButton.UpdateComponentSize(_dispUtils, _size);
                Grid.SetRow(commandSelectorButton, currentRow);
                Grid.SetColumn(commandSelectorButton, currentColumn);
                gridToolsetTray.Children.Add(commandSelectorButton);
                commandSelectorButton.Click += new EventHandler(commandClick);

                _commandButtons.Add(commandSelectorButton);

                currentColumn++;
                if (currentColumn > 3 + startCol)
                {
                    currentRow++;
                    currentColumn = startCol;
                }

                if (command.command == "PPT_ADD_PAGE")
                {
                    AutomationProperties.SetAutomationId(commandSelectorButton, "PPT_FS_ADDPAGE_BUTTON"); 
                }
                else if (command.command == "PPT_CLEAR_PAGE")
                {
                    AutomationProperties.SetAutomationId(commandSelectorButton, "PPT_FS_CLEARPAGE_BUTTON"); 
                }
                else if (command.command == "PPT_CAPTURE")
                {
                    AutomationProperties.SetAutomationId(commandSelectorButton, "PPT_FS_CAPTURE_BUTTOM"); 
                }
            }

            this.UpdateCommandButtonVisibility();
        }

        /// <summary>
        /// The state is stored even when no button for the command exists yet. AddCommands applies
        /// it when the tray is rebuilt.
        /// </summary>
        internal void SetCommandButtonEnabled(string command, bool bEnabled)
        {
            lock (_commandEnabledState)
            {
                _commandEnabledState[command] = bEnabled;
            }

            this.UpdateCommandButtonVisibility();
        }

        /// <summary>
        /// A disabled command is set to Hidden, not Collapsed, so its grid cell stays reserved. A
        /// button whose command has no stored entry keeps its current visibility.
        /// </summary>
        private void UpdateCommandButtonVisibility()
        {
            if (_commandButtons != null)
            {
                lock (_commandEnabledState)
                {
                    foreach (string strCommand in _commandEnabledState.Keys)
                    {
                        foreach (CommandSelectorButton button in _commandButtons)
                        {
                            if (button.CommandData.command.Equals(strCommand))
                            {
                                button.Visibility = (_commandEnabledState[strCommand]) ? Visibility.Visible : Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the button only when it exists, the tool set key is "OfficeApp" and office overlay
        /// mode is on. It spans the four tray columns, and the return value tells the caller
        /// whether a row was used.
        /// </summary>
        private bool AddColorOfficeButton(int startCol, int startRow)
        {
            if (null != _colorOfficeButton)
            {
                if (null != this._toolSet && this._toolSet.ResourceKey == "OfficeApp" && InkToolbars.Model.ToolsetConfig.ToolSet.IsOfficeOverlayMode())
                {
                    Grid.SetRow(_colorOfficeButton, startRow);
                    Grid.SetColumn(_colorOfficeButton, startCol);
                    Grid.SetColumnSpan(_colorOfficeButton, 4);
                    gridToolsetTray.Children.Add(_colorOfficeButton);
                    return true;
                }
            }
            return false;
        }

        private bool RemoveColorOfficeButton()
        {
            if (null != _colorOfficeButton && gridToolsetTray.Children.Contains(_colorOfficeButton))
            {
                gridToolsetTray.Children.Remove(_colorOfficeButton);
                return true;
            }
            return false;
        }

        #endregion
        #region Event Handling

        /// <summary>
        /// Configurations are compared by reference. Calling penOption_Click with a null sender
        /// skips both check-clearing branches and the final element read, so the XML uses the color
        /// and width that the rebuilt tray checked.
        /// </summary>
        private void penTypes_Click(object sender, RoutedEventArgs e)
        {
            PenTypeButton button = sender as PenTypeButton;

            if (button != null)
            {
                foreach (PenToolConfig penConfig in _toolSet.GetToolConfigs())
                {
                    if (penConfig == button.PenToolConfig)
                    {
                        SelectPenToolConfig(penConfig);

                        penOption_Click(null, null);

                        break;
                    }
                }

                foreach (UIElement child in toolTypeGrid.Children)
                {
                    BoardToggleButton childButton = child as BoardToggleButton;
                    if (childButton != null)
                    {
                        // Makes the column act as a single choice: only the clicked button stays
                        // checked.
                        childButton.IsChecked = (child == sender);
                    }
                }
            }
        }

        private void commandClick(object sender, EventArgs e)
        {
            foreach (CommandSelectorButton btn in _commandButtons)
            {
                if (btn == sender)
                {
                    CommandData data = btn.CommandData;
                    if (OnCommand != null)
                    {
                        OnCommand.Invoke(data.command);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Handles color and width clicks and the replays from other handlers. For an eraser
        /// pointer the sender is treated as null, so every button of the clicked kind is unchecked
        /// and no event is raised. Requires SetOverlayHelper before any click that reaches a
        /// non-empty template, because _helper is dereferenced there.
        /// </summary>
        private void penOption_Click(object sender, RoutedEventArgs e)
        {
            object currentSender = sender;
            bool isEraser = false;

            if (Utilities.CheckPointerIDRepresentEraser(_helper, _currentPointerId))
            {
                currentSender = null;
                isEraser = true;
            }

            // Unchecks the other buttons of the clicked kind and checks the sender, so colors and
            // widths act as two separate single-choice groups.
            foreach (UIElement child in gridToolsetTray.Children)
            {
                ColorSelectorButton colorButton = child as ColorSelectorButton;
                WidthSelectorButton widthButton = child as WidthSelectorButton;

                if ((sender is ColorSelectorButton) && colorButton != null)
                {
                    colorButton.IsChecked = colorButton == currentSender;
                }

                if ((sender is WidthSelectorButton) && widthButton != null)
                {
                    widthButton.IsChecked = widthButton == currentSender;
                }
            }

            if (isEraser)
            {
                return;
            }
            // Start from the configuration defaults, or black at width 3 when no configuration is
            // selected. Checked tray buttons then override these values, and the sender is applied
            // last.
            Color c = _currentToolConfig != null ? _currentToolConfig.DefaultColor : Colors.Black;
            int width = _currentToolConfig != null ? _currentToolConfig.DefaultWidth : 3;

            // First, get all values set.
            foreach (UIElement child in gridToolsetTray.Children)
            {
                SetPenOptionsFromElement(child, ref c, ref width);
            }

            // Second, finalize the xml with the new color and width
            SetPenOptionsFromElement(sender, ref c, ref width);
            string xml = _currentToolConfig != null ? _currentToolConfig.XMLFormat : null;
            // Example: the template has {color} and {width}, blue is checked and the width 8
            // button was clicked, so the result carries blue and "8" in the invariant culture,
            // plus the pointer id when one is known.
            if (!string.IsNullOrWhiteSpace(xml))
            {
                xml = xml.Replace("{color}", DisplayUtils.ToSimpleString(c));
                xml = xml.Replace("{width}", width.ToString(CultureInfo.InvariantCulture));
                bool isCalligraphicInk = _helper.GetBoardDriversCalligraphicInkSetting();                
                xml = xml.Replace("{calligraphic}", isCalligraphicInk ? calligraphicXML : "");

                if (_currentPointerId > 0)
                {
                    xml = ToolManagerHelper.SetPointerId(xml, _currentPointerId);
                }
            }
            // Finally, send out.
            if (ToolChanged != null)
            {
                ToolChanged.Invoke(null, xml);
            }
        }

        /// <summary>
        /// Does nothing until SetOverlayHelper has been called. It replays a click on the first
        /// color button to emit a pen tool, then asks the enclosing ExtendedToolbarWindow to show
        /// the pen ribbon.
        /// </summary>
        private void officePenOption_Click(object sender, RoutedEventArgs e)
        {
            if (null != _helper)
            {
                this.penOption_Click(_colorButtons[0], null);
                ExtendedToolbarWindow toolbarWindow = XAMLHelpers.FindParent<ExtendedToolbarWindow>(this);
                toolbarWindow.AskAddinToShowPenToolRibbon();
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so only an explicit true counts. An element that is
        /// neither a color nor a width button leaves both values unchanged.
        /// </summary>
        private void SetPenOptionsFromElement(object element, ref Color c, ref int width)
        {
            ColorSelectorButton colorButton = element as ColorSelectorButton;
            if (colorButton != null && colorButton.IsChecked == true)
            {
                c = colorButton.Color;
            }
            WidthSelectorButton widthButton = element as WidthSelectorButton;
            if (widthButton != null && widthButton.IsChecked == true)
            {
                width = widthButton.PenWidth;
            }
        }

        #endregion
        #region Helper Methods

        /// <summary>
        /// Checks each pen-type button that matches the current tool, provided the tool passes
        /// IsInkToolValid. A match is selected only when the tool does not come from a tool
        /// contact. If none matches, the first button is checked, its memory is cleared and it is
        /// selected. Finally the color and width buttons are aligned with the tool.
        /// </summary>
        private void CheckButtonsToMatchCurrentTool()
        {
            bool foundMatch = false;
            PenTypeButton firstButton = null;

            bool fromToolContact = _inkTool != null && _inkTool.FromToolContact();

            foreach (UIElement child in toolTypeGrid.Children)
            {
                PenTypeButton penTypeButton = child as PenTypeButton;
                if (penTypeButton != null)
                {
                    if (firstButton == null)
                    {
                        firstButton = penTypeButton;
                    }
                    if (penTypeButton.Matches(_inkTool) && IsInkToolValid(_inkTool))
                    {
                        foundMatch = true;
                        if (!fromToolContact)
                        {
                            // This runs before the clone is stored, so the rebuilt tray pre-checks
                            // the color and width remembered earlier. CheckOnMatch below then
                            // moves the checks to the new tool. If several buttons match, each is
                            // selected in turn and the last one decides the tray.
                            SelectPenToolConfig(penTypeButton.PenToolConfig);
                        }
                        penTypeButton.IsChecked = true;
                        // When the clone is not a PolylineInkTool, the as cast stores null, which
                        // SelectPenToolConfig treats as no memory.
                        _lastPenForConfig[penTypeButton.PenToolConfig] = _inkTool.Clone() as PolylineInkTool;
                    }
                    else
                    {
                        penTypeButton.IsChecked = false;
                    }
                }
            }
            if (!foundMatch && firstButton != null)
            {
                firstButton.IsChecked = true;
                _lastPenForConfig[firstButton.PenToolConfig] = null;
                // Does nothing when the first configuration is already selected, because
                // SelectPenToolConfig ignores the current configuration.
                SelectPenToolConfig(firstButton.PenToolConfig);
            }

            // For office tool sets with a polyline template, the first color button is checked
            // when the tool is a pen, or a highlighter with a highlighter template; CheckOnMatch
            // is not used in that case.
            if (this._toolSet != null && this._toolSet.IsOfficeToolSet)
            {
                if (this._currentToolConfig != null && _inkTool != null && _currentToolConfig.XMLFormat != null && _currentToolConfig.XMLFormat.StartsWith("<polyline"))
                {
                    if (this._currentToolConfig.XMLFormat.Contains("hilighter") && this._inkTool.ToolType == ToolType.Highlighter)
                    {
                        //We have updated XML from office setting
                        this._colorButtons[0].IsChecked = true;
                        return;
                    }
                    else if (this._inkTool.ToolType == ToolType.Pen)
                    {
                        //We have updated XML from office setting
                        this._colorButtons[0].IsChecked = true;
                        return;
                    }
                }
            }
            else
            {
                foreach (BoardToggleButton button in this._colorButtons)
                {
                    ((ColorSelectorButton)button).CheckOnMatch(this._inkTool);
                }

                foreach (BoardToggleButton button in this._widthButtons)
                {
                    ((WidthSelectorButton)button).CheckOnMatch(this._inkTool);
                }
            }
        }
        /// <summary>
        /// A tool counts as valid when at least one of these holds: it has creation XML, it has a
        /// mode, its pen type is defined, or its tool type is not Custom.
        /// </summary>
        private bool IsInkToolValid(InkTool tool)
        {
            return !string.IsNullOrEmpty(tool.CreationXML) ||
                !string.IsNullOrEmpty(tool.Mode) ||
                tool.PenType != PenTypes.Undefined ||
                tool.ToolType != ToolType.Custom;
        }

        /// <summary>
        /// Selects the last chosen ink tool, or the default black 3-width pen if none is available
        /// </summary>
        public void SelectLastOrDefault()
        {
            // Builds a black, width-3 polyline only when no creation tool has been remembered. The
            // calligraphic attribute comes from BoardInfo here, not from the overlay helper, and
            // the result is kept for later calls.
            if (_lastCreationTool == null)
            {
                _lastCreationTool = InkTool.FromXML(string.Format(@"<polyline stroke=""#000000"" stroke-width=""3"" {0} />", BoardInfo.GetInstance().CalligraphicInk ? calligraphicXML : ""));
            }
            // The second check covers FromXML returning null, in which case no event is raised.
            if (_lastCreationTool != null)
            {
                if (ToolChanged != null)
                {
                    ToolChanged.Invoke(null, _lastCreationTool.ToXML());
                }
            }
        }

        /// <summary>
        /// Returns early until display utilities are set. The first three column resources may be
        /// missing and are null-checked, but "gridSize" has to exist as a double. Rows that
        /// PopulatePenTypesTab adds after this runs keep the default star height until the next
        /// call.
        /// </summary>
        public void SetWidths()
        {
            if (_dispUtils == null)
            {
                return;
            }

            object width = _dispUtils.GetResource(_size, "doubleToolTabColumnWidth");
            if (width != null)
            {
                toolTypeColumn.Width = new GridLength((double)width);
            }

            width = _dispUtils.GetResource(_size, "doubleToolColumnDividerWidth");
            if (width != null)
            {
                toolsDividerColumn.Width = new GridLength((double)width);
            }

            width = _dispUtils.GetResource(_size, "doubleToolColumnLeftBorderWidth");
            if (width != null)
            {
                toolRightSpacerColumn.Width = new GridLength((double)width);
            }

            double gridSize = (double)_dispUtils.GetResource(_size, "gridSize");
            toolsColumn1.Width = new GridLength(gridSize);
            toolsColumn2.Width = new GridLength(gridSize);
            toolsColumn3.Width = new GridLength(gridSize);
            toolsColumn4.Width = new GridLength(gridSize);

            foreach (RowDefinition row in toolTypeGrid.RowDefinitions)
            {
                row.Height = new GridLength(gridSize);
            }

            foreach (RowDefinition row in gridToolsetTray.RowDefinitions)
            {
                // The extra-half row in the tray is collapsed to zero height; every other tray row
                // gets the grid size.
                if (!string.IsNullOrEmpty(row.Name) && row.Name == "toolPensRowExtraHalf")
                {
                    row.Height = new GridLength(0);
                }
                else
                {
                    row.Height = new GridLength(gridSize);
                }
            }
        }


        #endregion

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the panel becomes visible for an office tool set while the current tool is
            // neither a pen nor a highlighter, a click on the first color button is replayed to
            // emit a pen tool again.
            if ((bool)e.NewValue && this._toolSet != null && this._toolSet.IsOfficeToolSet && this._inkTool != null &&
                _inkTool.ToolType != ToolType.Pen && _inkTool.ToolType != ToolType.Highlighter && this._colorButtons.Count > 0 )
            {
                this.penOption_Click(_colorButtons[0], null);
            }
        }
    }
}

/*
 * Shows a tabbed pen-properties panel: a row of tab buttons (pen style, colour, line style,
 * transparency) decides which of four child panels is visible. Setting CurrentTool hands the tool
 * to every child panel and hides the tabs for properties that tool does not support.
 * UpdateComponentSize must run before the tab buttons exist, because it stores the display
 * utilities and size that button creation reads; it then applies sizes, builds or resizes the tabs
 * and selects the pen tab. Tool changes come from child panels or from colour edits applied to the
 * tool's creation XML, and leave through ToolChanged as XML. PropertiesMode chooses the title text
 * and whether the pin image or the title button is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DraveZo;
using RalsaTra;

using InkToolbars.View.InkToolbar;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels; 
using InkToolbars.Events;
using InkToolbars.Model.ToolsetConfig; 

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    public partial class NBPenSelectionControl : UserControl, IToolSetDisplayPanel, ISizingComponent
    {
        #region Events
        /// <summary>
        /// Raised by TitleBtn_Click with the current PropertiesMode.
        /// </summary>
        public event PropertiesPanelTitleBtnHandler TitleBtnClicked;
        #endregion Events

        #region Properties
        /// <summary>
        /// Read only by ChangePropertiesModeUI, which runs inside UpdateComponentSize, so a new
        /// mode shows on screen only after the next size update.
        /// </summary>
        public NBPenPropertiesMode PropertiesMode { get; set; }
        #endregion Properties

        /// <summary>
        /// Null until CurrentTool is set; in that case UpdateVisibleTabs decides the tabs from a
        /// new PolylineInkTool.
        /// </summary>
        private InkTool _inkTool;
        /// <summary>
        /// Filled once by the CurrentToolSet setter and never replaced afterwards.
        /// </summary>
        private NotebookToolSet _currentToolSet; 

        /// <summary>
        /// Stored by UpdateComponentSize and read by CreateTabButtons and ChangePropertiesModeUI,
        /// so neither can do its work before the first size update.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
       
        private IOverlayHelper _helper;
        /// <summary>
        /// Stays (0,0) until UpdateComponentSize computes it.
        /// </summary>
        public Size _requiredSize = new Size(0, 0);
        
        /// <summary>
        /// The four tab buttons stay null until CreateTabButtons runs. While they are null,
        /// UpdateVisibleTabs returns early, so a tool set before the first size update is laid out
        /// later by UpdateTabButtons.
        /// </summary>
        PropertiesPanelButton penSelectionBtn;
        PropertiesPanelButton colorSelectionBtn;
        PropertiesPanelButton lineStyleSelectionBtn;
        PropertiesPanelButton transparencySelectionBtn;
        /// <summary>
        /// Two blank buttons that fill the grid columns left empty when property tabs are hidden.
        /// </summary>
        PropertiesPanelButton[] placeholderButtons;

        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;

        public event ToolbarToolSelectedWithXMLHandler ToolChanged;

        public NBPenSelectionControl()
        {
            InitializeComponent();

            PropertiesMode = NBPenPropertiesMode.Selector; 
        }

        #region IToolSetDisplayPanel Members

        public InkTool CurrentTool
        {
            // The tabs are updated before the panels get the tool. If the checked tab becomes
            // hidden, the pen tab is selected first; PenSetPanel then re-checks the preset that
            // matches the new tool.
            set
            {
                _inkTool = value;
                UpdateVisibleTabs();

                PenSetPanel.CurrentTool = _inkTool;
                PenSetPanel.CheckButtonsForCurrentTool();
                PenColorPanel.CurrentTool = _inkTool;
                OpacityPanel.CurrentTool = _inkTool; 
                LinePropertiesPanel.CurrentTool = _inkTool; 
            }
        }

        /// <summary>
        /// Builds a tool from the first pen config of the first notebook tool config. When there is
        /// no tool set, or every config list is empty, it falls back to
        /// PolylineInkTool.GetDefault(false).
        /// </summary>
        public InkTool DefaultPenTool
        {
            get
            {
                InkTool inkTool;

                if (null != _currentToolSet)
                {
                    foreach (NotebookPenToolConfig penToolConfig in _currentToolSet.GetNBToolConfigs())
                    {
                        foreach (NotebookPenConfig config in penToolConfig.GetPenConfigs())
                        {

                            // Returns on the first pass, so the loops only reach the very first
                            // pen config.
                            inkTool = InkTool.FromXML(config.ToolChangeXML);
                            return inkTool;

                        }
                    }
                }

                return PolylineInkTool.GetDefault(false);
            }
        }

        /// <summary>
        /// Writes the chosen colour into the current tool's creation XML and sends the result.
        /// Nothing is sent when there is no tool, the tool lacks the Color property, or its XML is
        /// null or empty.
        /// </summary>
        private void colorPropertiesPanel_ColorSelected(object sender, ColorSelectedEventArgs e)
        {
            Color selectedColor = e.Color;

            if ((null != _inkTool) && (_inkTool.SupportsProperty(InkTool.Property.Color)))
            {
                string xml = _inkTool.CreationXML;

                if (!string.IsNullOrEmpty(xml))
                {
                    xml = ToolChangeXMLUtilities.ReplaceStrokeColor(xml, selectedColor);
                    SendToolChange(xml);
                }
            }
        }

        private void SendToolChange(string xml)
        {
            if (ToolChanged != null)
            {
                // The sender is null for XML built here, unlike PropsPanel_ToolChanged, which
                // passes on its sender.
                ToolChanged(null, xml);
            }
        }

        public ToolSet CurrentToolSet
        {
            // The assigned value is ignored: on the first set the notebook tool set is fetched
            // from NotebookToolSet.GetCurrentNBToolSet, and any later set does nothing.
            set
            {
                if (_currentToolSet == null)
                {
                    _currentToolSet = NotebookToolSet.GetCurrentNBToolSet(); 
                    PenSetPanel.CurrentToolSet = _currentToolSet; 
                }
            }
        }
        /// <summary>
        /// Places the tabs in grid row 4. The pen tab takes column 0, and each supported property
        /// takes the next column in the order colour, line style, opacity. An unsupported tab is
        /// hidden, and if it was checked the pen tab is selected first so that a visible panel
        /// stays shown.
        /// </summary>
        private void UpdateVisibleTabs()
        {
            if ((null == penSelectionBtn) || (null == colorSelectionBtn) || (null == lineStyleSelectionBtn) || (null == transparencySelectionBtn) || (null == placeholderButtons))
            {
                return;
            }

            InkTool inkTool = (_inkTool != null) ? _inkTool : new PolylineInkTool();

            int column = 0;
            Grid.SetRow(penSelectionBtn, 4);
            Grid.SetColumn(penSelectionBtn, column);

            if (inkTool.SupportsProperty(InkTool.Property.Color))
            {
                Grid.SetRow(colorSelectionBtn, 4);
                Grid.SetColumn(colorSelectionBtn, ++column);
                colorSelectionBtn.Visibility = Visibility.Visible;
            }
            else
            {
                if( colorSelectionBtn.IsChecked??false)
                {
                    SelectTab(penSelectionBtn);
                }
                colorSelectionBtn.Visibility = Visibility.Hidden;
            }

            if (inkTool.SupportsProperty(InkTool.Property.LineStyle))
            {
                Grid.SetRow(lineStyleSelectionBtn, 4);
                Grid.SetColumn(lineStyleSelectionBtn, ++column);
                lineStyleSelectionBtn.Visibility = Visibility.Visible;
            }
            else
            {
                if (lineStyleSelectionBtn.IsChecked ?? false)
                {
                    SelectTab(penSelectionBtn);
                }
                lineStyleSelectionBtn.Visibility = Visibility.Hidden;
            }

            if (inkTool.SupportsProperty(InkTool.Property.Opacity))
            {
                Grid.SetRow(transparencySelectionBtn, 4);
                Grid.SetColumn(transparencySelectionBtn, ++column);
                transparencySelectionBtn.Visibility = Visibility.Visible;
            }
            else
            {
                if (transparencySelectionBtn.IsChecked??false)
                {
                    SelectTab(penSelectionBtn);
                }
                transparencySelectionBtn.Visibility = Visibility.Hidden;
            }

            // Placeholders fill the columns up to 3. For example, a tool that supports only colour
            // leaves column at 1, so the placeholders go to columns 2 and 3. With all three
            // properties supported, column is already 3 and both placeholders are hidden.
            for (int i = 0; i < 2; ++i)
            {
                if (column < 3)
                {
                    Grid.SetRow(placeholderButtons[i], 4);
                    Grid.SetColumn(placeholderButtons[i], ++column);
                    placeholderButtons[i].Visibility = Visibility.Visible;
                }
                else
                {
                    placeholderButtons[i].Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        #region OnCommand Event Members

        public event OnCommandHandler OnCommand;

        private void SendCommand(string command)
        {
            if (OnCommand != null)
            {
                OnCommand(command);
            }
        }

        #endregion

        #region ISetSuppliable

        public void SetOverlayHelper(IOverlayHelper helper)
        {
            _helper = helper;
        }

        #endregion

        #region IDetachToolbarWindow Members

        public void Shutdown()
        {
        }
        #endregion


        /// <summary>
        /// Forwards a tool change from a child panel, keeping that panel's sender.
        /// </summary>
        private void PropsPanel_ToolChanged(ExtendedToolbarWindow sender, string formattedXML)
        {
            if (ToolChanged != null)
            {
                ToolChanged(sender, formattedXML);
            }
        }

        #region ISizingComponent Members

        /// <summary>
        /// The fields must be stored first, because ChangePropertiesModeUI and UpdateTabButtons
        /// read them. It then sets the row heights and the four equal column widths, sizes each
        /// child panel, creates or resizes the tabs, and selects the pen tab.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection; 
            _dispUtils = dispUtils;
            _size = size;

            double doublePushPinImageSize = (double)dispUtils.GetResource(size, "doublePushPinImageSize");
            PinImage.Width = doublePushPinImageSize;
            PinImage.Height = doublePushPinImageSize;
            PinImage.Style = (Style)dispUtils.GetResource(size, "pushPinImageStyle");

            ChangePropertiesModeUI();
            double panelTitleRowHeight = (double)_dispUtils.GetResource(_size, "PenPropertiesTitleRowHeight");
            PenPropertiesTitleRow.Height = new GridLength(panelTitleRowHeight);

            double panelMainRowHeight = (double)_dispUtils.GetResource(_size, "PenPropertiesMainRowHeight");
            PenPropertiesMainRow.Height = new GridLength(panelMainRowHeight);

            double panelTabRowHeight = (double)_dispUtils.GetResource(_size, "PenPropertiesTabbedUIRowHeight");
            PenPropertiesTabbedUIRow.Height = new GridLength(panelTabRowHeight);

            double panelTabWidth = (double)_dispUtils.GetResource(_size, "PenPropertiesTabbedUIWidth");
            ColumnPen.Width = new GridLength(panelTabWidth);
            ColumnLineStyle.Width = new GridLength(panelTabWidth);
            ColumnColor.Width = new GridLength(panelTabWidth);
            ColumnOpacity.Width = new GridLength(panelTabWidth);

            NBPenTitle.Style = (Style)dispUtils.GetResource(size, "PenSelectionStyle"); 

            PenSetPanel.UpdateComponentSize(dispUtils, size); 
            LinePropertiesPanel.UpdateComponentSize(dispUtils, size); 
            OpacityPanel.UpdateComponentSize(dispUtils, size); 
            PenColorPanel.UpdateComponentSize(dispUtils, size);

            UpdateTabButtons(); 

            // The width covers four tabs, so a tab width of 60 gives 240. The height is
            // ActualHeight from the last WPF layout pass, which is 0 if the control has not been
            // laid out yet.
            _requiredSize = new Size(panelTabWidth * 4, ActualHeight);

            // Ensure that the pen style tab is selected when properties panel is displayed
            propertiesPanelButton_Click(penSelectionBtn, null);
            // Re-checks the preset that matches the current tool after the pen panel has been
            // shown.
            PenSetPanel.CheckButtonsForCurrentTool(); 
        }
         
        
        /// <summary>
        /// Ignores its arguments and returns the size cached by the last UpdateComponentSize.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            return _requiredSize; 
        }

#endregion

        /// <summary>
        /// Needs _dispUtils and _size to be set. Each tab is created with a resource key, and
        /// propertiesPanelButton_Click switches on those same strings, so the two lists must stay
        /// in step. Placeholders have no key and start out hidden.
        /// </summary>
        private void CreateTabButtons()
        {
            double width = (double)_dispUtils.GetResource(_size, "doubleToolPropertiesTabButtonWidth");
            double height = (double)_dispUtils.GetResource(_size, "doubleToolPropertiesTabButtonHeight");

            penSelectionBtn = new PropertiesPanelButton("propertiesPenStyleTab", _dispUtils, _size);
            penSelectionBtn.Click += new RoutedEventHandler(propertiesPanelButton_Click);
            System.Windows.Automation.AutomationProperties.SetAutomationId(penSelectionBtn, "INK_NB_PEN_STYLE");

            colorSelectionBtn = new PropertiesPanelButton("propertiesColourTab", _dispUtils, _size);
            colorSelectionBtn.Click += new RoutedEventHandler(propertiesPanelButton_Click);
            System.Windows.Automation.AutomationProperties.SetAutomationId(colorSelectionBtn, "INK_NB_COLOR");
            

            lineStyleSelectionBtn = new PropertiesPanelButton("propertiesLineStyleTab", _dispUtils, _size);
            lineStyleSelectionBtn.Click += new RoutedEventHandler(propertiesPanelButton_Click);
            System.Windows.Automation.AutomationProperties.SetAutomationId(lineStyleSelectionBtn, "INK_NB_LINE_STYLE");
            transparencySelectionBtn = new PropertiesPanelButton("propertiesTransparencyTab", _dispUtils, _size);
            transparencySelectionBtn.Click += new RoutedEventHandler(propertiesPanelButton_Click);
            System.Windows.Automation.AutomationProperties.SetAutomationId(transparencySelectionBtn, "INK_NB_TRANSPARENCY");
            placeholderButtons = new PropertiesPanelButton[] { new PropertiesPanelButton(_dispUtils, _size), new PropertiesPanelButton(_dispUtils, _size) };
            placeholderButtons[0].Visibility = Visibility.Hidden;
            placeholderButtons[1].Visibility = Visibility.Hidden;

            // All six buttons are children of PenSelectionGrid, and the click handler walks this
            // collection to set which one is checked.
            PenSelectionGrid.Children.Add(penSelectionBtn);
            PenSelectionGrid.Children.Add(colorSelectionBtn);
            PenSelectionGrid.Children.Add(lineStyleSelectionBtn);
            PenSelectionGrid.Children.Add(transparencySelectionBtn);
            PenSelectionGrid.Children.Add(placeholderButtons[0]);
            PenSelectionGrid.Children.Add(placeholderButtons[1]);
        }

        /// <summary>
        /// Creates all four tabs if any one of them is missing; otherwise it resizes the existing
        /// tabs, though not the placeholders. The visible tabs are laid out again either way.
        /// </summary>
        private void UpdateTabButtons()
        {
            if ((null == penSelectionBtn) || (null == colorSelectionBtn) || (null == lineStyleSelectionBtn) || (null == transparencySelectionBtn))
            {
                CreateTabButtons(); 
            }
            else
            {
                penSelectionBtn.UpdateComponentSize(_dispUtils, _size);
                colorSelectionBtn.UpdateComponentSize(_dispUtils, _size);
                lineStyleSelectionBtn.UpdateComponentSize(_dispUtils, _size);
                transparencySelectionBtn.UpdateComponentSize(_dispUtils, _size);
            }

            UpdateVisibleTabs(); 
            
        }

        /// <summary>
        /// Goes through the click handler so that the panel shown and the checked state always
        /// change together.
        /// </summary>
        private void SelectTab(PropertiesPanelButton tabToSelect)
        {
            propertiesPanelButton_Click(tabToSelect, null); 
        }
        /// <summary>
        /// Ignores a null sender or one that is not a PropertiesPanelButton, and never reads the
        /// event args, which is why it can be called with null. A button with an unknown key, such
        /// as a placeholder, leaves the shown panel as it is but still becomes the only checked
        /// button.
        /// </summary>
        private void propertiesPanelButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                PropertiesPanelButton button = sender as PropertiesPanelButton;

                if (button != null)
                {
                    switch (button.ResourceKey)
                    {
                        case "propertiesPenStyleTab":
                            {
                                ShowTabPanel(PenSetPanel); 
                                
                                break;
                            }
                        case "propertiesColourTab":
                            {
                                ShowTabPanel(PenColorPanel);   
                                break;
                            }
                        case "propertiesLineStyleTab":
                            {
                                ShowTabPanel(LinePropertiesPanel);
                              
                                break;
                            }
                        case "propertiesTransparencyTab":
                            {
                                ShowTabPanel(OpacityPanel);   
                                break;
                            }
                    }

                    // Only the sender ends up checked; every other button in the grid is
                    // unchecked.
                    foreach (UIElement element in PenSelectionGrid.Children)
                    {
                        if (element is PropertiesPanelButton)
                        {
                            (element as PropertiesPanelButton).IsChecked = (element == sender) ? true : false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the panel that was passed in. Passing any other element hides all four
        /// panels.
        /// </summary>
        private void ShowTabPanel(UIElement selectedPanel)
        {
            
            PenSetPanel.Visibility = (selectedPanel == PenSetPanel) ? Visibility.Visible : Visibility.Hidden;
            OpacityPanel.Visibility = (selectedPanel == OpacityPanel) ? Visibility.Visible : Visibility.Hidden;
            PenColorPanel.Visibility = (selectedPanel == PenColorPanel) ? Visibility.Visible : Visibility.Hidden;
            LinePropertiesPanel.Visibility = (selectedPanel == LinePropertiesPanel) ? Visibility.Visible : Visibility.Hidden; 

        }

        /// <summary>
        /// Passes child panels' resize requests on to the toolbar window unchanged.
        /// </summary>
        private void propertiesPanel_NeedToolbarWindowResized(object sender, ToolbarWindowResizingEventArgs e)
        {
            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(sender, e);
            }
        }

        /// <summary>
        /// Does nothing before the first size update. Selector shows the pin and hides the title
        /// button. Creator and Editor hide the pin and show the styled title button, and differ
        /// only in the title and button text.
        /// </summary>
        private void ChangePropertiesModeUI()
        {
            if (null == _dispUtils)
            {
                return; 
            }

            switch (PropertiesMode)
            {
                case NBPenPropertiesMode.Selector:
                    NBPenTitle.Text = StringConstants.STR_NOTEBOOK_PANEL_LABEL;
                    PinImage.Visibility = Visibility.Visible;
                    TitleBtn.Visibility = Visibility.Hidden;
                    break; 

                case NBPenPropertiesMode.Creator:
                    NBPenTitle.Text = StringConstants.STR_FAVORITE_PEN_PANEL_ADD_TITLE;
                    PinImage.Visibility = Visibility.Hidden;

                    TitleBtn.Visibility = Visibility.Visible;
                    TitleBtn.Style = (Style)_dispUtils.GetResource(_size, "ActivatedButtonStylePrimaryBlue");
                    TitleBtn.VerticalAlignment = VerticalAlignment.Center;
                    btnText.Text = StringConstants.STR_FAVORITE_PEN_PANEL_ADD_BUTTON;
                    btnText.Style = (Style)_dispUtils.GetResource(_size, "FavoriteBaseEditStyle");
                    break;

                case NBPenPropertiesMode.Editor:
                    NBPenTitle.Text = StringConstants.STR_FAVORITE_PEN_PANEL_EDIT_TITLE;
                    PinImage.Visibility = Visibility.Hidden;

                    TitleBtn.Visibility = Visibility.Visible;
                    TitleBtn.Style = (Style)_dispUtils.GetResource(_size, "ActivatedButtonStylePrimaryBlue");
                    TitleBtn.VerticalAlignment = VerticalAlignment.Center;
                    btnText.Text = StringConstants.STR_FAVORITE_PEN_PANEL_SAVE_BUTTON;
                    btnText.Style = (Style)_dispUtils.GetResource(_size, "FavoriteBaseEditStyle");
                    break; 
            }
        }

        /// <summary>
        /// Raises the event with the current mode, then clears IsChecked so the title button does
        /// not stay pressed.
        /// </summary>
        private void TitleBtn_Click(object sender, RoutedEventArgs e)
        {
            if( null != TitleBtnClicked )
            {
                TitleBtnClicked(PropertiesMode); 
            }

            TitleBtn.IsChecked = false;
        }

        /// <summary>
        /// Window.GetWindow returns null when the control is not hosted in a window; that result is
        /// passed to TogglePinPressed as it is.
        /// </summary>
        private void PinImage_Click(object sender, EventArgs e)
        {
            Window currentWindow = Window.GetWindow(this);
            Pin.TogglePinPressed(currentWindow);
        }

        public void SelectLastOrDefault()
        {
            
        }
    }
}

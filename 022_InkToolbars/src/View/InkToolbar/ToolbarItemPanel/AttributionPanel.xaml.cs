using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Threading;
using DraveZo;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using SMARTInkWindowTracker;
using RalsaTra;
using InkToolbars.View.InkToolbar.Components;
using System.Security.Permissions;
using InkToolbars.Model;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for AttributionPanel.xaml
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class AttributionPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        /// <summary>
        /// Counts the "(none)" row as well, so at most eight names from the file can be added
        /// before the add button is disabled.
        /// </summary>
        const int MaxAllowedNames = 9;
        private double HeightIncrement = 21;
        private double HeightDecrement = 23;
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        private string _attributionListPath = "";
        private const string AttributionListFileName = "attributionlist.txt";
        private TrayControl _trayControl;
        private string _lastSelectedAttributionName = string.Empty;
        private string _noneText = null;
        private InkToTextControl _inkToTextControl;
        private FlyoutWindowControl _flyoutControl;
        private System.Threading.ReaderWriterLockSlim fileLock = new ReaderWriterLockSlim();
        private FileSystemWatcher fileWatcher = new FileSystemWatcher();

        //  Will be used to expand/shrink the toolbar window as needed
        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;
        internal event AttributionEntrySelectedHandler AttributionEntrySelected;

        //  This is a hack, to copy the required size between the render thread & the
        //  main event thread.
        public Size _requiredSize = new Size(0, 0);

        public AttributionPanel()
        {
            // The placeholder is wrapped in parentheses and always occupies row 0, which has no
            // delete button and is never written to the file.
            this._noneText = "(" + DraveZo.StringConstants.STR_ATTRIBUTION_PANEL_PLACEHOLDER + ")";
            InitializeComponent();
            // The list file lives in the per-user config directory, and the watcher in OnLoaded is
            // pointed at this same folder and file name.
            this._attributionListPath = System.IO.Path.Combine(Config.GetUserConfigDirectory(), AttributionListFileName);
            _inkToTextControl = new InkToTextControl();
            _inkToTextControl.IsInsertText = false;
            _inkToTextControl.TextFromInputPanelReady += new TextFromInputPanelHandler(inputAttributionControl_TextFromInputPanelReady);
            _inkToTextControl.KeyboardIsShown += new InkToTextControl.KeyboardShownDelegate(_inkToTextControl_KeyboardIsShown);
            _inkToTextControl.TextInsertionStarted += new InkToTextControl.TextInsertionStartedDelegate(_inkToTextControl_TextInsertionStarted);

            /* Get center point for bloom */
            ExtendedToolbarWindow window = Window.GetWindow(this) as ExtendedToolbarWindow;

            if (window != null)
            {
                double temp;
                _inkToTextControl.SetWheelCenterPoint(window.GetWheelCenterPointScreen(out temp));
            }

            _flyoutControl = new FlyoutWindowControl();
            _flyoutControl.NeedToolbarWindowResized += new ToolbarWindowResizingHandler(_flyoutControl_NeedToolbarWindowResized);

            // Taps on the names reach the names grid; taps on the add button reach the outer grid.
            attributionNamesGrid.Click += attributionNamesGrid_Click;
            attributionGrid.Click += attributionNamesGrid_Click;
        }

        /// <summary>
        /// Event handler to be called when the FlyoutWindowControl needs to resize the toolbar window
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments for the event</param>
        void _flyoutControl_NeedToolbarWindowResized(object sender, ToolbarWindowResizingEventArgs e)
        {
            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(sender, e);
            }
        }
        
        //  last chance to do things that require WPF to be fully initialized, such as listen for 
        //  tray state changes and changes to the attribution list file.
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            GetTrayControl();

            // Listen for tray state changes
            if (_trayControl != null)
            {
                _trayControl.OnTrayStateChange += new TrayControl.TrayStateChangeDelegate(OnTrayStateChange);
            }

            fileWatcher.Path = Config.GetUserConfigDirectory();
            fileWatcher.Filter = AttributionListFileName;
            // Only writes raise Changed, so reading the file does not trigger another rebuild;
            // each event rebuilds the whole panel.
            fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
            fileWatcher.Changed += OnAttributionFile_Changed;
            fileWatcher.EnableRaisingEvents = true;
        }
        
        void _inkToTextControl_TextInsertionStarted()
        {
            _inkToTextControl_KeyboardIsShown();
        }

        void _inkToTextControl_KeyboardIsShown()
        {
            _flyoutControl.HidePopout();
        }

        /// <summary>
        /// Event handler for when the attribution list file has been modified.
        /// Invokes the required component size update on changes.
        /// </summary>
        /// <param name="Sender">The Sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        public void OnAttributionFile_Changed(object Sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on a thread-pool thread, so the rebuild is marshalled to the
            // UI thread; it uses the last size settings, which are null if no size update has run
            // yet.
            this.Dispatcher.BeginInvoke(new Action<DisplayUtils, ToolbarSize>(this.UpdateComponentSize), _dispUtils, _size);
        }

        TrayControl GetTrayControl()
        {
            if (_trayControl != null) return _trayControl;
            
            // Walks up the logical tree until a TrayControl ancestor is found; the result is
            // cached, so later calls skip the walk.
            for (DependencyObject parent = LogicalTreeHelper.GetParent(this); (parent != null) && (_trayControl == null); parent = LogicalTreeHelper.GetParent(parent))
            {
                _trayControl = parent as TrayControl;
            }

            return _trayControl;
        }
        private void OnTrayStateChange(InteractionState oldState, InteractionState newState, bool animationComplete)
        {
            // Only the start of a tray transition matters here; the call made when the animation
            // completes is ignored.
            if (animationComplete == true)
                return;
                
            if (newState == InteractionState.Favorites)
            {
                _inkToTextControl.ResetTIP();
            }
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;

            // The delete button width sets the row height, so a change of size changes the grid
            // height computed in AddNames.
            HeightIncrement = (double)dispUtils.GetResource(size, "doubleAttributionDeleteButtonWidth");
            // Each name row is taken as two units taller than the delete button; AddNames
            // multiplies this by the row count to size the names grid.
            HeightDecrement = HeightIncrement+2;
            //  Width is same as favorites panel
            Width = (double)dispUtils.GetResource(size, "doubleWheelRowWidth");
            _requiredSize.Width = Width;

            //  Create/configure contents
            tbTitle.Style = (Style)dispUtils.GetResource(size, "FavoriteTitleStyle");
            tbTitle.Text = DraveZo.StringConstants.STR_ATTRIBUTION_PANEL_LABEL;

            //  Set up fixed-top bar
            double iconSize = (double)dispUtils.GetResource(size, "doublePushPinImageSize");
            pinControl.UpdateComponentSize(dispUtils, size);
            headerRow.Height = new GridLength(iconSize + 2);
            borderOutside.Style = (Style)dispUtils.GetResource(size, "toolPropertiesBorderStyle");

            addButton.UpdateComponentSize(dispUtils, size);
            attrEmptyHelpText.Style = (Style)_dispUtils.GetResource(_size, "AttributionPanelEmptyListStyle");
            attrEmptyHelpText.Text = DraveZo.StringConstants.STR_ATTRIBUTION_PANEL_EMPTY_HELP;

            // AddNames must run after the size fields above are set, because AddNameToPanel
            // returns early while _dispUtils is null.
            SetDimensions();
            AddNames();
            // Reselects by name after the rebuild, because row indices may have changed; with no
            // stored name, the "(none)" row is selected.
            if (!string.IsNullOrEmpty(_lastSelectedAttributionName))
            {
                HighLightSelectedName(_lastSelectedAttributionName);
            }
            else
            {
                HighLightSelectedName(0);
            }

            attrEmptyHelpText.Visibility = (this.attributionNamesGrid.RowDefinitions.Count <= 1) ? Visibility.Visible : Visibility.Hidden;

            //  Needed to get rid of deleted items after changing sizes.
            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true, false));
            }
            UpdateLayout();
            tbTitle.Visibility = Visibility.Visible;

            pinControl.Visibility = Visibility.Visible;

            _inkToTextControl.UpdateComponentSize(dispUtils, size);
            _flyoutControl.UpdateComponentSize(dispUtils, size);
        }
        
        private void attributionNamesGrid_Click(object sender, EventArgs e)
        {
            BoardGridClickEventArgs bgArgs = e as BoardGridClickEventArgs;

            // The location is in the raising grid's space; each hit test gets it in its own grid's.
            UIElement source = sender as UIElement ?? attributionNamesGrid;
            Point clickPoint = source.TranslatePoint(bgArgs.Location, attributionNamesGrid);

            // All three hit tests are tried on the same click; a click on a delete button inside
            // an entry may also select that entry after it has been removed.
            AddButton addButton = HitAddButton(source.TranslatePoint(bgArgs.Location, attributionGrid));
            if (addButton != null)
            {
                this._inkToTextControl.ResetTIP();
                this._inkToTextControl.UpdateComponentSize(this._dispUtils, _size);
                _flyoutControl.ShowOrHidePopout(addButton, _inkToTextControl);
            }

            DeleteAttrElementButton deleteButton = HitDeleteButton(clickPoint);
            if (deleteButton != null)
            {
                // Finds the entry case-insensitively and from the bottom up, so with names
                // differing only in case the lowest one is removed.
                int nameIndex = IndexForname(deleteButton.AssociatedName);

                if (nameIndex != -1)
                {
                    this.RemoveName(nameIndex); ;
                }
            }

            AttributionEntry attrEntry = HitAttrElement(clickPoint);
            if (attrEntry != null)
            {
                this.HighLightSelectedName(attrEntry.Text);
            }
        }
        
        private DeleteAttrElementButton HitDeleteButton(Point pt)
        {
            DeleteAttrElementButton deleteButton = null;
            IInputElement inputElement = attributionNamesGrid.InputHitTest(pt);
            if (inputElement != null && inputElement is DeleteAttrElementButton)
                return inputElement as DeleteAttrElementButton;

            if (inputElement != null && inputElement is UIElement)
            {
                deleteButton = XAMLHelpers.FindParent<DeleteAttrElementButton>(inputElement as UIElement);
            }

            return deleteButton;
        }

        private AttributionEntry HitAttrElement(Point pt)
        {
            AttributionEntry panelAddButton = null;
            IInputElement inputElement = attributionNamesGrid.InputHitTest(pt);
            if (inputElement != null && inputElement is AttributionEntry)
                return inputElement as AttributionEntry;


            // FindParent is called even when the hit test returned nothing.
            panelAddButton = XAMLHelpers.FindParent<AttributionEntry>(inputElement as UIElement);

            return panelAddButton;
        }

        private AddButton HitAddButton(Point pt)
        {
            AddButton panelAddButton = null;
            IInputElement inputElement = attributionGrid.InputHitTest(pt);
            if (inputElement != null && inputElement is AddButton)
                return inputElement as AddButton;
            
            else if (inputElement != null && inputElement is UIElement)
            {
                panelAddButton = XAMLHelpers.FindParent<AddButton>(inputElement as UIElement);
            }

            return panelAddButton;
        }

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }

        /// <summary>
        /// resolves window designed size, and updates size-related properties that are needed
        /// to properly layout the window.
        /// </summary>
        private void SetDimensions()
        {
            if (null != _dispUtils)
            {
                object valueHeight = _dispUtils.GetResource(_size, "doubleAttributionPanelDefaultHeight");
                if (null != valueHeight) MinHeight = (double)valueHeight;
            }
        }

        /// <summary>
        /// Add the work names to the stackpanel.  If the stackpanel isn't initialized
        /// with a corresponding list of names.
        /// </summary>
        public void AddNames()
        {
            this.attributionNamesGrid.Children.Clear();
            this.attributionNamesGrid.RowDefinitions.Clear();
            // The "(none)" row is added before the file is read, so the grid always has at least
            // one row and Count starts at 1.
            fileLock.EnterReadLock();
            this.AddNameToPanel(_noneText, false, true);
            int Count = 1;
            try
            {

                if (System.IO.File.Exists(this._attributionListPath))
                {
                    using (StreamReader reader = new StreamReader(this._attributionListPath))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            this.AddNameToPanel(line);
                            Count++;
                        }
                        // The add button is only updated when the file exists; with no file its
                        // enabled state is left unchanged.
                        addButton.IsEnabled = Count < MaxAllowedNames;

                        reader.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                fileLock.ExitReadLock();
            }
            // Two or more rows means at least one name from the file; a single row means only
            // "(none)" is present, and the help text is shown instead.
            attributionNamesGrid.Visibility = attributionNamesGrid.RowDefinitions.Count < 2 ? Visibility.Hidden : Visibility.Visible;
            // Example: a delete button width of 21 gives rows of 23, so "(none)" plus three names
            // sets a grid height of 92.
            attributionNamesGrid.Height = attributionNamesGrid.RowDefinitions.Count * HeightDecrement;
            attrEmptyHelpText.Visibility = (this.attributionNamesGrid.RowDefinitions.Count <= 1) ? Visibility.Visible: Visibility.Hidden;
        }

        /// <summary>
        /// Add a single name to the stack panel.
        /// </summary>
        /// <param name="name"></param>
        public void AddName(string name)
        {
            fileLock.EnterWriteLock();
            bool exists = false;
            bool saved = true;
            try
            {
                if (System.IO.File.Exists(this._attributionListPath))
                {
                   
                    using (StreamReader reader = new StreamReader(this._attributionListPath))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Duplicates are checked by exact, case-sensitive match, while
                            // deletion uses a case-insensitive match.
                            if (exists = (name == line))
                            {
                                break;
                            }
                        }

                        reader.Close();
                    }
                }

                // A missing file is created with this single name; otherwise the name is appended
                // only when it is not already listed.
                if (!System.IO.File.Exists(this._attributionListPath))
                {
                    using (var file = File.CreateText(this._attributionListPath))
                    {
                        file.WriteLine(name);
                    }
                }
                else if (!exists)
                {
                    using (var file = File.AppendText(this._attributionListPath))
                    {
                        file.WriteLine(name);
                    }
                }
            }
            catch (Exception)
            {
                saved = false;
            }
            finally
            {
                fileLock.ExitWriteLock();
            }
            // The panel row is only added when the file was written; the next watcher rebuild
            // reloads from the file.
            if (!saved)
                return;
            if (!exists)
                this.AddNameToPanel(name);
            this.HighLightSelectedName(name);
        }

        /// <summary>
        /// Add a single name to the stackpanel.
        /// </summary>
        /// <param name="name"></param>
        private AttributionEntry AddNameToPanel(string name, bool addDeleteButton = true, bool isDefaultButton = false)
        {
            // Returns null before sizing is known, so names added earlier are silently dropped
            // from the panel.
            if (null == _dispUtils) return null;
            
            AttributionEntry attrEntry = new AttributionEntry(name, addDeleteButton, isDefaultButton);
            attrEntry.UpdateComponentSize(_dispUtils, _size);

            int row = attributionNamesGrid.RowDefinitions.Count;
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(attrEntry.Height);
            this.attributionNamesGrid.RowDefinitions.Add(rd);
            Grid.SetRow(attrEntry, row);
            attributionNamesGrid.Children.Add(attrEntry);

            return attrEntry;
        }

        /// <summary>
        /// Go through the grid checking whether the given name is available or not.
        /// if available will return the index, else it will return -1
        /// </summary>
        /// <param name="name"></param>
        public int IndexForname(string name)
        {
            
            for (int i = attributionNamesGrid.Children.Count - 1; i >=0; i--)
            {
                AttributionEntry attrEntry = this.attributionNamesGrid.Children[i] as AttributionEntry;
                if (attrEntry != null &&
                    attrEntry.Text.Equals(name, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Remove a single name from the list.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveName(int index)
        {
            // Index 0 is the "(none)" row and can never be removed.
            if (this.attributionNamesGrid == null || 
                this.attributionNamesGrid.RowDefinitions == null ||
                index <= 0 || index >= this.attributionNamesGrid.RowDefinitions.Count)
                return;

            bool bFoundAndRemoved = false;
            bool bIsItemSelected = false;

            // Go through the Grid and delete the specified index
            for (int i = attributionNamesGrid.Children.Count - 1; i >= 0; i--)
            {
                AttributionEntry attrEntry = this.attributionNamesGrid.Children[i] as AttributionEntry;
                if (attrEntry != null && Grid.GetRow(attrEntry) == index)
                {
                    bFoundAndRemoved = true;
                    bIsItemSelected = attrEntry.IsSelected;

                    attributionNamesGrid.Children.RemoveAt(i);
                    // Removing a row definition does not renumber the Grid.Row of later entries,
                    // so rows below the removed one keep stale indices until the next rebuild.
                    attributionNamesGrid.RowDefinitions.RemoveAt(index);
                }
            }

            // If we removed the entry update the file note that the Grid is removed 0 based
            if (bFoundAndRemoved)
            {
                UpdateLayout();
                _requiredSize = new Size(ActualWidth, ActualHeight);
                // The file is rewritten from the panel's children, so the panel's order becomes
                // the file's contents.
                SyncWithFile();

                if (bIsItemSelected)
                    //  None entry is always selected after deleted entry is deleted.
                    HighLightSelectedName(0);
            }
        }
        public void SyncWithFile()
        {
            // Returns when the file does not exist, so deletions are not saved if the file was
            // never created.
            if (attributionNamesGrid == null || attributionNamesGrid.Children == null || !System.IO.File.Exists(this._attributionListPath))
                return;
            bool synced = true;
            fileLock.EnterWriteLock();
            try
            {
                using (StreamWriter writer = new StreamWriter(this._attributionListPath))
                {
                    int i = 0;
                    foreach (var child in attributionNamesGrid.Children)
                    {
                        AttributionEntry attrEntry = child as AttributionEntry;
                        // Child 0 is "(none)" and is skipped; this assumes child order matches row
                        // order.
                        if (attrEntry != null && i > 0)
                        {
                            writer.WriteLine(attrEntry.Text);
                        }
                        i++;
                    }

                }

            }
            catch (System.Exception)
            {
                synced = false;
            }
            finally
            {
                fileLock.ExitWriteLock();
            }
            if (!synced)
                UpdateComponentSize(_dispUtils, _size);
        }

        public System.Windows.Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            UpdateLayout();
            double width = ActualWidth;
            double height = ActualHeight;
            if (_flyoutControl.IsPopoutShowing == true)
            {
                Point pt = addButton.TranslatePoint(new Point(0,0), this);
                // Adds the part of the popout below the add button's top so that the window grows
                // to fit the flyout.
                double height2 = _flyoutControl.PopoutWindow.ActualHeight - pt.Y;
                height += height2;
            }
            return new Size(width, height);
        }

        internal void UnassociateCurrentUser()
        {
            this.HighLightSelectedName(0);
        }

        /// <summary>
        /// Highlight used by click events
        /// </summary>
        /// <param name="index"></param>
        private void HighLightSelectedName(int index)
        {
            string selectedName = null;
            for (int i = attributionNamesGrid.Children.Count - 1; i >= 0; i--)
            {
                AttributionEntry attrEntry = this.attributionNamesGrid.Children[i] as AttributionEntry;
                if (attrEntry != null)
                {
                    // The index is a position among the children, not a grid row; the two can
                    // differ after a removal.
                    bool isSelected = i == index;
                    attrEntry.IsSelected = isSelected;
                    if (isSelected)
                        selectedName = attrEntry.Text;
                }
            }
            if (this._lastSelectedAttributionName != selectedName)
            {
                this._lastSelectedAttributionName = selectedName;
                if (AttributionEntrySelected != null)
                {
                    // Selecting "(none)" reports an empty name rather than the placeholder text.
                    if (index > 0)
                        AttributionEntrySelected(this, new AttributionEntrySelectedEventArgs(this._lastSelectedAttributionName));
                    else
                        AttributionEntrySelected(this, new AttributionEntrySelectedEventArgs(""));
                }
                    
            }
        }
        
        /// <summary>
        /// Highlight used for the Update and switch user scenarios.
        /// </summary>
        /// <param name="selectedName"></param>
        private void HighLightSelectedName(string selectedName)
        {
            
            for (int i = attributionNamesGrid.Children.Count - 1; i >= 0; i--)
            {
                AttributionEntry attrEntry = this.attributionNamesGrid.Children[i] as AttributionEntry;
                if (attrEntry != null)
                {
                    attrEntry.SelectOnMatch(selectedName);
                }
            }

            // The event is raised only when the name changes, so selecting the same entry again
            // does not notify listeners.
            if (this._lastSelectedAttributionName != selectedName)
            {
                this._lastSelectedAttributionName = selectedName;
                if (AttributionEntrySelected != null)
                    AttributionEntrySelected(this, new AttributionEntrySelectedEventArgs(this._lastSelectedAttributionName));
            }
        }


        void inputAttributionControl_TextFromInputPanelReady(string inputName)
        {
            // An empty result adds nothing, but the flyout is still closed.
            if(!string.IsNullOrEmpty(inputName))
                this.AddName(inputName);
            this._flyoutControl.HidePopout();
        }

        public string SelectedAttributionName
        {
            get { return this._lastSelectedAttributionName; }
            // Null is stored as empty, so UpdateComponentSize then falls back to selecting
            // "(none)".
            set { this._lastSelectedAttributionName = (value == null ? String.Empty : value); }
        }

        #region IToolbarItemPanel Members

        public void WheelToggle()
        {
            _inkToTextControl.ResetTIP();
        }

        /// <summary>
        /// Setter method for toolbar overlay helper.  Called from BoardChrome window.
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="displayId"></param>
        public void SetHelper(IOverlayHelper helper, string displayId)
        {
            this._inkToTextControl.SetOverlayHelper(helper);
            _flyoutControl.SetHelper(helper, displayId);
        }

        /// <summary>
        /// Called from BoardChromeWindow when the board chrome window is notified (from ScreenCapturePanelManager)
        /// that an image capture is being taken (ie, OS is about to capture an image of the screen).
        /// </summary>
        /// <param name="bHidingForCapture"></param>
        internal void PanelHiding(Boolean bHidingForCapture = false)
        {
            _flyoutControl.PanelHiding(bHidingForCapture);
        }
        /// <summary>
        /// Called from BoardChromeWindow when the board chrome window is notified (from ScreenCapturePanelManager)
        /// that an image capture is now complete (ie, OS is clear).
        /// </summary>
        internal void PanelShowing()
        {
            _flyoutControl.PanelShowing();
        }

        /// <summary>
        /// This event is fired when manual stylus contact is made with WINDOW w.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="contactId"></param>
        /// <param name="pt"></param>
        /// <param name="size"></param>
        internal void WindowContactDown(Window w, int contactId, Point pt, Size size)
        {
            _flyoutControl.WindowContactDown(w, contactId, pt, size);
        }

        #endregion
        
    }

}

/*
 * Hosts a favourites list and three editors (pens, stamps and special tools) and switches between
 * them. When the list asks to edit or create a favourite, the matching editor is shown and the
 * window is pinned and marked as customizing. Closing any editor returns to the list, stores the
 * result in FavoriteToolsManager, clears customizing and logs a usage event. Sizing, required size
 * and contact input go to whichever child is visible. Tool changes and resize requests from the
 * children are re-raised as this panel's own events. UpdateComponentSize must have run before an
 * editor is opened, because the switch reuses the DisplayUtils and ToolbarSize it stored.
 */
namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using InkToolbars.Events;
    using InkToolbars.Model.Favorites;
    using InkToolbars.View.InkToolbar;
    using InkToolbars.View.InkToolbar.Components;
    using static InkToolbars.View.InkToolbar.Components.FavoritePanelSelectionWindow;
    using InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel;
    using DraveZo;
    using SMARTInkWindowTracker;
    using RalsaTra;
    using UTAPI;
    using UTEnum;


    /// <summary>
    /// Interaction logic for FavoritesPanel.xaml
    /// </summary>
    public partial class FavoritesPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;

        InkTool _currentTool;

        DisplayUtils _dispUtils;

        ToolbarSize _size;

        /// <summary>
        /// Setting the tool pushes it into the pens panel, the list and the stamps panel, but not
        /// the tools panel.
        /// </summary>
        public InkTool CurrentTool
        {
            set
            {
                _currentTool = value;
                pensPanel.SetCurrentTool(_currentTool, 0, false);
                favoritesList.CurrentTool = _currentTool;
                stampsPanel.SetCurrentTool(_currentTool);
            }
            get
            {
                return _currentTool;
            }
        }

        /// <summary>
        /// The index of the favorite being edited
        /// </summary>
        int _favoritePenIndex = -1;

        public event ToolbarToolSelectedWithXMLHandler ToolChanged;

        public FavoritesPanel()
        {
            InitializeComponent();

            this.favoritesList.NeedChangeToPropertiesPanel += new ChangeToPropertiesPanelHandler(favoritesList_NeedChangeToPropertiesPanel);
            this.pensPanel.PanelCloseButtonClicked += new PenSelectionDialogClosedHandler(pensPanel_PanelCloseButtonClicked);
            // The pens, stamps and tools panels all close through one handler, which decides
            // between create and update from the event's Action.
            this.stampsPanel.PanelCloseButtonClicked += new PenSelectionDialogClosedHandler(pensPanel_PanelCloseButtonClicked);
            this.stampsPanel.ToolChanged += new ToolbarToolSelectedWithXMLHandler(stampsPanel_ToolChanged);
            this.toolsPanel.PanelCloseButtonClicked += new PenSelectionDialogClosedHandler(pensPanel_PanelCloseButtonClicked);

            // A favourite picked in the list and an edit made in the pen editor go out as this
            // panel's tool change; each sub-panel's resize request goes to the host window.
            this.favoritesList.ToolChanged += new ToolbarToolSelectedWithXMLHandler(NBPenProperties_ToolChanged);
            this.pensPanel.ToolChanged += new ToolbarToolSelectedWithXMLHandler(NBPenProperties_ToolChanged);
            this.favoritesList.NeedToolbarWindowResized += new ToolbarWindowResizingHandler(ToolbarSizeChanged);
            this.pensPanel.NeedToolbarWindowResized += new ToolbarWindowResizingHandler(ToolbarSizeChanged);
            this.stampsPanel.NeedPopoutWindowResized += new ToolbarWindowResizingHandler(ToolbarSizeChanged);
        }

        #region Stamp methods

        void stampsPanel_ToolChanged(ExtendedToolbarWindow sender, string toolChangeXml)
        {
            // An empty XML string leaves _currentTool unchanged, but it is still forwarded below.
            if (!string.IsNullOrEmpty(toolChangeXml))
            {
                var stampTool = InkTool.FromXML(toolChangeXml);
                this._currentTool = stampTool;
            }

            if (ToolChanged != null)
            {
                // The sender is always passed as null, so listeners cannot tell which window
                // raised the change.
                ToolChanged(null, toolChangeXml);
            }
        }

        #endregion

        internal void SetHelper(IOverlayHelper helper, string displayId)
        {
            this.favoritesList.SetHelper(helper);
            this.pensPanel.SetHelper(helper, displayId);
            this.stampsPanel.SetHelper(helper);
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // These are stored on every call because switching panels later reuses them to size
            // the newly shown child.
            _dispUtils = dispUtils;
            _size = size;

            // Only the first visible child is sized, checked in the order list, pens, stamps,
            // tools. If none is visible, nothing is resized.
            if (favoritesList.Visibility == Visibility.Visible)
            {
                favoritesList.UpdateComponentSize(dispUtils, size);
            }
            else if (pensPanel.Visibility == Visibility.Visible)
            {
                pensPanel.UpdateComponentSize(dispUtils, size);
            }
            else if (stampsPanel.Visibility == Visibility.Visible)
            {
                stampsPanel.UpdateComponentSize(dispUtils, size);
            }
            else if (toolsPanel.Visibility == Visibility.Visible)
            {
                toolsPanel.UpdateComponentSize(dispUtils, size);
            }
        }

        #region IToolbarItemPanel Members

        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            var sz = new Size();

            // Uses the same visibility order as UpdateComponentSize. If no child is visible, an
            // empty 0 by 0 Size is returned.
            if (favoritesList.Visibility == Visibility.Visible)
            {
                sz = favoritesList.GetRequiredSize(dispUtils, size);
            }
            else if (pensPanel.Visibility == Visibility.Visible)
            {
                sz = pensPanel.GetRequiredSize(dispUtils, size);
            }
            else if (stampsPanel.Visibility == Visibility.Visible)
            {
                sz = stampsPanel.GetRequiredSize(dispUtils, size);
            }
            else if (toolsPanel.Visibility == Visibility.Visible)
            {
                sz = toolsPanel.GetRequiredSize(dispUtils, size);
            }

            return sz;
        }

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Allow the parent toolbar window to set max panel height
        /// </summary>
        /// <param name="maxHeight"></param>
        public void SetMaxPanelHeight(double maxHeight)
        {
            this.favoritesList.SetMaxPanelHeight(maxHeight);
        }

        #region Favorites Panel methods

        void NBPenProperties_ToolChanged(ExtendedToolbarWindow toolbarWindow, string toolChangeXml)
        {
            if (ToolChanged != null)
            {
                ToolChanged(null, toolChangeXml);
            }
        }

        private void ToolbarSizeChanged(object sender, ToolbarWindowResizingEventArgs e)
        {
            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(sender, e);
            }
        }

        #region FavoritesList triggered events

        /// <summary>
        /// Method to react to favoritesList passing the choice to edit an available favorite.
        /// </summary>
        /// <param name="displayMode">Creating or editing.</param>
        /// <param name="panelAction">Which panel to edit.</param>
        /// <param name="index">Index of favorite.</param>
        void favoritesList_NeedChangeToPropertiesPanel(PenSelectionDialogMode displayMode, PanelSelectAction panelAction, int index)
        {
            // Pins the window and sets its customizing flag before the switch, so the panel stays
            // open while an editor is up.
            SetIsCustomizing(true);

            favoritesList.Visibility = Visibility.Collapsed;

            // Every editor records the index of the favorite being edited.
            _favoritePenIndex = index;

            switch (panelAction)
            {
                case PanelSelectAction.StampPanel:

                    pensPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.Visibility = Visibility.Collapsed;

                    stampsPanel.Visibility = Visibility.Visible;
                    stampsPanel.SetCurrentTool(_currentTool);
                    // Uses the _dispUtils and _size stored by the last UpdateComponentSize call;
                    // before that call they are still null and the default size.
                    stampsPanel.UpdateComponentSize(_dispUtils, _size);
                    stampsPanel.DisplayMode = displayMode;

                    break;
                case PanelSelectAction.ToolBoxPanel:

                    pensPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.Visibility = Visibility.Visible;

                    stampsPanel.Visibility = Visibility.Collapsed;

                    toolsPanel.UpdateComponentSize(_dispUtils, _size);

                    break;
                case PanelSelectAction.PenPanel:

                    stampsPanel.Visibility = Visibility.Collapsed;

                    pensPanel.Visibility = Visibility.Visible;
                    pensPanel.DisplayMode = displayMode;
                    // The editor first gets the current tool. If that tool is null or not a
                    // creation tool, it is replaced by the pens panel's default pen. The
                    // replacement also becomes this panel's _currentTool, so a later Create saves
                    // the default pen.
                    pensPanel.SetCurrentTool(_currentTool, 0, false);
                    pensPanel.UpdateComponentSize(_dispUtils, _size);

                    // If the current tool is not a creation tool, fall back to the default pen tool.
                    if (_currentTool == null || !_currentTool.IsCreationTool())
                    {
                        _currentTool = pensPanel.DefaultPenTool;
                        pensPanel.SetCurrentTool(_currentTool, 0, false);
                    }

                    break;
            }

            if (NeedToolbarWindowResized != null)
            {
                // Opening an editor changes the content size, so the host window is asked to
                // resize.
                NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true, true));
            }
        }

        #endregion

        #region PensPanel triggered methods

        void pensPanel_PanelCloseButtonClicked(object sender, PenSelectionDialogClosedEventArgs e)
        {
            // Resets to the list view whichever editor was open, then resizes the list and asks
            // the host window to resize.
            pensPanel.Visibility = Visibility.Collapsed;
            stampsPanel.Visibility = Visibility.Collapsed;
            toolsPanel.Visibility = Visibility.Collapsed;
            favoritesList.Visibility = Visibility.Visible;
            favoritesList.UpdateComponentSize(_dispUtils, _size);

            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true, true));
            }

            // UTAPI event           
            string UTAPIValue = "";

            if (e.Action == PenSelectionDialogCloseAction.Create)
            {
                // The favourite count is read before the new favourite is added, and that number
                // is passed to the list as its last clicked button.
                favoritesList.SetLastClickedButton(FavoriteToolsManager.GetInstance().GetFavorites().Count());
                // A FavoriteToolPanel sender adds a special tool built from the event's type. Any
                // other sender adds the current tool.
                if (sender is FavoriteToolPanel)
                {
                    FavoriteSpecialTool st = new FavoriteSpecialTool(e.SpecialToolType);
                    FavoriteToolsManager.GetInstance().AddFavorite(st);
                }
                else
                {
                    FavoriteToolsManager.GetInstance().AddFavorite(_currentTool);
                }
                UTAPIValue = "Add";
            }
            else if (e.Action == PenSelectionDialogCloseAction.Update && _favoritePenIndex >= 0)
            {
                favoritesList.SetLastClickedButton(_favoritePenIndex);
                FavoriteToolsManager.GetInstance().ReplaceFavorite(_favoritePenIndex, _currentTool);
                UTAPIValue = "Modify";
            }

            // Customizing is cleared for every close action, including ones that saved nothing.
            // The usage event is logged in that case too, with an empty ADD_MODIFY value.
            SetIsCustomizing(false);

            Event ev = new Event(UTEnum.Events.FAVORITES, Methods.ADD_EDIT_COMPLETE);
            ev.push(Params.ADD_MODIFY, UTAPIValue);
            ev.log();
        }

        #endregion

        #endregion

        internal void WindowContactDown(System.Windows.Window w, int contactId, Point pt, Size size)
        {
            if (this.favoritesList.IsVisible)
            {
                // Both checks run independently, so any visible list or pens panel receives the
                // contact. Only the pens panel is given the size.
                this.favoritesList.WindowContactDown(w, contactId, pt);
            }

            if (this.pensPanel.IsVisible)
            {
                this.pensPanel.WindowContactDown(w, contactId, pt, size);
            }
        }

        internal void PanelHiding()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Off the UI thread, the method re-queues itself on the main thread and returns,
                // so the work below always runs where Window.GetWindow is valid.
                MainThreadInvoker.BeginInvoke((Action)PanelHiding, new object[] { });
            }
            else
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    // The pens panel is told to hide only when the window was customizing. The
                    // list is told in every case where a window is found.
                    if (Customizing.GetIsCustomizing(window))
                    {
                        this.SetIsCustomizing(false);
                        pensPanel.PanelHiding(false);
                    }

                    this.favoritesList.PanelHiding();
                }
            }
        }

        private void FavoritesPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the panel becomes hidden, it falls back to the list view so that it reopens
            // there, and the favourites-edit pin is removed.
            if (((bool)e.NewValue) == false)
            {
                pensPanel.Visibility = Visibility.Collapsed;
                stampsPanel.Visibility = Visibility.Collapsed;
                toolsPanel.Visibility = Visibility.Collapsed;
                favoritesList.Visibility = Visibility.Visible;

                // Make sure that the toolbar is not "Customizing" anymore
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    Pin.ClearPinFavoritesEdit(window);
                }
            }

        }

        /// <summary>
        /// Sets whether the Favorites Panel may stay open or not.
        /// </summary>
        /// <param name="isCustomizing">If true then the Favorites Panel may stay open.</param>
        private void SetIsCustomizing(bool isCustomizing)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // The pin and the customizing flag are always set or cleared together. Without a
                // host window, neither is touched.
                if (isCustomizing == true)
                {
                    Pin.SetPinFavoritesEdit(window);
                }
                else
                {
                    Pin.ClearPinFavoritesEdit(window);
                }

                Customizing.SetIsCustomizing(window, isCustomizing);
            }
        }

        public void WheelToggle()
        {
            // Only the pens panel is cancelled; a visible stamps or tools panel is left as it is.
            if (pensPanel.IsVisible)
            {
                // All 'cancels' should just reveal the edit list
                pensPanel.Cancel();
            }
        }
    }
}

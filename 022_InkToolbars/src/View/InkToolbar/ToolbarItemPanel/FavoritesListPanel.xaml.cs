/*
 * Shows the user's favorite ink tools as a three-column grid of buttons followed by an add button,
 * and lets the user pick, reorder, delete and add favorites. The button list is rebuilt from
 * FavoriteToolsManager whenever it raises FavoritesUpdated, while UpdateComponentSize and
 * SetMaxPanelHeight decide sizes and how many favorites fit. Pointer input reaches favoritesGrid
 * as board contacts. In Edit mode a drag lifts a button onto dragLayer, reorders _favorites as it
 * crosses other buttons and saves the order on release. Selecting a button sends its tool-change
 * XML through ToolChanged, and in Edit mode opens a context window whose chosen action runs when
 * that window closes.
 */
namespace InkToolbars.View.InkToolbar.ToolbarItemPanel {
    using System;
    using RalsaTra;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Reflection;
    using DraveZo;
    using VelleVioWindowTracker;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Shapes;
    using InkToolbars.View.InkToolbar.Components;
    using UTEnum;
    using InkToolbars.View.BoardAwareControls;
    using InkToolbars.Events;
    using InkToolbars.Model.Favorites;
    using InkToolbars.Model.ToolsetConfig;

    /// <summary>
    /// Interaction logic for FavoritesListPanel.xaml
    /// </summary>
    public partial class FavoritesListPanel : UserControl, IToolbarItemPanel, ISizingComponent {

        #region "Constants"
        /// <summary>
        /// Column count of the favorites grid; a list position i maps to row i / 3 and column i %
        /// 3, so position 7 lands in row 2, column 1.
        /// </summary>
        private const int ItemsPerRow = 3;
        //theoretically, this should be dependent on the height of the wheel, but given the number of
        //possible sizes, that could change rapidly. 
        //if we hardcode it, we have constants for a given toolbar that change with the panel size.
        //a given number of rows can accommodate at most 10 rows of buttons
        //10 rows --- but with only up to 29 for display (since the add button counts as a "favorite" in cell 30).
        private const int MaxAllowedFavorites = 29; 
        #endregion

        #region "Instance Variables"
        /// <summary>
        /// Set by SetMaxPanelHeight from the available height, and read by PopulateFavorites as a
        /// second cap next to MaxAllowedFavorites; the smaller of the two limits how many favorites
        /// get buttons.
        /// </summary>
        private int _maxDisplayableFavorites = 29; //will be changed when UI resizes this control
        /// <summary>
        /// Display order of the buttons; each button's Index matches its position here, and drag
        /// reordering rewrites both. Null until the first PopulateFavorites, which LayoutFavorites
        /// calls when it finds it null.
        /// </summary>
        private List<FavoriteToolButton> _favorites;
        /// <summary>
        /// Grey highlight cells created alongside buttons in AddFavorite; they are tracked
        /// separately so PopulateFavorites can take them back out of favoritesGrid before
        /// rebuilding.
        /// </summary>
        private List<Rectangle> _favoriteRects = new List<Rectangle>();
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        private Style _editButtonStyleNormal;
        private Style _editButtonStyleEdit;
        private InkTool _currentTool;
        private IOverlayHelper _helper;
        private InkToTextPanel _inkToTextPanel;
        private double _editRowHeight = 20;          //this height is truly hardcoded
        private double _favoriteButtonHeight = 30;   //this is a TOOLBAR-displayed size, not the toolsetview size
        private double _favoriteButtonSpacing = 4;      //this is a TOOLBAR-displayed size, not the toolsetview size
        /// <summary>
        /// Factor applied to the dragged button's Width and Height in DragStart, so a 30-unit
        /// button grows to 36 while it is being moved.
        /// </summary>
        private double _dragSizeMultiplier = 1.2;
        /// <summary>
        /// Fraction of a resting button's area the dragged button must cover before
        /// GetIntersectingButton reports it; for a 30 by 30 button the overlap must exceed 675.
        /// </summary>
        private double _intersectionThreshold = 0.75;
        /// <summary>
        /// Position in _favorites of the button the user last pressed or dragged, or -1 for none;
        /// HighlightCurrentTool tests that button first.
        /// </summary>
        private int _lastClickedButtonIndex = -1;
        /// <summary>
        /// Pointer distance below which DragMove updates are held back by the _updateThreshold
        /// timer in favoritesGrid_DragMove.
        /// </summary>
        private double _dragThreshold = 7;
        private Point _lastDrag;
        /// <summary>
        /// Milliseconds; a pointer move within _dragThreshold of the last handled point is ignored
        /// unless at least this much time has passed.
        /// </summary>
        private int _updateThreshold = 250;
        private DateTime _lastUpdateDate;
        /// <summary>
        /// The button currently being dragged, or null. While it is set, LayoutFavorites returns at
        /// once so a rebuild cannot pull the button out from under the drag.
        /// </summary>
        private FavoriteToolButton _dragButton;
        #endregion

        public FavoritesListPanel() {
            InitializeComponent();

            // The Unloaded handler drops this subscription so the manager no longer calls into an
            // unloaded panel; Panel_Loaded adds it back.
            FavoriteToolsManager.GetInstance().FavoritesUpdated += FavoritesPanel_FavoritesUpdated;
            Unloaded += (sender, e) => FavoriteToolsManager.GetInstance().FavoritesUpdated -= FavoritesPanel_FavoritesUpdated;

            // favoritesGrid turns touch contacts and the forwarded mouse contacts into drag start,
            // move and end callbacks.
            this.favoritesGrid.BoardDragStart += favoritesGrid_DragStart;
            this.favoritesGrid.BoardDragMove += favoritesGrid_DragMove;
            this.favoritesGrid.BoardDragEnd += favoritesGrid_DragEnd;
            //tack the drag layer on on top
            Panel.SetZIndex(this.dragLayer, Panel.GetZIndex(this.favoritesGrid) + 1);
        }
        
        #region "Toolbar Event Handling"
        /// <summary>
        /// Removing before adding keeps exactly one FavoritesUpdated subscription, whether or not
        /// the constructor or an earlier Unloaded left one in place. The direct handler call then
        /// queues a full rebuild of the buttons. The ink-to-text panel is only created when the
        /// hosting window is an ExtendedToolbarWindow, so _inkToTextPanel stays null otherwise.
        /// </summary>
        public void Panel_Loaded(object sender, RoutedEventArgs e) {
            FavoriteToolsManager.GetInstance().FavoritesUpdated -= FavoritesPanel_FavoritesUpdated;
            FavoriteToolsManager.GetInstance().FavoritesUpdated += FavoritesPanel_FavoritesUpdated;
            FavoritesPanel_FavoritesUpdated(null, null);
            ExtendedToolbarWindow toolbar = Window.GetWindow(this) as ExtendedToolbarWindow;
            if(toolbar != null) {
                _inkToTextPanel = new InkToTextPanel(_helper, toolbar.DisplayId, toolbar, toolbar);
                _inkToTextPanel.UpdateComponentSize(_dispUtils, _size);
            }
        }

        /// <summary>
        /// Moves the dragged button with the pointer and reorders the favorites when it sits over
        /// another button. The new top-left is the button's starting corner plus the pointer's
        /// travel since DragStart: corner (40,10), start (50,20) and pointer (70,25) give (60,15).
        /// The corner is then clamped so the enlarged button stays inside favoritesGrid.
        /// </summary>
        private void DragMove(UIElement obj, Point pt) {
            Point barrel = new Point(_dragButtonTL.X + pt.X - this._dragStart.X, _dragButtonTL.Y + pt.Y - this._dragStart.Y);
            if (barrel.X < 0) {
                barrel.X = 0;
            }
            if (barrel.Y < 0) {
                barrel.Y = 0;
            }
            if (barrel.X > this.favoritesGrid.ActualWidth - this._dragButton.Width) {
                barrel.X = this.favoritesGrid.ActualWidth - this._dragButton.Width;
            }
            if (barrel.Y > this.favoritesGrid.ActualHeight - this._dragButton.Height) {
                barrel.Y = this.favoritesGrid.ActualHeight - this._dragButton.Height;
            }

            Canvas.SetLeft(this._dragButton, barrel.X);
            Canvas.SetTop(this._dragButton, barrel.Y);

            // With no button covered past the threshold, the order and grid cells stay as they are
            // and only the floating position changes.
            FavoriteToolButton intersectButton = GetIntersectingButton();
            if (intersectButton == null) {
                return;
            }

            // The dragged button is removed, then inserted at the covered button's old Index.
            // Dragging from 1 over 4 puts it at 4 and shifts the covered button back to 3.
            // Dragging from 4 over 1 puts it at 1 and pushes the covered button forward to 2.
            int i = 0;
            int row = 0, col = 0;
            int dragIndex = intersectButton.Index;
            if (_favorites.Contains(_dragButton)) {
                _favorites.Remove(_dragButton);
                _favorites.Insert(dragIndex, _dragButton);
                _lastClickedButtonIndex = dragIndex;
            }

            List<InkTool> currentTools = new List<InkTool>();
            // Every button gets a new row, column and Index from its list position, so the resting
            // buttons slide into their new cells while the drag is still going.
            foreach (FavoriteToolButton thisBtn in _favorites) {
                //be sure to set index on buttons!
                row = i / ItemsPerRow;
                col = i % ItemsPerRow;

                Grid.SetRow(thisBtn, row);
                Grid.SetColumn(thisBtn, col);

                currentTools.Add(thisBtn.InkTool);
                thisBtn.Index = i++;
            }
            
            //move the draggib btn and its invisible damn grid container
            Grid.SetRow(dragTarget, Grid.GetRow(_dragButton));
            // dragTarget follows the grid cell the dragged button now owns, marking where it will
            // land on release.
            Grid.SetColumn(dragTarget, Grid.GetColumn(_dragButton));
        }

        /// <summary>
        /// Drag moves are throttled: a move of _dragThreshold or less is handled only once
        /// _updateThreshold milliseconds have passed since the last handled move. Any larger move
        /// is handled at once.
        /// </summary>
        private void favoritesGrid_DragMove(UIElement obj, Point pt, int pointerId) {
            if (_dragButton == null) {
                return;
            }
            if(PointHelper.GetDistance(this._lastDrag, pt) <= _dragThreshold) {
                if((DateTime.Now - _lastUpdateDate).TotalMilliseconds < _updateThreshold) {
                    return;
                }
            }

            DragMove(obj, pt);
            this._lastDrag = pt;
            _lastUpdateDate = DateTime.Now;
        }

        /// <summary>
        /// Returns the first resting button, in list order, whose area is covered by the dragged
        /// button beyond _intersectionThreshold; both rectangles are measured in favoritesGrid
        /// coordinates. Because the dragged rectangle uses the enlarged size, it can cover a
        /// neighbor more easily than a normal button would.
        /// </summary>
        private FavoriteToolButton GetIntersectingButton() {
            Rect rectDrag = new Rect(_dragButton.TranslatePoint(new Point(0, 0), favoritesGrid), new Size(_dragButton.Width, _dragButton.Height));
            int i = 0;
            foreach (FavoriteToolButton thisBtn in _favorites) {
                if (thisBtn != _dragButton) {
                    Rect rectOther = new Rect(thisBtn.TranslatePoint(new Point(0, 0), favoritesGrid), new Size(thisBtn.Width, thisBtn.Height));
                    double targetArea = thisBtn.Height * thisBtn.Width;
                    Rect rectIntersect = Rect.Intersect(rectOther, rectDrag);
                    double intersectArea = rectIntersect.Width * rectIntersect.Height;



                    // Rect.Intersect gives Rect.Empty when there is no overlap, and Empty's width
                    // and height are negative infinity, so their product is positive infinity. The
                    // Empty check keeps that from passing the area test.
                    if (rectIntersect != Rect.Empty && intersectArea > targetArea * _intersectionThreshold) {
                        return thisBtn;

                    }
                }
                i++;
            }

            return null;

        }

        /// <summary>
        /// Finishes a drag: one last DragMove places the button for the release point, the button
        /// goes back from dragLayer into favoritesGrid, and the current list order is saved to the
        /// manager. A FavoritesUpdated raised by that save only queues LayoutFavorites through the
        /// dispatcher, so it runs after _dragButton is cleared below rather than being skipped.
        /// </summary>
        void favoritesGrid_DragEnd(UIElement obj, Point pt, int pointerId) {
            if (this._dragButton == null) {
                return;
            }
            
            DragMove(obj, pt);
            this.dragLayer.Children.Remove(this._dragButton);
            this.favoritesGrid.Children.Add(this._dragButton);

            List<InkTool> currentTools = new List<InkTool>();
            foreach (FavoriteToolButton thisBtn in _favorites) {
                currentTools.Add(thisBtn.InkTool);
            }

            FavoriteToolsManager.GetInstance().SetFavorites(currentTools);
            // DragStart multiplied Width and Height by _dragSizeMultiplier, so the button is sized
            // again here before it rejoins the grid.
            this._dragButton.UpdateComponentSize(_dispUtils, _size);
            this._dragButton = null;
            this.dragTarget.Visibility = System.Windows.Visibility.Hidden;
        }

        
        private Point _dragStart;
        private Point _dragButtonTL;
        /// <summary>
        /// Drags only start in Edit mode and only on a favorite button. A drag still marked active
        /// is ended first, which saves its order. The button is lifted from favoritesGrid onto
        /// dragLayer at the same spot, enlarged, checked as the only selected favorite, and its
        /// tool is sent out with this pointer's id unless it is a special tool.
        /// </summary>
        void favoritesGrid_DragStart(UIElement obj, Point pt, int pointerId) {
            if (Mode != FavoriteToolButton.DisplayMode.Edit) {
                return;
            }

            if (_dragButton != null) {
                favoritesGrid_DragEnd(obj, pt, pointerId);
            }
            _dragButton = HitFavoriteButton(pt);
            if(_dragButton == null) {
                return;
            }
            // An open context menu belongs to the previous selection and would sit at a stale spot
            // once the button moves.
            if(_contextWindow != null) {
                _contextWindow.Close();
            }

            if (this.favoritesGrid.Children.Contains(_dragButton)) {
                this.favoritesGrid.Children.Remove(_dragButton);
                this.dragLayer.Children.Add(_dragButton);
            }

            //also, move the transparent div that catches events and put it in the center of the currently dragging button
            Grid.SetRow(dragTarget, Grid.GetRow(_dragButton));
            Grid.SetColumn(dragTarget, Grid.GetColumn(_dragButton));
            dragTarget.Visibility = System.Windows.Visibility.Visible;
            // The corner is taken in favoritesGrid coordinates; DragMove adds the pointer's travel
            // to it, and the clamping there uses favoritesGrid's bounds.
            _dragButtonTL = _dragButton.TranslatePoint(new Point(0, 0), favoritesGrid);
            Canvas.SetLeft(_dragButton, _dragButtonTL.X);
            Canvas.SetTop(_dragButton, _dragButtonTL.Y);
            _dragButton.Height *= _dragSizeMultiplier;
            _dragButton.Width *= _dragSizeMultiplier;

            this._lastClickedButtonIndex = _dragButton.Index;

            foreach (FavoriteToolButton thisBtn in _favorites) {
                thisBtn.IsChecked = (thisBtn == _dragButton);
            }

            if (!string.IsNullOrWhiteSpace(_dragButton.ToolChangeXML) && !(this._dragButton.InkTool is FavoriteSpecialTool)) {
                string toolChangeXML = ToolChangeXMLUtilities.SetToolMetaDataSource(_dragButton.ToolChangeXML, pointerId, attributionName: null);
                SendToolChange(toolChangeXML);
            }

            // _dragStart is the reference for the whole drag, while _lastDrag and _lastUpdateDate
            // reset the throttle in favoritesGrid_DragMove.
            this._dragStart = pt;
            this._lastDrag = pt;
            _lastUpdateDate = DateTime.Now;
        }

        /// <summary>
        /// The three mouse handlers forward mouse input to favoritesGrid under the mouse contact
        /// id, so mouse drags and clicks take the same path as touch contacts.
        /// </summary>
        private void btn_MouseUp(object sender, MouseButtonEventArgs e) {
            this.favoritesGrid.OnContactUp(BoardAwareConsumer.MouseContactId, e.GetPosition(this.favoritesGrid), Size.Empty);
        }

        private void btn_MouseMove(object sender, MouseEventArgs e) {
            this.favoritesGrid.OnContactMove(BoardAwareConsumer.MouseContactId, e.GetPosition(this.favoritesGrid), Size.Empty);
        }

        private void btn_MouseDown(object sender, MouseButtonEventArgs e) {
            this.favoritesGrid.OnContactDown(BoardAwareConsumer.MouseContactId, e.GetPosition(this.favoritesGrid), Size.Empty);
        }

        /// <summary>
        /// InputHitTest returns the deepest element under the point, such as an image inside the
        /// button, so when that is not the AddButton itself the visual tree is searched upward for
        /// one. Null means the point is not on an add button.
        /// </summary>
        private AddButton HitAddButton(Point pt) {
            AddButton btn = null;
            IInputElement uie = favoritesGrid.InputHitTest(pt);
            if (uie != null && uie is AddButton) {
                return uie as AddButton;
            }
            if (uie != null && uie is UIElement) {
                btn = (uie as UIElement).FindParent<AddButton>();
            }

            return btn;
        }

        /// <summary>
        /// Same upward search as HitAddButton, for favorite buttons; used by click, drag start and
        /// touch-and-hold.
        /// </summary>
        private FavoriteToolButton HitFavoriteButton(Point pt) {
            FavoriteToolButton btn = null;
            IInputElement uie = favoritesGrid.InputHitTest(pt);
            if(uie != null && uie is FavoriteToolButton) {
                return uie as FavoriteToolButton;
            }
            if(uie != null && uie is UIElement) {
                btn = (uie as UIElement).FindParent<FavoriteToolButton>();
            }

            return btn;
        }

        internal void SetHelper(IOverlayHelper helper) {
            _helper = helper;
        }

        /// <summary>
        /// In Edit mode the checked button marks the one being edited, so the new tool is stored
        /// but not highlighted; ExitEditMode assigns the property again to apply it.
        /// </summary>
        public InkTool CurrentTool {
            get { return _currentTool; }
            set {
                _currentTool = value;
                if (Mode != FavoriteToolButton.DisplayMode.Edit) {
                    HighlightCurrentTool();
                }
            }
        }

        /// <summary>
        /// The last clicked button is tested first, and whether it matched is passed into each
        /// later CheckOnMatch call. Any later match also closes the context window.
        /// </summary>
        private void HighlightCurrentTool() {
            if (this._favorites != null) {
                bool foundMatch = false;
                FavoriteToolButton lastClicked = null;

                if (_lastClickedButtonIndex >= 0 && _lastClickedButtonIndex < _favorites.Count) {
                    lastClicked = _favorites[_lastClickedButtonIndex];
                    if (lastClicked.CheckOnMatch(_currentTool, false)) {
                        foundMatch = true;
                    }
                }
                foreach (FavoriteToolButton thisButton in _favorites) {
                    if (thisButton != lastClicked) {
                        if (thisButton.CheckOnMatch(_currentTool, foundMatch)) {
                            foundMatch = true;

                            // force context window close, because the highlighted
                            // tool is no longer being edited
                            if (_contextWindow != null) {
                                _contextWindow.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised by the manager, possibly off the UI thread; the rebuild is queued on this
        /// control's dispatcher with layoutOnly false so the buttons are recreated from the new
        /// list.
        /// </summary>
        private void FavoritesPanel_FavoritesUpdated(object sender, EventArgs e) {
            Dispatcher.BeginInvoke(new Action<bool>(LayoutFavorites), false);
        }
        #endregion

        #region "Screen Layout + Drawing"
        /// <summary>
        /// Rebuilds every button from the manager's list. Old buttons are unhooked and removed, the
        /// grey highlight cells are removed, and new buttons are added in order until the
        /// displayable count or MaxAllowedFavorites is reached; with _maxDisplayableFavorites at
        /// 17, a list of 25 favorites shows its first 17.
        /// </summary>
        internal void PopulateFavorites() {
            if (_favorites == null) {
                _favorites = new List<FavoriteToolButton>();
            }
            FavoriteToolsManager manager = FavoriteToolsManager.GetInstance();
            lock (_favorites) {
                foreach (FavoriteToolButton thisFav in _favorites) {
                    RemoveFavorite(thisFav);
                }
                foreach (Rectangle thisRect in this._favoriteRects) {
                    this.favoritesGrid.Children.Remove(thisRect);
                }
                _favoriteRects.Clear();
                _favorites.Clear();

                int i = 0;
                foreach (InkTool thisTool in manager.GetFavorites()) {
                    // only load the maximum income of favorites. though we try to persist
                    // this number "correctly", When the UI may be too tall for a given
                    // number of widgets, we also want to prevent clipping of translate/edit rows
                    if (i >= this._maxDisplayableFavorites) {
                        break;
                    }
                    if(i >= MaxAllowedFavorites) { //hard product cap for 3.0
                        break;
                    }

                    AddFavorite(i++, thisTool);
                }
            }
            
            if (_favorites.Count == 0 && Mode == FavoriteToolButton.DisplayMode.Edit) {
                //if "Done" is toggled on when I have not favorites --- toggle it back off
                ExitEditMode();
            }
            // Edit is hidden when there are no favorites, since there is nothing to reorder or
            // delete.
            this.editButton.Visibility = (this._favorites.Count() > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Creates a button for one favorite and wires its press and mouse events. It sits at
        /// z-index 2, above the grey cell at z-index 1 in the same grid cell. The grey cell is
        /// added only for indexes below the MaxPawFavorites resource; index 4 places it at row 1,
        /// column 1. Sizing and mode are applied only once UpdateComponentSize has supplied
        /// _dispUtils.
        /// </summary>
        private void AddFavorite(int index, InkTool tool) {
            FavoriteToolButton btn = new FavoriteToolButton(index, tool);
            btn.Pressed += FavoriteButtonPressed;
            btn.MouseDown += btn_MouseDown;
            btn.MouseMove += btn_MouseMove;
            btn.MouseUp += btn_MouseUp;
                        
            this.favoritesGrid.Children.Add(btn);
            Panel.SetZIndex(btn, 2);
            this._favorites.Add(btn);
            if (this._dispUtils != null) {
                //highlight grey is always 3 wide, so calculate the offset rows instead
                //of set.
                if (index < (int)this._dispUtils.GetResource(this._size, "MaxPawFavorites")) {
                    Rectangle r = new Rectangle();
                    r.Fill = (SolidColorBrush) this._dispUtils.GetResource(this._size, "FavoriteHighlightGrey");
                    this.favoritesGrid.Children.Add(r);
                    this._favoriteRects.Add(r);
                    Panel.SetZIndex(r, 1);
                    Grid.SetRow(r, index / 3);
                    Grid.SetColumn(r, index % 3);
                }
                btn.UpdateComponentSize(this._dispUtils, this._size);
                btn.Mode = Mode;
            }
        }

        /// <summary>
        /// Unhooks the handlers AddFavorite attached, so the discarded button no longer calls into
        /// this panel.
        /// </summary>
        private void RemoveFavorite(FavoriteToolButton btn) {
            this.favoritesGrid.Children.Remove(btn);
            btn.Pressed -= FavoriteButtonPressed;
            btn.MouseDown -= btn_MouseDown;
            btn.MouseMove -= btn_MouseMove;
            btn.MouseUp -= btn_MouseUp;
        }

        /// <summary>
        /// Ignores its arguments and reports the width set by UpdateComponentSize together with the
        /// height the layout last produced.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size) {
            return new Size(this.Width, this.ActualHeight);
        }

        public bool ShouldLeftAlignArrow() {
            return false;
        }

        /// <summary>
        /// Reads every size from display resources for the given toolbar size. If the size changed,
        /// the grid rows are cleared first, because AddRemoveRowsIfNeeded sets a height only on the
        /// rows it creates; without the clear, old rows would keep their old height. The layout
        /// pass then rebuilds the rows without recreating the buttons.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size) {

            bool invalidateGridLayout = (this._size != size);
            

            _dispUtils = dispUtils;
            _size = size;
            // Width comes from the resource; the height follows from the grid rows.
            Width = (double)dispUtils.GetResource(size, "doubleWheelRowWidth");

            this.tbTitle.Style = (Style)dispUtils.GetResource(size, "FavoriteTitleStyle");
            this.tbTitle.Text = StringConstants.STR_FAVORITE_PEN_PANEL_LABEL;

            this.pinControl.UpdateComponentSize(dispUtils, size);
            double pinSize = (double)dispUtils.GetResource(size, "doublePushPinImageSize");

            this._favoriteButtonHeight = (double)dispUtils.GetResource(size, "doubleFavoriteButtonSize");
            this._favoriteButtonSpacing = (double)dispUtils.GetResource(size, "doubleFavoriteButtonSpacing");
            this._editRowHeight = (double)dispUtils.GetResource(size, "doubleFavoritePenEditFooterHeight");

            // Two units beyond the pin image so the header row does not clip it.
            this.headerRow.Height = new GridLength(pinSize + 2);

            if (invalidateGridLayout) { //this clears the row layouts. Rows will be rebuilt after.
                this.favoritesGrid.RowDefinitions.Clear(); 
            }
            LayoutFavorites(layoutOnly:true);
            
            borderOutside.Style = (Style)dispUtils.GetResource(size, "toolPropertiesBorderStyle");

            // Text and style of the edit button follow the current mode, so a resize during Edit
            // mode keeps showing Done.
            tbEdit.Text = (Mode == FavoriteToolButton.DisplayMode.Edit) ? StringConstants.STR_PROPERTIES_DONE : StringConstants.STR_FAVORITE_PEN_PANEL_EDIT;

            tbEdit.Style = (Style)dispUtils.GetResource(size, "FavoriteEditStyle");

            _editButtonStyleNormal = (Style)dispUtils.GetResource(size, "DefaultButtonStylePrimaryBlue");
            _editButtonStyleEdit = (Style)dispUtils.GetResource(size, "ActivatedButtonStylePrimaryBlue");
            editButton.Style = (Mode == FavoriteToolButton.DisplayMode.Edit) ? _editButtonStyleEdit : _editButtonStyleNormal;
            this.editButton.VerticalAlignment = VerticalAlignment.Center;

            addButton.UpdateComponentSize(dispUtils, size);

            if (_favorites != null) {
                foreach (FavoriteToolButton thisBtn in _favorites) {
                    thisBtn.UpdateComponentSize(dispUtils, size);
                }
            }
            this.dragTarget.Style = (Style)dispUtils.GetResource(size, "DragTargetStyle");

            if(_inkToTextPanel !=null) {
                _inkToTextPanel.UpdateComponentSize(dispUtils, size);
            }
        }
        
        /// <summary>
        /// Places the buttons and the add button into grid cells and resizes the edit row. When
        /// layoutOnly is false, or no list exists yet, the buttons are first rebuilt from the
        /// manager and the current tool highlighted. Nothing happens during a drag. With five
        /// favorites the buttons fill row 0 and row 1 up to column 1, and the add button takes row
        /// 1, column 2.
        /// </summary>
        private void LayoutFavorites(bool layoutOnly) {
            if (_dragButton != null) {
                return;
            }
            if (this._favorites == null || layoutOnly == false) {
                PopulateFavorites();
                HighlightCurrentTool();
            }

            //don't bother laying out, if we are currently dragging favorites!
            bool rowsAdded = AddRemoveRowsIfNeeded();
        
            lock (_favorites) {
                int i = 0;
                int row = 0, col = 0;
                foreach (FavoriteToolButton thisBtn in this._favorites) {
                    row = i / ItemsPerRow;
                    col = i % ItemsPerRow;

                    Grid.SetRow(thisBtn, row);
                    Grid.SetColumn(thisBtn, col);
                    i++;
                }

                row = i / ItemsPerRow;
                col = i % ItemsPerRow;
                Grid.SetRow(addButton, row);
                Grid.SetColumn(addButton, col);
                // Add is disabled once 29 favorites are shown, so the add button can never be the
                // 31st cell.
                addButton.IsEnabled = (i < MaxAllowedFavorites);
            }

            // The edit row keeps its height when there is at least one favorite and collapses to
            // zero when there are none.
            if(this._favorites == null || this._favorites.Count > 0) {
                editRow.Height = new GridLength(this._editRowHeight);
                editButton.Visibility = Visibility.Visible;
            } else {
                editRow.Height = new GridLength(0d);
                editButton.Visibility = Visibility.Collapsed;
            }

            // A change in row count changes the panel's height, so the layout is updated first to
            // give the window its new size before the resize request.
            if(rowsAdded && NeedToolbarWindowResized != null) {
                this.UpdateLayout();
                ToolbarWindowResizingEventArgs args = new ToolbarWindowResizingEventArgs(childChanged: true, requiresElasticBandHeightChecks: false);
                NeedToolbarWindowResized(this, args);
            }
        }

        /// <summary>
        /// because the widget will be gurranteed to fit the height of the container,
        /// never add enough rows to clip the edit button or push into the translate panel
        /// row height is static
        /// </summary>
        
        private bool AddRemoveRowsIfNeeded() {
            //calculate the current number of actual gird rows needed
            int requiredRows = Math.Min((this._favorites.Count / 3 + 1), 10); //last row is add panel
            // Required rows: count / 3 + 1, with the last row holding the add button, capped at
            // 10. Five favorites need 2 rows, six need 3 because the add button starts a new row,
            // and 29 need 10.
            int actualRows = this.favoritesGrid.RowDefinitions.Count;

            // True for any change in row count, removals included; the caller uses it to ask the
            // window to resize.
            bool rowAdded = (requiredRows != actualRows);
            if (actualRows > requiredRows) {
                while (actualRows > requiredRows) {
                    this.favoritesGrid.RowDefinitions.RemoveAt(actualRows - 1);
                    actualRows = this.favoritesGrid.RowDefinitions.Count;
                }
            } else {
                for (int i = actualRows; i < requiredRows; i++) {
                    RowDefinition newRow = new RowDefinition();
                    // Each new row fits one button plus spacing above and below: 30 + 2 × 4 = 38
                    // with the default values.
                    newRow.Height = new GridLength(this._favoriteButtonHeight + 2 * this._favoriteButtonSpacing);
                    this.favoritesGrid.RowDefinitions.Add(newRow); 

                }
            }
            return rowAdded;
        }

        /// <summary>
        /// Turns a height limit into a favorite count. With maxHeight 300, an edit row of 20 and a
        /// header of 26, 249 units remain, which fit 6 rows of 38. Six rows hold 18 cells, and one
        /// is left for the add button, giving 17. At least 2 favorites are always allowed, even
        /// when no row fits. A change triggers a full rebuild so the cap takes effect.
        /// </summary>
        public void SetMaxPanelHeight(double maxHeight) {
            //find out how many rows the toolset widget can fit, then 
            //determine how many widgets it can fit
            int maxRowsThatFit = (int)Math.Floor(Math.Max(0, (maxHeight - this.editRow.Height.Value - this.headerRow.Height.Value - 5)) / (this._favoriteButtonHeight + 2 * this._favoriteButtonSpacing));
            int maxFavoritesShown = this._maxDisplayableFavorites;
            this._maxDisplayableFavorites = Math.Max(2, (maxRowsThatFit * 3) - 1); //shows up to the second-to-last index in the list.
            if(maxFavoritesShown != this._maxDisplayableFavorites) {
                LayoutFavorites(layoutOnly:false); 
            }
        }

        internal void SetLastClickedButton(int index) {
            _lastClickedButtonIndex = index;
        }

        /// <summary>
        /// Pointer id -2 is used when the press did not come from a board contact;
        /// SelectFavoriteButton then sends no tool change. In Standard mode a special tool acts on
        /// press: ink-to-text opens its panel, and any other kind is launched. The button is then
        /// unchecked, because a special tool does not stay selected. Every other press hides an
        /// open ink-to-text panel.
        /// </summary>
        private void FavoriteButtonPressed(object sender, EventArgs e) {
            int pointerID = -2;
            
            BoardGridClickEventArgs bgc = e as BoardGridClickEventArgs;
            if (bgc != null) {
                pointerID = bgc.PointerId;
            }       
            bool renewTool = true;

            FavoriteToolButton btn = sender as FavoriteToolButton;
            SelectFavoriteButton(btn, pointerID, checkOnly:false);


            if (this.Mode == FavoriteToolButton.DisplayMode.Standard) {
                if (btn.InkTool is FavoriteSpecialTool) {
                    FavoriteSpecialTool tool = btn.InkTool as FavoriteSpecialTool;
                    if (tool.SpecialTooType == FavoriteSpecialToolType.InkToText) {
                        ShowInkToText(btn);
                        renewTool = false;
                    } else {
                        ToolLaunchUtils.LaunchSpecialTool(this, tool.SpecialTooType, this._helper != null ? this._helper.GetSBSDKConnector() : null);
                    }
                    if (this.Mode == FavoriteToolButton.DisplayMode.Standard) {
                        btn.IsChecked = false;
                    }
                }
            }
            if (renewTool && _inkToTextPanel != null) {
                _inkToTextPanel.PanelHiding();
            }
        }

        /// <summary>
        /// The wheel's screen center is passed to the ink-to-text panel for placement; the radius
        /// output is not needed here. Relies on Panel_Loaded having created _inkToTextPanel.
        /// </summary>
        public void ShowInkToText(FrameworkElement attachElement) {
            ExtendedToolbarWindow toolbar = Window.GetWindow(this) as ExtendedToolbarWindow;
            if (toolbar != null) {
                double dummy;
                Point center = toolbar.GetWheelCenterPointScreen(out dummy);
                _inkToTextPanel.InkToTextSelected(attachElement, center);
            }
        }

        /// <summary>
        /// Makes btn the only checked favorite. With checkOnly false a plain press toggles: an
        /// unchecked button becomes checked, and pressing the checked one unchecks it. With
        /// checkOnly true it ends up checked either way. A special tool in Standard mode is simply
        /// checked so FavoriteButtonPressed can act on it. The tool change is sent only for an
        /// ordinary tool with XML and a real pointer id, stamped with that pointer as its source.
        /// In Edit mode the context menu is requested.
        /// </summary>
        private void SelectFavoriteButton(FavoriteToolButton btn, int pointerId, bool checkOnly = false) {
            this._lastClickedButtonIndex = btn.Index;

            if (btn.InkTool is FavoriteSpecialTool && this.Mode == FavoriteToolButton.DisplayMode.Standard && checkOnly == false) {
                btn.IsChecked = true;
            } else {
                
                foreach (FavoriteToolButton thisButton in _favorites) {
                    bool checkVal = (checkOnly == true) ? true : (btn.IsChecked == false); //this means that the button was NOT checked before, and will be when this logic operation finishes.

                    thisButton.IsChecked = (thisButton == btn) ? checkVal : false;
                }
            }

            if (btn != null && !string.IsNullOrWhiteSpace(btn.ToolChangeXML) && !(btn.InkTool is FavoriteSpecialTool) && pointerId != -2) {
                string toolChangeXML = ToolChangeXMLUtilities.SetToolMetaDataSource(btn.ToolChangeXML, pointerId, attributionName: null);
                SendToolChange(toolChangeXML);
            }

            if(this.Mode == FavoriteToolButton.DisplayMode.Edit) {
                ShowContextMenu(btn);
            }
        }

        public event ToolbarToolSelectedWithXMLHandler ToolChanged;

        /// <summary>
        /// Raises ToolChanged with a null sender and the XML string, if anyone is listening.
        /// </summary>
        protected void SendToolChange(String toolChangeXML) {
            if (ToolChanged != null) {
                ToolChanged(null, toolChangeXML);
            }
        } 

        /// <summary>
        /// A long press selects the button without toggling it off, then switches to Edit mode,
        /// where EnterEditMode opens the menu for that checked button.
        /// </summary>
        private void ButtonTouchAndHold(object sender, TouchAndHoldEventArgs e) {
            FavoriteToolButton btn = sender as FavoriteToolButton;
            SelectFavoriteButton(btn, -2, checkOnly:true);

            if(Mode != FavoriteToolButton.DisplayMode.Edit) {
                EnterEditMode();
            }

        }

        #endregion

        #region "Debug code"

        /// <summary>
        /// Picks one of the public static properties of Colors by reflection, using the given
        /// Random for the index, and returns its value.
        /// </summary>
        private Color PickRandomColor(Random rnd) {
            PropertyInfo[] properties = typeof(Colors).GetProperties();
            Color returnColor = Colors.Transparent;
            int randomPropertyIndex = 0;

            randomPropertyIndex = rnd.Next(properties.Length);
            returnColor = (Color)properties[randomPropertyIndex].GetValue(null, null);

            return returnColor;
        }

        #endregion

        #region "Mode Property"
        /// <summary>
        /// Mode defaults to Standard. Every change runs OnModePropertyChanged, which passes the new
        /// mode to each button and raises ModeChanged.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(FavoriteToolButton.DisplayMode), typeof(FavoritesListPanel), new UIPropertyMetadata(FavoriteToolButton.DisplayMode.Standard, OnModePropertyChanged));

        public event DependencyPropertyChangedEventHandler ModeChanged;

        public FavoriteToolButton.DisplayMode Mode {
            get { return (FavoriteToolButton.DisplayMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        static private void OnModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            (obj as FavoritesListPanel).OnModeChanged(args);
        }

        protected virtual void OnModeChanged(DependencyPropertyChangedEventArgs args) {
            foreach (FavoriteToolButton btn in _favorites) {
                btn.Mode = (FavoriteToolButton.DisplayMode)args.NewValue;
            }

            if (this.ModeChanged != null) {
                ModeChanged(this, args);
            }
        }
        #endregion

        #region "Edit mode UI changes"
        /// <summary>
        /// Toggles between Standard and Edit. IsChecked is reset so the edit button's look comes
        /// from the style chosen in Enter or ExitEditMode rather than from a latched check state.
        /// </summary>
        private void editButton_Click(object sender, RoutedEventArgs e) {
            if (Mode == FavoriteToolButton.DisplayMode.Standard) {
                EnterEditMode();
            } else {
                ExitEditMode();
            }
            this.editButton.IsChecked = false;
        }

        /// <summary>
        /// Hides the add button while editing and opens the context menu for the first checked
        /// favorite, if any. Without a checked one, a menu left open from before is closed.
        /// </summary>
        private void EnterEditMode() {
            Mode = FavoriteToolButton.DisplayMode.Edit;
            tbEdit.Text = StringConstants.STR_PROPERTIES_DONE;
            this.editButton.Style = this._editButtonStyleEdit;
            this.addButton.Visibility = Visibility.Hidden;
            bool hadSelectedTool = false;

            foreach (FavoriteToolButton thisButton in _favorites) {
                if (thisButton.IsChecked == true) {
                    hadSelectedTool = true;
                    ShowContextMenu(thisButton);
                    break;
                }
            }

            //if we already have a selected tool or special tool, the context window will be populated.
            //otherwise, close whatever context window was open before entering edit mode.
            if (!hadSelectedTool && this._contextWindow != null) {
                this._contextWindow.Close();
            }
        }

        /// <summary>
        /// Closes the menu, restores the Standard labels and shows the add button again. A drag
        /// still in progress is put back into the grid without saving its order, and the buttons
        /// are rebuilt from the manager, so any unsaved reorder is dropped. Reassigning CurrentTool
        /// to itself reapplies the highlight now that the mode is Standard.
        /// </summary>
        private void ExitEditMode() {
            if (this._contextWindow != null) {
                this._contextWindow.Close();
            }
            tbEdit.Text = StringConstants.STR_FAVORITE_PEN_PANEL_EDIT;
            this.editButton.Style = this._editButtonStyleNormal;
            Mode = FavoriteToolButton.DisplayMode.Standard;
            this.addButton.Visibility = Visibility.Visible;
            if (_dragButton != null) {
                this.dragLayer.Children.Remove(_dragButton);
                this.favoritesGrid.Children.Add(_dragButton);
                _dragButton.UpdateComponentSize(_dispUtils, _size);
                _dragButton = null;
                this.dragTarget.Visibility = System.Windows.Visibility.Hidden;
                LayoutFavorites(layoutOnly:false);
            }
            
            this.CurrentTool = _currentTool;
        }
        #endregion

        #region "Context Menu control"
        FavoritesContextMenuWindow _contextWindow;
        /// <summary>
        /// Queued on the dispatcher, so the menu is built after the current input handling finishes
        /// and reads the button's checked state as it stands then.
        /// </summary>
        private void ShowContextMenu(FavoriteToolButton btn) {
            Dispatcher.BeginInvoke(new Action<FavoriteToolButton>(ShowContextMenuInvk), btn);
        }

        /// <summary>
        /// Returns when the button is not shown in any presentation source, since it then has no
        /// screen position. The layout is updated before reading the screen point so the menu opens
        /// at the button's current spot. Any open menu is closed first. A new one opens only if the
        /// button is checked, so pressing the checked button again leaves no menu. Stamps and
        /// special tools get no customize-pen entry.
        /// </summary>
        private void ShowContextMenuInvk(FavoriteToolButton btn) {
            Point screenPos = new Point(0, 0);
            PresentationSource ps = PresentationSource.FromDependencyObject(btn);
            if (ps == null) {
                return;
            }

            UpdateLayout();
            screenPos = btn.PointToScreen(screenPos);

            if (this._contextWindow != null) {
                _contextWindow.Close();
            }

            if (btn.IsChecked == true) {
                bool showCustomizePenButton = !(btn.InkTool is StampInkTool) && !(btn.InkTool is FavoriteSpecialTool);
                this._contextWindow = new FavoritesContextMenuWindow(this._helper, new Rect(screenPos, new Size(btn.ActualWidth, btn.ActualHeight)), showCustomizePenButton);
                _contextWindow.Button = btn;

                _contextWindow.Owner = Window.GetWindow(this); //now there is a window with no owner, which is important for keyboard processing
                if (_contextWindow.Owner != null) {
                    // The menu closes when the toolbar window moves away from it.
                    _contextWindow.Owner.LocationChanged -= FavoritesListPanel_LocationChanged;
                    _contextWindow.Owner.LocationChanged += FavoritesListPanel_LocationChanged;
                }
                _contextWindow.UpdateComponentSize(_dispUtils, _size);
                _contextWindow.Closed += _contextWindow_Closed;
                _contextWindow.Show();
            }
        }

        /// <summary>
        /// The menu's chosen action runs only after it closes. Delete removes the favorite from the
        /// manager. Customize pen asks the host to open the pen panel in Editing mode for this
        /// button's Index. The field is then cleared so later code sees no open menu.
        /// </summary>
        void _contextWindow_Closed(object sender, EventArgs e) {
            if (this._contextWindow != null) {

                switch (_contextWindow.Action) {
                    case FavoritesContextMenuWindow.FavoritesContextAction.Delete:
                        DeleteFavorite(_contextWindow.Button);
                        break;
                    case FavoritesContextMenuWindow.FavoritesContextAction.CustomizePen:
                        if (this.NeedChangeToPropertiesPanel != null) {
                            this.NeedChangeToPropertiesPanel(PenSelectionPanel.PenSelectionDialogMode.Editing, FavoritePanelSelectionWindow.PanelSelectAction.PenPanel, _contextWindow.Button.Index);
                        }
                        break;
                }
                this._contextWindow = null;
            }
        }

        /// <summary>
        /// Removes by the button's Index, so that Index must still match the manager's list. The
        /// change reaches the grid through the FavoritesUpdated rebuild. The highlight index is
        /// reset because positions shift after a removal.
        /// </summary>
        private void DeleteFavorite(FavoriteToolButton btn) {
            if (btn != null) {
                FavoriteToolsManager.GetInstance().RemoveFavorite(btn.Index);
                //if this was the highlighted tool, remove the highlight
                this._lastClickedButtonIndex = -1;

                // Track 'delete content' event
                UTAPI.Event ev = new UTAPI.Event(UTEnum.Events.TOOLSET_SELECT_TOOL, Methods.TOOLSET_SELECT_TOOL);
                ev.push(Params.TOOLSET_TOOL_NAME, "Delete");                    
                ev.log();
            }
        }
        #endregion

        #region IToolbarItemPanel Members
        public event ChangeToPropertiesPanelHandler NeedChangeToPropertiesPanel;
        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;

        /// <summary>
        /// Ends Edit mode and closes every pop-up the panel owns. The panel selection window is
        /// closed with Action None so its Closed handler does not request a panel change.
        /// </summary>
        internal void PanelHiding() {
            ExitEditMode();
            if (this._panelSelectionContextWindow != null) {
                _panelSelectionContextWindow.Action = FavoritePanelSelectionWindow.PanelSelectAction.None;
                _panelSelectionContextWindow.Close();
            }

            // If InkToText Panel is showing, hide it
            if(_inkToTextPanel.IsPanelShowing()) { 
                _inkToTextPanel.PanelHiding();
            }

            if (this._contextWindow != null) {
                this._contextWindow.Close();
            }
        }

        /// <summary>
        /// Called for contacts anywhere on the window. The point is converted to this panel's
        /// coordinates, and a contact that misses every favorite button closes the Edit-mode menu,
        /// or, when none is open, hides the ink-to-text panel. The panel selection window is closed
        /// on every call, with Action None so no panel change follows.
        /// </summary>
        internal void WindowContactDown(Window w, int contactId, Point pt) {

            if (w != null) {
                Point translatePt = w.TranslatePoint(pt, this);

                IInputElement hitTest = this.InputHitTest(translatePt);
                DependencyObject dp = hitTest as DependencyObject;
                if (hitTest == null || (dp != null && XAMLHelpers.FindParent<FavoriteToolButton>(dp) == null)) {
                    //checking against null here is cutting out cases where we dont have an input element. (favorites with only 1 item), or when the user hans out over the empty space

                    //cancel "edit" mode if we are clicking outside the widget area
                    if( Mode == FavoriteToolButton.DisplayMode.Edit && _contextWindow != null) {
                        _contextWindow.Close();
                    } else {
                        if (_inkToTextPanel.IsPanelShowing()) {
                            _inkToTextPanel.PanelHiding();
                        }
                    }
                }
            }

            //similarly, if we're clicking outside the favorites panel, close the options window
            if (this._panelSelectionContextWindow != null) {
                _panelSelectionContextWindow.Action = FavoritePanelSelectionWindow.PanelSelectAction.None;
                _panelSelectionContextWindow.Close();
            }

        }

        /// <summary>
        /// A click is hit tested against both kinds of button. A favorite receives RaisePressed,
        /// which runs FavoriteButtonPressed with the same event args and so keeps the pointer id.
        /// The add button toggles the panel selection window.
        /// </summary>
        void favoritesGrid_Click(object sender, EventArgs e) {
            var args = e as BoardGridClickEventArgs;

            FavoriteToolButton fave = HitFavoriteButton(args.Location);
            if(fave != null) {
                fave.RaisePressed(e);
            }

            AddButton add = HitAddButton(args.Location);
            if (add != null) {
                ShowHidePanelSelectionWindow(add);
            }
            //find favorite button
            //send event
            //find add button
            //show menu
        }
        #endregion

        #region "Panel Selector  UI"
        FavoritePanelSelectionWindow _panelSelectionContextWindow;
        /// <summary>
        /// Toggles the window: when one is open it is closed with Action None, and otherwise a new
        /// one opens anchored to the add button's screen rectangle.
        /// </summary>
        private void ShowHidePanelSelectionWindow(AddButton btn) {
            Point screenPos = new Point(0, 0);
            screenPos = btn.PointToScreen(screenPos);

            if(this._panelSelectionContextWindow != null) {
                _panelSelectionContextWindow.Action = FavoritePanelSelectionWindow.PanelSelectAction.None;
                _panelSelectionContextWindow.Close();
            } else {
                _panelSelectionContextWindow = new FavoritePanelSelectionWindow(this._helper, new Rect(screenPos, new Size(btn.ActualWidth, btn.ActualHeight)));

                 _panelSelectionContextWindow.Owner = Window.GetWindow(this); //now there is a window with no owner, which is important for keyboard processing
                 _panelSelectionContextWindow.UpdateComponentSize(_dispUtils, _size);
                _panelSelectionContextWindow.Closed += _panelSelectionContextWindow_Closed;
                _panelSelectionContextWindow.Show();
            }
        }

        
        /// <summary>
        /// A chosen panel is opened in Creating mode with index -1, as no existing favorite is
        /// edited.
        /// </summary>
        void _panelSelectionContextWindow_Closed(object sender, EventArgs e) {
            if (this._panelSelectionContextWindow != null && this.NeedChangeToPropertiesPanel != null) {
                if (_panelSelectionContextWindow.Action != FavoritePanelSelectionWindow.PanelSelectAction.None) {
                    this.NeedChangeToPropertiesPanel(PenSelectionPanel.PenSelectionDialogMode.Creating, _panelSelectionContextWindow.Action, -1);
                }
                this._panelSelectionContextWindow = null;
            }
        }
        #endregion

        /// <summary>
        /// Long presses are hit tested like clicks, and only favorite buttons react.
        /// </summary>
        private void favoritesGrid_TouchAndHold(object sender, TouchAndHoldEventArgs e) {
            FavoriteToolButton btn = HitFavoriteButton(e.Location);
            if(btn != null) {
                ButtonTouchAndHold(btn, e);
            }
        }

        #region "Closing Windows due to loss of visibility" 
        /// <summary>
        /// When the panel becomes hidden, Edit mode is left, which also closes its menu and ends
        /// any drag.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {

            if ((bool)e.NewValue == false) {
                if (Mode == FavoriteToolButton.DisplayMode.Edit) {
                    ExitEditMode();
                }
            }
        }

        /// <summary>
        /// The menu is placed at a fixed screen point, so it is closed when the owning window moves
        /// instead of being left behind.
        /// </summary>
        private void FavoritesListPanel_LocationChanged(object sender, EventArgs e) {
            if (this._contextWindow != null) {
                this._contextWindow.Close();
            }
        }

        #endregion

        #region IToolbarItemPanel Members

        /// <summary>
        /// Wheel toggling needs no action here, since UpdateComponentSize handles the resizing.
        /// </summary>
        public void WheelToggle() {
            //no need to respond. updateComponentSize does this control's dirty work
        }

        #endregion
    }
}

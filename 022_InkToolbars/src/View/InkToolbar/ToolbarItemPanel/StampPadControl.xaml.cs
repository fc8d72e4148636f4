/*
 * Builds a stamp picker panel with two grids: a fixed grid of standard stamps, and a grid of
 * custom stamps that is rebuilt from the CustomStampsManager singleton whenever that manager
 * raises its update event. Clicking a stamp raises ToolChanged with the stamp's XML, tagged with
 * the last pointer id reported by a button. Touch-and-hold on a custom stamp opens a context menu
 * window, and its Delete action removes that stamp through the manager. The add button opens a
 * multi-select image dialog and imports the chosen files on a worker task. Sizing comes from
 * DisplayUtils resources for the current ToolbarSize, and DisplayMode switches between the
 * selecting and favorite-creating layouts; a lock object guards the custom grid between rebuilds
 * and the loops over it.
 */
namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    using InkToolbars.Model.Stamps;
    using InkToolbars.View.BoardAwareControls;
    using InkToolbars.View.InkToolbar.Components;
    using InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel;
    using Microsoft.Win32;
    using DraveZo;
    using SMARTInkWindowTracker;
    using RalsaTra;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
using InkToolbars.Events;

    /// <summary>
    /// Interaction logic for StampPadControl.xaml
    /// </summary>
    public partial class StampPadControl : UserControl, IToolbarItemPanel, ISizingComponent, IPopoutPanel
    {
        /// <summary>
        /// Raised by PanelHiding, always with Cancel, and by btnCloseAction_Click, whose action
        /// depends on whether a stamp was highlighted.
        /// </summary>
        public event PenSelectionDialogClosedHandler PanelCloseButtonClicked;
        /// <summary>
        /// Every raise in this class passes null as the sender and a tool XML string as the
        /// payload.
        /// </summary>
        public event ToolbarToolSelectedWithXMLHandler ToolChanged;
        /// <summary>
        /// Raised only when a custom-grid rebuild changes the number of buttons, so the hosting
        /// window can resize to the new content.
        /// </summary>
        internal event ToolbarWindowResizingHandler NeedPopoutWindowResized;

        /// <summary>
        /// With 5 columns, standard stamps fill rows 1 to 4 and custom stamps fill rows 0 to 3, so
        /// each grid shows at most 20 buttons. Any stamps beyond that are skipped without notice.
        /// </summary>
        private const int MaxStampColumns = 5;        
        private const int MaxCustomStampRows = 4;
        private const int MaxStandardStampRows = 4;

        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        private IOverlayHelper _helper;

        private List<StampButton> _standardStampButtons = new List<StampButton>();
        /// <summary>
        /// True while the file dialog is open or files are being imported; it keeps the add button
        /// disabled if a resize pass runs in that time.
        /// </summary>
        private bool _loadingStamps = false;
        /// <summary>
        /// Serialises access to the custom grid's children and to _currentTool across
        /// SetCurrentTool, the sizing pass and UpdateCustomStamps.
        /// </summary>
        private object _loadingLockObject = new object();

        private StampContextMenuWindow _contextWindow;

        /// <summary>
        /// Non-null only while the dialog is open or its files are being imported; PanelHiding uses
        /// this to decide whether to send Escape to dismiss it.
        /// </summary>
        private OpenFileDialog _fileOpenDlg;
        private InkTool _currentTool;
        private bool _isFavoriteStampMode;
        public bool IsFavoriteStampMode
        {
            get
            {
                return _isFavoriteStampMode;
            }
            // Besides showing the close button, this flag blocks the touch-and-hold menu and picks
            // the title used on the next sizing pass.
            set
            {
                _isFavoriteStampMode = value;

                closeButton.Visibility = _isFavoriteStampMode ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Records whether a stamp is checked or was just clicked; btnCloseAction_Click turns it
        /// into the close action and then resets it.
        /// </summary>
        private bool _bBtnHighlighted;

        /// <summary>
        /// Last pointer id reported by any stamp button; btn_Click reads whatever value was stored
        /// last.
        /// </summary>
        private int _pointerId;

        public StampPadControl()
        {
            CustomStampsManager.GetInstance().CustomStampsUpdated += new EventHandler(csm_CustomStampsUpdated);

            this.InitializeComponent();

            // Both builders call UpdateComponentSizeInternal, which returns early until
            // UpdateComponentSize has supplied DisplayUtils. _currentTool is still null at this
            // point, so CheckOnMatch receives null.
            this.UpdateStandardStamps();

            this.UpdateCustomStamps();
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {        
            this.PanelHiding();
        }

        /// <summary>
        /// Checks every button in both grids whose stamp matches the tool. _bBtnHighlighted ends up
        /// true if any button is left checked. The custom grid is walked under the lock because
        /// UpdateCustomStamps clears and refills it.
        /// </summary>
        public void SetCurrentTool(InkTool tool)
        {
            lock (_loadingLockObject)
            {
                this._currentTool = tool;
                _bBtnHighlighted = false;
                foreach (StampButton b in this.customStampsGrid.Children)
                {
                    b.CheckOnMatch(tool);
                    if (b.IsChecked != null && b.IsChecked.Value == true)
                    {
                        _bBtnHighlighted = true;
                    }
                }
            }

            foreach (StampButton b in this._standardStampButtons)
            {
                b.CheckOnMatch(tool);
                if (b.IsChecked != null && b.IsChecked.Value == true)
                {
                    _bBtnHighlighted = true;
                }
            }
        }

        public void SetHelper(IOverlayHelper helper)
        {
            _helper = helper;
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // The layout is redone only on the first call or when the toolbar size changes; a
            // different DisplayUtils with the same size is ignored after the first call.
            if (this._dispUtils == null || this._size != size)
            {
                this._dispUtils = dispUtils;
                this._size = size;

                UpdateComponentSizeInternal();
            }
        }

        private void UpdateComponentSizeInternal()
        {
            if (this._dispUtils == null)
            {
                return;
            }

            // Left, right and top margins use this value, and the bottom margin uses twice it; for
            // example, 8 gives a bottom margin of 16.
            double marginSize = (double)this._dispUtils.GetResource(_size, "pensPanelMarginSize");
            marginLeft.Width = new GridLength(marginSize);
            marginRight.Width = marginLeft.Width;
            marginTop.Height = marginLeft.Width;
            marginBottom.Height = new GridLength(marginSize * 2);

            Double imageSize = (Double)_dispUtils.GetResource(_size, "doublePushPinImageSize");

            this.closeButton.Style = (Style)this._dispUtils.GetResource(_size, "XButtonStyle");
            this.closeButton.FontFamily = new FontFamily("Segoe UI Symbol, Wingdings 2");
            this.closeButton.FontSize = (Double)this._dispUtils.GetResource(_size, "pensPanelCloseButtonFontSize");

            this.closeButton.Width = imageSize;
            this.closeButton.Height = imageSize;

            this.btnCloseAction.Style = (Style)this._dispUtils.GetResource(_size, "ActivatedButtonStylePrimaryBlue");
            this.btnCloseAction.Margin = new Thickness(0, marginSize, 0, marginSize);
            this.btnCloseAction.VerticalAlignment = VerticalAlignment.Center;
            this.tbCloseAction.Style = (Style)this._dispUtils.GetResource(_size, "FavoriteBaseEditStyle");


            this.stampPadTitle.Style = (Style)this._dispUtils.GetResource(_size, "PenSelectionStyle");
            this.stampPadTitle.Text = this.IsFavoriteStampMode ?
                StringConstants.STR_FAVORITE_STAMP_PANEL_ADD_TITLE :
                StringConstants.STR_STAMP_PANEL;
            this.stampPadTitle.Margin = (Thickness)this._dispUtils.GetResource(_size, "pensPanelTitleMargin");

            this.StandandStampsTitle.Style = (Style)this._dispUtils.GetResource(_size, "StampSubTitleStyle");
            this.StandandStampsTitle.Text = StringConstants.STR_STANDARD_STAMPS;

            this.myStampsTitle.Style = (Style)this._dispUtils.GetResource(_size, "StampSubTitleStyle");
            // With three custom buttons, the title reads "[3 / N]", where N is
            // CustomStampsManager.MaxStamps.
            this.myStampsTitle.Text = String.Format("{0}  [{1} / {2}]",
                StringConstants.STR_MY_STAMPS,
                customStampsGrid.Children.Count,
                (int)CustomStampsManager.MaxStamps);

            //If no count now, collapse this control.
            if (customStampsGrid.Children.Count == 0)
            {
                myStampsTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                myStampsTitle.Visibility = Visibility.Visible;
            }

            // The add button is enabled only while the custom grid is below the maximum and no
            // import is running.
            this.addButton.IsEnabled = customStampsGrid.Children.Count < CustomStampsManager.MaxStamps && _loadingStamps == false;
            addButton.UpdateComponentSize(_dispUtils, _size);

            //Resize stamp buttons
            foreach ( var item in standardStampGrid.Children)
            {
                StampButton b = item as StampButton;
                if (b != null)
                {
                    b.UpdateComponentSize(_dispUtils, _size);
                }
            }

            // C# lock is re-entrant on the same thread, so this also works when called from
            // UpdateCustomStamps, which already holds the lock.
            lock (_loadingLockObject)
            {
                foreach (var item in customStampsGrid.Children)
                {
                    StampButton b = item as StampButton;
                    if (b != null)
                    {
                        b.UpdateComponentSize(_dispUtils, _size);
                    }
                }
            }
        }

        /* IToolbarItemPanel Implementation */
        #region IToolbarItemPanel

        public AttachmentPointDirection AttachmentPointDirection
        {
            get
            {
                // The panel always attaches at the bottom; assignments to this property are
                // ignored.
                return AttachmentPointDirection.Bottom;
            }
            set
            {
                // No-op
            }
        }

        public double AttachmentPointOffset
        {
            get
            {
                // Before the control is loaded, ActualWidth is 0, so a fixed offset of 30 is
                // returned instead of half the width.
                if (this.IsLoaded)
                {
                    return this.ActualWidth / 2;
                }
                else
                {
                    return 30; 
                }
            }
            set
            {
                // No-op
            }
        }

        public void Showing()
        {
        }

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }

        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Forces a measure and arrange pass so ActualWidth and ActualHeight reflect the
            // current grids; the arguments are not used.
            this.UpdateLayout();

            double width = this.ActualWidth;
            double height = this.ActualHeight;

            return new Size(width, height);
        }

        public void WheelToggle()
        {
        }

        #endregion

        /* Events */

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Radio-style behaviour: the sender is checked and every other BoardToggleButton in
            // the standard grid is unchecked.
            foreach (UIElement ctrl in standardStampGrid.Children)
            {
                if (ctrl is BoardToggleButton)
                {
                    if (ctrl == sender)
                    {
                        (ctrl as BoardToggleButton).IsChecked = true;
                    }
                    else
                    {
                        (ctrl as BoardToggleButton).IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests the click location inside outerGrid and goes on only when it lands on the add
        /// button or one of its descendants.
        /// </summary>
        private async void BoardGrid_Click(object sender, EventArgs e)
        {
            BoardGridClickEventArgs args = e as BoardGridClickEventArgs;
            if (args != null)
            {
                if (addButton.IsEnabled)
                {
                    IInputElement element = outerGrid.InputHitTest(args.Location);
                    if (element != null)
                    {
                        AddButton button = element as AddButton;
                        if (button != null || XAMLHelpers.FindParent<AddButton>(element as DependencyObject) != null)
                        {
                            // These are set before the modal dialog opens, so a resize during the
                            // dialog or the import keeps the add button disabled.
                            _loadingStamps = true;
                            addButton.IsEnabled = false;

                            //Open file
                            _fileOpenDlg = new OpenFileDialog();
                            _fileOpenDlg.Filter = "All Image Files|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff";
                            _fileOpenDlg.Multiselect = true;
                            bool? result = _fileOpenDlg.ShowDialog(Window.GetWindow(this));
                            if (result == true)
                            {
                                // Files are imported on a thread-pool thread. The await resumes on
                                // the UI thread, so the flag reset and the re-enable run only
                                // after every file has been processed.
                                await Task.Run(() =>
                                {
                                    foreach (string filename in _fileOpenDlg.FileNames)
                                    {
                                        //Add each stamp
                                        AddCustomStamp(filename);
                                    }
                                });
                            }
                            // Clearing the dialog reference tells PanelHiding that no dialog needs
                            // dismissing.
                            _fileOpenDlg = null;

                            _loadingStamps = false;
                            addButton.IsEnabled = customStampsGrid.Children.Count < CustomStampsManager.MaxStamps;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the import worker thread, so ToolChanged subscribers are invoked from that
        /// thread. A null result from FromFilePath skips the file; otherwise the stamp is stored
        /// and announced, so the last imported file becomes the active tool.
        /// </summary>
        private void AddCustomStamp(string filename)
        {
            StampInkTool stamp = StampInkTool.FromFilePath(filename);
            if (stamp != null)
            {
                CustomStampsManager.GetInstance().AddStamp(stamp);

                if (this.ToolChanged != null)
                {
                    this.ToolChanged(null, stamp.ToXML());
                }
            }
        }

        private void csm_CustomStampsUpdated(object sender, EventArgs e)
        {
            // BeginInvoke queues the rebuild on this control's dispatcher, so it runs on the UI
            // thread whatever thread raises the event.
            Dispatcher.BeginInvoke(new Action(UpdateCustomStamps));
        }

        /// <summary>
        /// Trace: row starts at 1 and col at 0. After five stamps col is 5, so the sixth stamp goes
        /// to row 2, col 0. The 21st stamp reaches row 5 and is skipped. Because col no longer
        /// advances, every later stamp is skipped as well.
        /// </summary>
        private void UpdateStandardStamps()
        {
            int maxRow = MaxStandardStampRows;
            int col = 0;
            int row = 1;

            foreach (StampInkTool stamp in StandardStampData.DefaultStamps)
            {
                if (col >= MaxStampColumns)
                {
                    row++;
                    col = 0;
                }

                if (row <= maxRow)
                {
                    StampButton btn = new StampButton();
                    btn.Stamp = stamp;
                    btn.Click += new RoutedEventHandler(btn_Click);
                    btn.PointerIDReceived += Btn_PointerIDReceived;
                    Grid.SetRow(btn, row);
                    Grid.SetColumn(btn, col);
                    this.standardStampGrid.Children.Add(btn);

                    _standardStampButtons.Add(btn);

                    // At construction time _currentTool is null.
                    btn.CheckOnMatch(this._currentTool);

                    col++;
                }
            }

            this.UpdateComponentSizeInternal();
        }

        private void UpdateCustomStamps()
        {
            // Captured before the grid is cleared so that a change in button count can trigger a
            // resize request.
            int countBefore = this.customStampsGrid.Children.Count;

            CustomStampsManager csm = CustomStampsManager.GetInstance();

            lock (_loadingLockObject)
            {
                // The grid is rebuilt from scratch on every call; the old buttons and their
                // handlers are dropped.
                customStampsGrid.Children.Clear();
                int maxRow = MaxCustomStampRows;
                int col = 0;
                int row = 0;
                int index = 0;

                foreach (StampInkTool stamp in csm.GetCustomStamps())
                {
                    if (col >= MaxStampColumns)
                    {
                        row++;
                        col = 0;
                    }

                    if (row < maxRow)
                    {
                        StampButton btn = new StampButton();
                        // Only the first 20 stamps get buttons, so Index equals each stamp's
                        // position in GetCustomStamps. RemoveStamp relies on that position.
                        btn.Index = index;
                        btn.Stamp = stamp;
                        btn.Click += new RoutedEventHandler(btn_Click);
                        btn.PointerIDReceived += Btn_PointerIDReceived;
                        // Only custom stamps get touch-and-hold, since the context menu exists to
                        // delete them.
                        btn.TouchAndHold += new TouchAndHoldEventHandler(btn_TouchAndHold);
                        Grid.SetRow(btn, row);
                        Grid.SetColumn(btn, col);
                        this.customStampsGrid.Children.Add(btn);

                        btn.CheckOnMatch(this._currentTool);

                        col++;
                        index++;
                    }
                }
                this.UpdateComponentSizeInternal();
            }

            if(countBefore != customStampsGrid.Children.Count)
            {
                if(NeedPopoutWindowResized != null)
                {
                    var e = new ToolbarWindowResizingEventArgs(true, false);
                    NeedPopoutWindowResized(this, e);
                }
            }
        }

        private void Btn_PointerIDReceived(int pointerId)
        {
            _pointerId = pointerId;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            StampButton btn = sender as StampButton;
            if (this.ToolChanged != null && btn != null && btn.Stamp != null)
            {
                string xml = btn.Stamp.ToXML();
                // Embeds the last reported pointer id into the tool XML before it is raised.
                xml = ToolManagerHelper.SetPointerId(xml, _pointerId);
                this.ToolChanged(null, xml);

                bool isOutOfTray = InkToolbars.Utilities.CheckPenOutOfTray(_pointerId);
                bool isPen = InkToolbars.Utilities.CheckPointerIDRepresentPen(_helper, _pointerId);

                // Because && binds tighter than ||, the tool is marked locally when the pen is not
                // out of the tray and the id is positive, or when the pointer is not a pen.
                if (!isOutOfTray && _pointerId > 0 || !isPen)
                {
                    InkTool tool = InkTool.FromXML(xml);
                    SetCurrentTool(tool);
                }
            }

            // Set even when there is no subscriber or no stamp, so a click alone counts as a
            // highlight for btnCloseAction_Click.
            _bBtnHighlighted = true;
        }

        private void btn_TouchAndHold(object sender, TouchAndHoldEventArgs e)
        {
            // In favorite mode, stamps cannot be deleted through the menu.
            if (!IsFavoriteStampMode)
            {
                StampButton target = sender as StampButton;

                // BeginInvoke defers the menu until the current touch event has finished.
                Dispatcher.BeginInvoke(new Action<StampButton>(ShowContextMenu), target);
            }
        }

        /// <summary>
        /// Converts the button's top-left corner to screen coordinates by translating it to the
        /// window and adding the window's Left and Top. For example, (40,100) in a window at
        /// (200,300) gives (240,400). The menu area uses 90% of the button height.
        /// </summary>
        private void ShowContextMenu(StampButton target)
        {
            Point p = new Point(0, 0);
            //If target not available, return.
            if (PresentationSource.FromDependencyObject(target) == null)
            {
                return;
            }

            this.UpdateLayout();
            Window w = Window.GetWindow(this);
            p = target.TranslatePoint(p, w);
            p.Offset(w.Left, w.Top);                        

            // Only one context window exists at a time; any earlier one is closed first.
            if (_contextWindow != null)
            {
                _contextWindow.Close();
            }

            _contextWindow = new StampContextMenuWindow(_helper, new Rect(p, new Size(target.ActualWidth, target.ActualHeight * 0.9)));
            _contextWindow.Button = target;
            _contextWindow.Owner = w;
            _contextWindow.Closed += new EventHandler(_contextWindow_Closed);
            _contextWindow.UpdateComponentSize(_dispUtils, _size);
            _contextWindow.Show();
        }

        private void _contextWindow_Closed(object sender, EventArgs e)
        {
            // Acts only when Delete was chosen; Button is the target that ShowContextMenu stored.
            if (this._contextWindow != null && this._contextWindow.Action == StampContextMenuWindow.StampContextAction.Delete)
            {
                StampButton btn = this._contextWindow.Button as StampButton;
                if (btn != null)
                {
                    //Determine if stamp was checked
                    bool? isChecked = btn.IsChecked;

                    CustomStampsManager.GetInstance().RemoveStamp(btn.Index);

                    if(isChecked.Value)
                    {
                        // If the deleted stamp was the active tool, another stamp is selected in
                        // its place.
                        SelectNewStamp();
                    }
                }
            }
        }

        /// <summary>
        /// Falls back first to the last custom stamp, then to the last standard stamp. Nothing is
        /// raised if both are null or if no handler is attached.
        /// </summary>
        public void SelectNewStamp()
        {
            //Create new tool based on latest data.
            StampInkTool tool = CustomStampsManager.GetInstance().GetLastCustomStamp();

            if (tool == null)
            {
                //We've deleted all custom stamps..get latest standard stamp
                tool = StandardStampData.GetLastStandardStamp();
            }

            if (tool != null && ToolChanged != null)
            {
                this.ToolChanged(null, tool.ToXML());
            }
        }

        /// <summary>
        /// Dismisses an open file dialog with a synthesized Escape, closes any context menu, and
        /// always reports Cancel.
        /// </summary>
        public void PanelHiding()
        {
            if (_fileOpenDlg != null)
            {
                SendInputUtils.DoSendEscape();
            }
            if (_contextWindow != null)
            {
                _contextWindow.Close();
            }
            if (this.PanelCloseButtonClicked != null)
            {
                PenSelectionDialogClosedEventArgs args = new PenSelectionDialogClosedEventArgs(PenSelectionDialogCloseAction.Cancel);
                this.PanelCloseButtonClicked(this, args);
            }
        }

        public void AddingAsChild(ToolbarConsumer consumer)
        {
            // Any contact-down on the consumer hides this panel. RemovingAsChild unsubscribes so
            // that a detached panel no longer reacts.
            consumer.MonitorContactDown += consumer_MonitorContactDown;
        }

        public void RemovingAsChild(ToolbarConsumer consumer)
        {
            consumer.MonitorContactDown -= consumer_MonitorContactDown;
        }

        void consumer_MonitorContactDown(System.Windows.Window w, int contactId, Point pt, System.Windows.Size size)
        {
            PanelHiding();
        }

        #region IPopoutPanel

        /// <summary>
        /// Defaults to Selecting; every change is routed through OnDisplayModePropertyChanged to
        /// the instance handler.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(PenSelectionDialogMode), typeof(StampPadControl),
                                        new UIPropertyMetadata(PenSelectionDialogMode.Selecting, OnDisplayModePropertyChanged));

        public event DependencyPropertyChangedEventHandler DisplayModeChanged;
        public PenSelectionDialogMode DisplayMode
        {
            get
            {
                return (PenSelectionDialogMode)this.GetValue(DisplayModeProperty);
            }
            set
            {
                this.SetValue(DisplayModeProperty, value);
            }
        }

        private static void OnDisplayModePropertyChanged(DependencyObject obj,
                                                    DependencyPropertyChangedEventArgs args)
        {
            (obj as StampPadControl).OnDisplayModeChanged(args);
        }

        protected virtual void OnDisplayModeChanged(DependencyPropertyChangedEventArgs args)
        {
            if (DisplayModeChanged != null)
            {
                DisplayModeChanged(this, args);
            }

            // Creating hides the add button and shows the close and action buttons; Selecting
            // reverses this. Editing leaves the visibility unchanged.
            switch ((PenSelectionDialogMode)args.NewValue)
            {
                case PenSelectionDialogMode.Creating:
                    this.addButton.Visibility = Visibility.Collapsed;
                    this.closeButton.Visibility = Visibility.Visible;
                    this.btnCloseAction.Visibility = Visibility.Visible;
                    this.tbCloseAction.Text = StringConstants.STR_FAVORITE_PEN_PANEL_ADD_BUTTON;
                    break;
                case PenSelectionDialogMode.Selecting:
                    this.addButton.Visibility = Visibility.Visible;
                    this.closeButton.Visibility = Visibility.Hidden;
                    this.btnCloseAction.Visibility = Visibility.Collapsed;
                    break;
                case PenSelectionDialogMode.Editing:
                    break;
            }
        }

        #endregion

        private void btnCloseAction_Click(object sender, RoutedEventArgs e)
        {
            if (this.PanelCloseButtonClicked != null)
            {
                var Action = PenSelectionDialogCloseAction.Cancel;

                // Highlighted in Creating mode gives add-as-favorite; highlighted in any other
                // mode gives edit-favorite; otherwise the action is Cancel. The flag is then
                // cleared, so the next round starts unhighlighted.
                if (this._bBtnHighlighted) {
                    Action = (DisplayMode == PenSelectionDialogMode.Creating) ?
                        PenSelectionDialogCloseAction.AddMarkerOrStampAsFavorite :
                        PenSelectionDialogCloseAction.EditMarkerOrStampFavorite;
                } else {
                    Action = PenSelectionDialogCloseAction.Cancel;
                }
                _bBtnHighlighted = false;

                PenSelectionDialogClosedEventArgs args = new PenSelectionDialogClosedEventArgs(Action);
                this.PanelCloseButtonClicked(this, args);
            }
        }
    }
}

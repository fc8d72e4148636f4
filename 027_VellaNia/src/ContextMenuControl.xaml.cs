using VellaNia.Events;
using System.Windows;
using System.Windows.Controls;
using DraveZo;
using System.Windows.Media;

namespace VellaNia
{    
    public partial class ContextMenuControl : UserControl
    {
        #region public definitions
        public IContextMenuHandlerSource ContextMenuHandlerSource { get; set; }
        internal event ExecuteCommandHandler ExecuteCommand;

        private double _displayDPI = 1;
        #endregion    

        #region variables
        Point ptConvertToTextMenuClick = new Point(0, 0);
        #endregion

        public ContextMenuControl(IContextMenuHandlerSource contextMenuHandlerSource, double displayDPI)
        {
            ContextMenuHandlerSource = contextMenuHandlerSource;
            _displayDPI = displayDPI;
            // Display factor over the system factor (1.0 = 96 DPI), e.g. 1.5 / 1.0 on a 144 DPI display
            // of a 96 DPI system, so the menu grows with the display.
            double scale = displayDPI / DPIUtils.DPIX;

            InitializeComponent();            

            LeftClickMenu.LayoutTransform = new ScaleTransform(scale, scale); 
            TranslateContents();

            // The control subscribes to its own event, so each menu click is passed on to the host
            // through _contextMenu_ExecuteCommand.
            ExecuteCommand += new ExecuteCommandHandler(_contextMenu_ExecuteCommand);
        }

        private void TranslateContents()
        {
            LocalizationUtils localeUtils = LocalizationUtils.GetInstance();
            // Other locales keep the inherited font.
            switch (localeUtils.GetLocale())
            {
                case LocalizationUtils.STR_CHINESE_TRADITIONAL_CODE:
                    this.FontFamily = new System.Windows.Media.FontFamily("MingLiu");
                    break;
                case LocalizationUtils.STR_CHINESE_SIMPLIFIED_CODE:
                    this.FontFamily = new System.Windows.Media.FontFamily("SimSun");
                    break;
                case LocalizationUtils.STR_JAPANESE_CODE:
                    this.FontFamily = new System.Windows.Media.FontFamily("MS Gothic");
                    break;
                case LocalizationUtils.STR_KOREAN_CODE:
                    this.FontFamily = new System.Windows.Media.FontFamily("Gulim");
                    break;
            }

            CopyMenuItem.Header = StringConstants.STR_COPY;
            CutMenuItem.Header = StringConstants.STR_CUT;
            DeleteMenuItem.Header = StringConstants.STR_DELETE;
            ConvertToTextMenuItem.Header = StringConstants.STR_CONVERT_TO_TEXT; 
            SelectAllMenuItem.Header = StringConstants.STR_SELECTALL;
            DeselectAllMenuItem.Header = StringConstants.STR_DESELECTALL;
            MarqueeSelectMenuItem.Header = StringConstants.STR_CONTEXT_SELECTMULTIPLE;

            if (localeUtils.CheckLangRtoL())
            {
                LeftClickMenu.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                LeftClickMenu.FlowDirection = FlowDirection.LeftToRight;
            }

            // Forces layout so the new headers, font and direction are measured before the first
            // open.
            this.UpdateLayout();
        }

        internal void Button_Click(object sender, RoutedEventArgs e)
        {
            if (LeftClickMenu.IsVisible)
            {
                DismissContextMenu();
            }
            else
            {
                ShowContextMenu();
            }
        }

        internal void ShowContextMenu()
        {
            // Without a host, every item keeps whatever visibility and enabled state it had last
            // time.
            if (ContextMenuHandlerSource != null)
            {
                foreach (var item in LeftClickMenu.Items)
                {
                    if (item is MenuItem)
                    {
                        MenuItem menuItem = item as MenuItem;
                        // The Tag holds the command name sent to the host; an item without a
                        // string Tag passes null for both questions.
                        menuItem.Visibility = ContextMenuHandlerSource.IsCommandVisible(menuItem.Tag as string) ? Visibility.Visible : Visibility.Collapsed;
                        if (item is Separator)
                        {
                            // Separators cannot be disabled, so set it to be always enabled
                            menuItem.IsEnabled = true;
                        }
                        else
                        {
                            menuItem.IsEnabled = ContextMenuHandlerSource.CanExecuteCommand(menuItem.Tag as string);
                        }
                    }
                }
            }

            DisplayContextMenu();
        }

        private void DismissContextMenu()
        {
            LeftClickMenu.IsOpen = false;
        }

        private void DisplayContextMenu()
        {
            // The first open is what gives the menu a measured size; until then ActualWidth is
            // zero and the host would get an empty size to place it with.
            if (LeftClickMenu.ActualWidth == 0.0)
            {
                LeftClickMenu.IsOpen = true;
            }

            Point leftClickMenuPosition = contextMenuBtn.PointToScreen(new Point(0, this.Height));
            if (ContextMenuHandlerSource != null)
            {
                bool fromLeft = false;
                // Screen position comes from PointToScreen, but width and height are layout sizes,
                // so they are multiplied by the display scale to match it.
                Rect rBtn = new Rect(contextMenuBtn.PointToScreen(new Point(0,0)), new Size(contextMenuBtn.ActualWidth*_displayDPI, contextMenuBtn.ActualHeight*_displayDPI));
                Size controlSize = new Size(LeftClickMenu.ActualWidth*_displayDPI, LeftClickMenu.ActualHeight*_displayDPI);
                // The host picks the top-left corner from the button rectangle and the menu size;
                // fromLeft is returned but not used here.
                leftClickMenuPosition = ContextMenuHandlerSource.GetTopLeftPosition(rBtn, controlSize, out fromLeft);
            }            

            LeftClickMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            // A host-supplied position is used unchanged, while the fallback screen point is
            // divided by DPIUtils.DPIX; Absolute placement reads these offsets as coordinates
            // relative to the screen.
            LeftClickMenu.HorizontalOffset = (ContextMenuHandlerSource != null) ? leftClickMenuPosition.X : leftClickMenuPosition.X / DPIUtils.DPIX;
            LeftClickMenu.VerticalOffset = (ContextMenuHandlerSource != null) ? leftClickMenuPosition.Y : leftClickMenuPosition.Y / DPIUtils.DPIY;            
            LeftClickMenu.IsOpen = true;
        }

        private void _contextMenu_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            if (ContextMenuHandlerSource != null)
            {
                ContextMenuHandlerSource.ExecuteCommand(e.Command);
            }
        }

        #region public functions
        internal Point GetInsertAsTextMenuItemClickPosition()
        {
            return ptConvertToTextMenuClick;
        }

        /// <summary>
        /// Called with a screen point for each mouse press anywhere, which lets the menu close on
        /// outside clicks.
        /// </summary>
        internal void GlobalMouseDown(Point pt)
        {
            if (LeftClickMenu.IsVisible)
            {
                Point mousePoint = LeftClickMenu.PointFromScreen(pt);
                if (LeftClickMenu.InputHitTest(mousePoint) == null)
                {
                    // Dismiss only when the press lands outside both the open menu and this
                    // control; a press on the button is left to Button_Click, which toggles the
                    // menu.
                    if (this.InputHitTest(this.PointFromScreen(pt)) == null)
                    {
                        DismissContextMenu();
                    }
                }
                else if (ConvertToTextMenuItem.InputHitTest(ConvertToTextMenuItem.PointFromScreen(pt)) != null)
                {
                    // Remembers the screen point of a press on Convert to Text, so the caller can
                    // use it where the converted text goes.
                    ptConvertToTextMenuClick = new Point(pt.X, pt.Y);
                }
            }
        }

        /// <summary>
        /// True only when the menu is open and the screen point hits part of it.
        /// </summary>
        internal bool ContextMenuHitTest(Point pt)
        {
           if (LeftClickMenu.IsVisible)
            {
               Point p = LeftClickMenu.PointFromScreen(pt);
               if (LeftClickMenu.InputHitTest(p) != null)
               {
                   return true;
               }
            }

           return false;
        }
        #endregion

        #region Click event for pop up context menu
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem)
            {
                if (ExecuteCommand != null)
                {
                    // Pass the tag value which is a command.
                    ExecuteCommand(this, new ExecuteCommandEventArgs((sender as MenuItem).Tag as string));
                }
            }  

            // The menu closes after every click, even when nothing handles the command.
            DismissContextMenu();
        }
        #endregion
    }
}

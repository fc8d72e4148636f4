using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using libAttachments2;
using Microsoft.Win32;
using Point = System.Windows.Point;
using SystemColors = System.Windows.SystemColors;

namespace libAttachments2
{
    public class libAttachments2View : UserControl, IComponentConnector, IStyleConnector
    {
        private libAttachments2ViewModel m_viewModel;
        internal const double WINDOWS_DIP_DPI = 96.0;
        private const int WS_VISIBLE = 268435456;
        private const int WS_CHILD = 1073741824;
        private const double LIST_VIEW_NAME_COLUM_WIDTH = 0.7;
        private const double LIST_VIEW_SIZE_COLUM_WIDTH = 0.3;
        private const int LIST_VIEW_BOTTOM_MARGIN = 80;
        private const double LIST_VIEW_NAME_COLUM_MINWIDTH = 70.0;
        private const double LIST_VIEW_SIZE_COLUM_MINWIDTH = 30.0;
        private const double LIST_VIEW_NAME_COLUM_MAXWIDTH = 700.0;
        private const double LIST_VIEW_SIZE_COLUM_MAXWIDTH = 300.0;
        private Point? _dragStartPoint;
        private bool _isDragInProgress;
        private readonly List<ListItem> _multipleSelectedItems;
        private readonly bool _isReadonly;
        internal libAttachments2View libAttachments2Tab;
        internal ListView listView;
        internal GridViewColumn ColumnFilename;
        internal GridViewColumn ColumnFilesize;
        internal Button InsertButton;
        private bool _contentLoaded;

        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto)]
        public static extern long StrFormatByteSize(long fileSize, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, int bufferSize
            );

        public bool IsReadOnly
        {
            get => _isReadonly;
            set
            {
            }
        }

        public libAttachments2View(bool isReadonly = false)
        {
            InitializeComponent();
            _isDragInProgress = false;
            _multipleSelectedItems = new List<ListItem>();
            _isReadonly = isReadonly;
            m_viewModel = new libAttachments2ViewModel(this);
            DataContext = m_viewModel;

            if (isReadonly)
            {
                InsertButton.Visibility = Visibility.Hidden;
                listView.AllowDrop = false;
            }
        }

        public static libAttachments2View Create(IntPtr parentWnd)
        {
            var libAttachments2View = new libAttachments2View();
            var source = new HwndSource(new HwndSourceParameters("WPFAttachments2SourceWindow")
                {
                    PositionX = 0,
                    PositionY = 0,
                    ParentWindow = parentWnd,
                    WindowStyle = (int)(WS_VISIBLE | WS_CHILD),
                })
                             { RootVisual = libAttachments2View, SizeToContent = SizeToContent.WidthAndHeight };

            source.CompositionTarget.BackgroundColor = SystemColors.ControlColor;

            if ((Registry.GetValue(@"HKEY_CURRENT_USER\Software\SMART Technologies\Notebook Software\SMART Notebook\Settings", "WPFAcceleration",
                                       0) as int? ?? 0) == 0)
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            }

            return libAttachments2View;
        }

        internal static void Pixels2Dip(int xPx, int yPx, out double xDip, out double yDip)
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                xDip = WINDOWS_DIP_DPI * xPx / graphics.DpiX;
                yDip = WINDOWS_DIP_DPI * yPx / graphics.DpiY;
            }
        }

        public void SetSelectedItem(string attachmentId)
        {
            foreach (ListItem item in listView.Items)
            {
                var itemId = m_viewModel.GetItemAttachmentId(item);
                if (itemId == attachmentId)
                {
                    listView.SelectedItem = item;
                    break;
                }
            }
        }

        public void Dip2Pixels(double xDip, double yDip, out int xPx, out int yPx)
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                xPx = (int) (xDip / WINDOWS_DIP_DPI * graphics.DpiX);
                yPx = (int) (yDip / WINDOWS_DIP_DPI * graphics.DpiY);
            }
        }

        public void SetSize(int cx, int cy)
        {
            Dispatcher.InvokeAsync(() =>
                    {
                        double width, height;
                        Pixels2Dip(cx, cy, out width, out height);

                        Width = width;
                        Height = height;
                        listView.Height = Math.Max(0, height - LIST_VIEW_BOTTOM_MARGIN);

                        m_viewModel.ListViewNameWidth = (int) (width * LIST_VIEW_NAME_COLUM_WIDTH);
                        m_viewModel.ListViewSizeWidth = (int) (width * LIST_VIEW_SIZE_COLUM_WIDTH);
                    }
            );
        }

        public void ResetLanguage(Dictionary<AttachmentsTabLocalization.StringId, string> newStrings)
        {
            m_viewModel.ResetLanguage(newStrings);
        }

        public void SetAttachmentsWrapper(IAttachmentsTabWrapper wrapper)
        {
            m_viewModel.SetAttachmentsWrapper(wrapper);
        }

        public void AddListItem(Icon imageIcon, string fileName, string fileSize, AttachmentType type)
        {
            listView.Items.Add(
                new ListItem
                {
                    FileIcon = imageIcon,
                    FileName = fileName,
                    FileSize = fileSize,
                    ItemType = type,
                });
        }

        public void AddListItem(Icon imageIcon, string fileName, string fileId, string fileSize, AttachmentType type)
        {
            listView.Items.Add(
                new ListItem
                {
                    FileIcon = imageIcon,
                    FileName = fileName,
                    FileSize = fileSize,
                    ItemType = type,
                });
            m_viewModel.SaveItemWithId(fileName, fileSize, type, fileId);
        }

        public void AddListItem(Icon imageIcon, string fileName, string fileId, AttachmentsTabLocalization.StringId eType)
        {
            string s;
            if (AttachmentsTabLocalization.StringId.eShortcut == eType)
            {
                s = m_viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eShortcut);
                listView.Items.Add(
                    new ListItem
                    {
                        FileIcon = imageIcon,
                        FileName = fileName,
                        FileSize = s,
                        ItemType = AttachmentType.eShortcut,
                    });
                m_viewModel.SaveItemWithId(fileName, s, AttachmentType.eShortcut, fileId);
            }
            else if (AttachmentsTabLocalization.StringId.eURL == eType)
            {
                s = m_viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eURL);
                listView.Items.Add(
                    new ListItem
                    {
                        FileIcon = imageIcon,
                        FileName = fileName,
                        FileSize = s,
                        ItemType = AttachmentType.eUrl,
                    });
                m_viewModel.SaveItemWithId(fileName, s, AttachmentType.eUrl, fileId);
            }
        }

        public void RemoveAllItems()
        {
            listView.Items.Clear();
            m_viewModel.RemoveAttachmentItems();
        }

        public void RemoveItem(ListItem item)
        {
            listView.Items.Remove(item);
        }

        public static string FormatByteSize(long fileSize)
        {
            var buffer = new StringBuilder(20);
            StrFormatByteSize(fileSize, buffer, 20);
            return buffer.ToString();
        }

        public void ShowUnexpectedErrorMsgbox()
        {
            MessageBox.Show(m_viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eUnexpectedError));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var contextMenu = button.ContextMenu;
            contextMenu.PlacementTarget = button;
            contextMenu.IsOpen = true;
        }

        private void OnClickCopyOfFile(object sender, RoutedEventArgs e)
        {
           m_viewModel.OnMenuItemCopyOfFile();
        }

        private void OnClickInsertHyperlink(object sender, RoutedEventArgs e)
        {
           m_viewModel.OnMenuItemInsertHyperlink();
        }

        private void OnClickInsertShortcut(object sender, RoutedEventArgs e)
        {
            m_viewModel.OnMenuItemInsertShortcut();
        }

        private void OnDeleteItemClick(object sender, RoutedEventArgs e)
        {
            var items = new ListItem[listView.SelectedItems.Count];
            listView.SelectedItems.CopyTo(items, 0);

            // Starting ViewModel undo command
            m_viewModel.StartUndoCommand(false);

            foreach (var item in items)
            {
                m_viewModel.RemoveListItem(item);
                listView.Items.Remove(listView.SelectedItem);
            }

            // Finish performing undo command
            m_viewModel.FinishUndoCommand();
        }

        private void OnPasteItemClick(object sender, RoutedEventArgs e)
        {
            m_viewModel.OnPasteCommand();
        }

        private void OnCopyItemClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = listView.SelectedItems;
            m_viewModel.OnCopyCommand(selectedItem);
        }

        private void OnCutItemClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = listView.SelectedItems;
            m_viewModel.OnCutCommand(selectedItem);
        }

        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            listView.SelectAll();
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(_isReadonly)
            {
                return;
            }
            m_viewModel.IsSelectAllEnabled = listView.Items.Count != 0;
            m_viewModel.IsCopyEnabled = listView.SelectedItems.Count != 0;
            m_viewModel.IsCutEnabled = listView.SelectedItems.Count != 0;
            m_viewModel.IsDeleteEnabled = listView.SelectedItems.Count != 0;
            m_viewModel.IsPasteEnabled = m_viewModel.ClipboardHasData();
        }

        private void OnItemPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_viewModel.IsCopyEnabled = true;
            m_viewModel.IsCutEnabled = true;
            m_viewModel.IsDeleteEnabled = true;
        }

        private void DragEnterHandler(object sender, DragEventArgs e)
        {
            if(e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }
        
        private void DragOverHandler(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void DropEventHandler(object sender, DragEventArgs e)
        {
            if (_dragStartPoint == null && 0 != (int) (e.Effects & DragDropEffects.Copy))
            {
                var dataObject = e.Data;
                m_viewModel.OnDropCommand(dataObject);
                e.Effects = DragDropEffects.Copy;
            }

            e.Handled = true;
        }

        private void PreviewLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_isReadonly)
            {
                return;
            }

            _dragStartPoint = e.LeftButton != MouseButtonState.Pressed ? null : (Point?) e.GetPosition(listView);
        }

        protected void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isReadonly)
            {
                return;
            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _multipleSelectedItems.Clear();
                foreach (var item in listView.SelectedItems)
                {
                    _multipleSelectedItems.Add((ListItem) item);
                }
            }
            else
            {
                _multipleSelectedItems.Clear();
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            _dragStartPoint = null;
        }

        private void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isReadonly)
            {
                return;
            }

            if (MouseButtonState.Pressed != e.LeftButton)
            {
                return;
            }

            var currentPos = e.GetPosition(listView);
            var verScrollbarWidth = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
            var horScrollbarHeight = System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
            if (currentPos.X + verScrollbarWidth >= Width || currentPos.Y + horScrollbarHeight >= Height - LIST_VIEW_BOTTOM_MARGIN)
            {
                return;
            }

            if (_dragStartPoint == null || _isDragInProgress)
            {
                return;
            }
            var diff = _dragStartPoint.Value - currentPos;

            if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            IList items = listView.SelectedItems;
            if (items.Count < _multipleSelectedItems.Count)
            {
                items = _multipleSelectedItems;
            }

            var draggedItems = new List<string>();
            foreach (ListItem item in items)
            {
                string postfix;
                switch (item.ItemType)
                {
                    case AttachmentType.eShortcut:
                        postfix = @"shortcut";
                        break;
                    case AttachmentType.eUrl:
                        postfix = @"url";
                        break;
                    case AttachmentType.eFileCopy: // file
                        postfix = item.FileSize;
                        break;
                    default:
                        postfix = item.FileSize;
                        break;
                }

                draggedItems.Add(m_viewModel.GetItemIdByName(item.FileName + postfix));
            }

            m_viewModel.OnDragStarted(draggedItems);
        }
        

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_isReadonly)
            {
                return;
            }

             foreach(ListItem item in listView.SelectedItems)
            {
                m_viewModel.OnItemExecute(item);
            }
        }

        public void ExecuteAttachment(string attachmentId)
        {
            m_viewModel.OnItemExecute(attachmentId);
        }

        public void PresortListItems()
        {
            //get the default view of the collection and sort it based on name
            var dataView = CollectionViewSource.GetDefaultView(listView.Items) as CollectionView;
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("FileName", ListSortDirection.Ascending));
        }

        public libAttachments2ViewModel GetViewModel()
        {
            return m_viewModel;
        }
        
        public string GetSelectedItemKeyName()
        {
            if(listView.SelectedItem != null)
            {
                ListItem item = listView.SelectedItem as ListItem;
                if(AttachmentType.eUrl == item.ItemType)
                {
                    return item.FileName + "url";
                }
                else if(AttachmentType.eShortcut == item.ItemType)
                {
                    return item.FileName + "shortcut";
                }
                else
                {
                    return item.FileName + item.FileSize;
                }
            }
            else
            {
                return "";
            }
        }

        public string GetSelectedItemDisplayName()
        {
            if (listView.SelectedItem != null)
            {
                ListItem item = listView.SelectedItem as ListItem;
                return item.FileName;
            }
            else
            {
                return "";
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (IsReadOnly)
            {
                e.Handled = true;
            }
        }

        private void OnListview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Ensures specific code only processed for SizeChanged events raised by ListView
            if (!ReferenceEquals(sender, e.OriginalSource))
            {
                return;
            }

            var prevLVWidth = e.PreviousSize.Width;
            var actualLVWidth = e.NewSize.Width;

            var nameOrgWidth = ColumnFilename.ActualWidth;
            var sizeOrgWidth = ColumnFilesize.ActualWidth;

            // There is a size of 11 that is occupied by neither the Name nor Size column
            // I think it is taken up by the ListView borders.
            var totalWidth = nameOrgWidth + sizeOrgWidth + 11;
            var vertScrollbarWidth = GetListViewVerticalScrollbarWidth();

            if (prevLVWidth < totalWidth && actualLVWidth < totalWidth)
            {
                ColumnFilename.Width = (actualLVWidth - vertScrollbarWidth) * LIST_VIEW_NAME_COLUM_WIDTH;
                ColumnFilesize.Width = (actualLVWidth - vertScrollbarWidth) * LIST_VIEW_SIZE_COLUM_WIDTH;
            }
            else
            {
                var adjNameWidth = nameOrgWidth / prevLVWidth;
                if (double.IsNaN(adjNameWidth) || double.IsInfinity(adjNameWidth) || adjNameWidth > 1)
                {
                    adjNameWidth = LIST_VIEW_NAME_COLUM_WIDTH;
                }

                ColumnFilename.Width = Math.Min((actualLVWidth - vertScrollbarWidth) * adjNameWidth, LIST_VIEW_NAME_COLUM_MAXWIDTH);
                ColumnFilesize.Width = Math.Min((actualLVWidth - vertScrollbarWidth) * (1 - adjNameWidth), LIST_VIEW_SIZE_COLUM_MAXWIDTH);
            }

            // Adjust the column widths to reflect minimum widths
            if (ColumnFilename.ActualWidth < LIST_VIEW_NAME_COLUM_MINWIDTH)
            {
                ColumnFilename.Width = LIST_VIEW_NAME_COLUM_MINWIDTH;
            }
            if (ColumnFilesize.ActualWidth < LIST_VIEW_SIZE_COLUM_MINWIDTH)
            {
                ColumnFilesize.Width = LIST_VIEW_SIZE_COLUM_MINWIDTH;
            }
            
            e.Handled = true;
        }

        private void OnGridViewColumnHeader_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var horizChange = e.HorizontalChange;
            var actualLVWidth = listView.ActualWidth;
            var nameWidth = ColumnFilename.ActualWidth;
            var sizeWidth = ColumnFilesize.ActualWidth;
            var totalWidth = nameWidth + sizeWidth;
            var projNameWidth = nameWidth + horizChange;
            var projSizeWidth = sizeWidth - horizChange;

            // There is a size of 11 that is occupied by neither the Name nor Size column
            // I think it is taken up by the ListView borders.
            double HORIZ_EXTRA_WIDTH = 11;
            var vertScrollbarWidth = GetListViewVerticalScrollbarWidth();

            if (actualLVWidth < 100)
            {
                // The window is too small, don't attempt to reset column widths.
                //  Just set to minimum widths.
                ColumnFilename.Width = LIST_VIEW_NAME_COLUM_MINWIDTH;
                ColumnFilesize.Width = LIST_VIEW_SIZE_COLUM_MINWIDTH;
                e.Handled = true;
                return;
            }

            if (projNameWidth <= LIST_VIEW_NAME_COLUM_MINWIDTH)
            {
                ColumnFilename.Width = LIST_VIEW_NAME_COLUM_MINWIDTH;
                ColumnFilesize.Width = actualLVWidth - ColumnFilename.ActualWidth - HORIZ_EXTRA_WIDTH - vertScrollbarWidth;
            }
            else if (projSizeWidth <= LIST_VIEW_SIZE_COLUM_MINWIDTH)
            {
                ColumnFilename.Width = projNameWidth;
                ColumnFilesize.Width = LIST_VIEW_SIZE_COLUM_MINWIDTH;
            }
            else if (actualLVWidth < totalWidth)
            {
                // The column widths have exceeded the width of the ListView
                ColumnFilename.Width = projNameWidth;
            }
            else if (actualLVWidth >= totalWidth)
            {
                // The projected widths are within the maximum width.
                //  Adjust both widths
                ColumnFilename.Width = projNameWidth;
                var newSizeWidth = actualLVWidth - ColumnFilename.ActualWidth - HORIZ_EXTRA_WIDTH - vertScrollbarWidth;
                ColumnFilesize.Width = (newSizeWidth > LIST_VIEW_SIZE_COLUM_MINWIDTH) ? newSizeWidth : LIST_VIEW_SIZE_COLUM_MINWIDTH;
            }
            
            e.Handled = true;
        }

        private void OnDeviceResizeColumnHeaders_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.Thumb thumb)
            {
                AdornerLayer.GetAdornerLayer(thumb).Add(new GridViewThumbAdorner(thumb));
            }
        }

        private ScrollViewer FindScrollViewer(DependencyObject element)
        {
            // http://stackoverflow.com/questions/5240351/how-to-get-a-gridview-scrollviewer-in-silverlight/5240437#5240437
            if (element is ScrollViewer viewer)
            {
                return viewer;
            }

            for (var index = 0; index < VisualTreeHelper.GetChildrenCount(element); index++)
            {
                var child = VisualTreeHelper.GetChild(element, index);
                var result = FindScrollViewer(child);
                if (result != null)
                    return result;
            }

            return null;
        }

        private double GetListViewVerticalScrollbarWidth()
        {
            var scrollViewer = FindScrollViewer(listView);
            if (scrollViewer != null)
            {
                return (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible) ? SystemParameters.VerticalScrollBarWidth : 0;
            }
            return 0;
        }

        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            var resourceLocator =
                new Uri("/libAttachments2;component/libattachments2view.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    libAttachments2Tab = (libAttachments2View) target;
                    break;
                case 3:
                    listView = (ListView) target;
                    listView.MouseEnter += OnMouseEnter;
                    listView.PreviewMouseRightButtonDown += OnMouseRightButtonDown;
                    listView.ContextMenuOpening += OnContextMenuOpening;
                    listView.DragEnter += DragEnterHandler;
                    listView.DragOver += DragOverHandler;
                    listView.Drop += DropEventHandler;
                    listView.MouseLeftButtonUp += OnMouseLeftButtonUp;
                    listView.SizeChanged += OnListview_SizeChanged;
                    break;
                case 5:
                    ColumnFilename = (GridViewColumn) target;
                    break;
                case 6:
                    ColumnFilesize = (GridViewColumn) target;
                    break;
                case 7:
                    ((MenuItem) target).Click += OnCutItemClick;
                    break;
                case 8:
                    ((MenuItem) target).Click += OnCopyItemClick;
                    break;
                case 9:
                    ((MenuItem) target).Click += OnPasteItemClick;
                    break;
                case 10:
                    ((MenuItem) target).Click += OnDeleteItemClick;
                    break;
                case 11:
                    ((MenuItem) target).Click += OnSelectAllClick;
                    break;
                case 12:
                    InsertButton = (Button) target;
                    InsertButton.Click += Button_Click;
                    break;
                case 13:
                    ((MenuItem) target).Click += OnClickCopyOfFile;
                    break;
                case 14:
                    ((MenuItem) target).Click += OnClickInsertHyperlink;
                    break;
                case 15:
                    ((MenuItem) target).Click += OnClickInsertShortcut;
                    break;
                default:
                    _contentLoaded = true;
                    break;
            }
        }

        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    ((System.Windows.Controls.Primitives.Thumb)target).DragDelta += OnGridViewColumnHeader_DragDelta;
                    ((System.Windows.Controls.Primitives.Thumb)target).Loaded += OnDeviceResizeColumnHeaders_Loaded;
                    break;
                case 4:
                    var setter = new EventSetter
                                 {
                                     Event = UIElement.PreviewMouseRightButtonDownEvent,
                                     Handler = new MouseButtonEventHandler(OnItemPreviewMouseRightButtonDown)
                                 };
                    ((Style) target).Setters.Add(setter);
                    setter = new EventSetter();
                    setter.Event = UIElement.PreviewMouseMoveEvent;
                    setter.Handler = new MouseEventHandler(PreviewMouseMove);
                    ((Style) target).Setters.Add(setter);
                    setter = new EventSetter();
                    setter.Event = UIElement.PreviewMouseLeftButtonDownEvent;
                    setter.Handler = new MouseButtonEventHandler(PreviewLeftMouseDown);
                    ((Style) target).Setters.Add(setter);
                    setter = new EventSetter();
                    setter.Event = Control.MouseDoubleClickEvent;
                    setter.Handler = new MouseButtonEventHandler(OnMouseDoubleClick);
                    ((Style) target).Setters.Add(setter);
                    break;
            }
        }

        public class ListItem
        {
            public Icon FileIcon { get; set; }

            public string FileName { get; set; }

            public string FileSize { get; set; }

            public AttachmentType ItemType { get; set; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;
using libInsertLink.InsertLinkLocalization;

namespace libInsertLink
{
    /// <summary>
    /// Interaction logic for PageInFileTab.xaml
    /// </summary>
    public partial class PageInFileTab : UserControl
    {
        public enum TreeItemType
        {
            FIRST_PAGE, LAST_PAGE, NEXT_PAGE, PREVIOUS_PAGE, PAGE_TITLES, NAMED_PAGE
        };

        private const string PAGE_IDENTIFIER = "page://";

        public const string FIRST_PAGE = "firstPage();";
        public const string LAST_PAGE = "lastPage();";
        public const string NEXT_PAGE = "nextPage();";
        public const string PREVIOUS_PAGE = "previousPage();";

        private Dictionary<string, string> _pageIdTitles = new Dictionary<string, string>();

        private InsertLinkController _controller;
        private InsertLinkModel _model;

        public PageInFileTab(InsertLinkModel model, InsertLinkController controller)
        {
            _controller = controller;
            _model = model;
            DataContext = model;

            TreeViewItem titleItem = new TreeViewItem()
            {
                Title = _controller.GetLocaizedString(StringId.ePageTitles),
                Type = TreeItemType.PAGE_TITLES
            };

            ObservableCollection<TreeViewItem> itemCollection = new ObservableCollection<TreeViewItem>();
            int index = 1;
            foreach (string id in model.PagesList)
            {
                // PageTitlesList is read by position, so it must have at least as many entries as
                // PagesList; an empty title becomes "Page N" with N counting from 1.
                string title = (model.PageTitlesList[index - 1].Length == 0)
                    ? _controller.GetLocaizedString(StringId.ePage) + " " + index.ToString()
                    : model.PageTitlesList[index - 1];
                itemCollection.Add(
                    new TreeViewItem()
                    {
                        Title = title,
                        PageId = id,
                        Type = TreeItemType.NAMED_PAGE
                    });
                // Dictionary.Add throws on a duplicate page id, so every id in PagesList must be
                // unique.
                _pageIdTitles.Add(id, title);

                index++;
            }

            titleItem.Items = itemCollection;

            // Thumbnail of the first page is shown until a selection changes it; this indexes
            // PagesList[0], so an empty page list throws here.
            model.PageThumbnail = Convert(controller.GetThumbnailForPage(_model.PagesList[0], _model.PagePreviewWidth, _model.PagePreviewHeight));

            // The tree items are added after InitializeComponent because PagesTreeView does not
            // exist before it.
            InitializeComponent();

            PagesTreeView.Items.Add(new TreeViewItem()
            {
                Title = _controller.GetLocaizedString(StringId.eFirstPage),
                Type = TreeItemType.FIRST_PAGE
            });
            PagesTreeView.Items.Add(new TreeViewItem()
            {
                Title = _controller.GetLocaizedString(StringId.eLastPage),
                Type = TreeItemType.LAST_PAGE
            });
            PagesTreeView.Items.Add(new TreeViewItem()
            {
                Title = _controller.GetLocaizedString(StringId.eNextPage),
                Type = TreeItemType.NEXT_PAGE
            });
            PagesTreeView.Items.Add(new TreeViewItem()
            {
                Title = _controller.GetLocaizedString(StringId.ePreviousPage),
                Type = TreeItemType.PREVIOUS_PAGE
            });
            PagesTreeView.Items.Add(titleItem);
        }

        private void TreeViewOnLoad(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(PagesTreeView);

            // Only links this tab produces are matched back to a tree item; any other link leaves
            // the tree with no selection.
            if (_model.LinkURL.StartsWith(PAGE_IDENTIFIER) || _model.LinkURL.StartsWith(FIRST_PAGE) || _model.LinkURL.StartsWith(LAST_PAGE) || _model.LinkURL.StartsWith(PREVIOUS_PAGE) || _model.LinkURL.StartsWith(NEXT_PAGE))
            {
                string title = ConvertURLToPageTitle(_model.LinkURL);

                foreach (TreeViewItem item in PagesTreeView.Items)
                {
                    if (item.Items.Count > 0)
                    {
                        // Children are searched before the item itself, but the outer loop keeps
                        // going after a child matches, so a top-level item with the same title can
                        // also be selected.
                        SetFocusedChild(title, item.Items);
                    }

                    if (item.Title.Equals(title))
                    {
                        item.IsSelected = true;
                        _model.PageThumbnail = Convert(_controller.GetThumbnailForPage(GetPageIdForItem(item), _model.PagePreviewWidth, _model.PagePreviewHeight));
                        break;
                    }
                }
            }
        }

        private void SetFocusedChild(string itemTitle, ObservableCollection<TreeViewItem> items)
        {
            foreach (TreeViewItem item in items)
            {
                if (item.Items.Count > 0)
                {
                    SetFocusedChild(itemTitle, item.Items);
                }

                if (item.Title.Equals(itemTitle))
                {
                    item.IsSelected = true;
                    _model.PageThumbnail = Convert(_controller.GetThumbnailForPage(GetPageIdForItem(item), _model.PagePreviewWidth, _model.PagePreviewHeight));
                    break;
                }
            }
        }
        
        /// <summary>
        /// CacheOption OnLoad reads the whole stream during EndInit, so the bitmap stays valid
        /// after the MemoryStream is disposed.
        /// </summary>
        private BitmapImage Convert(Image img)
        {
            using (var memory = new System.IO.MemoryStream())
            {
                img.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                memory.Close();
                return bitmapimage;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = PagesTreeView.SelectedItem as TreeViewItem;
            // This is a cast through "as", so a click with no selected item gives null and is
            // ignored.
            if (item == null)
                return;
            string pageId = item.Title;

            // The "Page titles" group has no page of its own, so the preview is left unchanged.
            if (TreeItemType.PAGE_TITLES == item.Type)
                return;

            pageId = GetPageIdForItem(item);

            _model.PageThumbnail = Convert(_controller.GetThumbnailForPage(pageId, _model.PagePreviewWidth, _model.PagePreviewHeight));
        }

        public string ConvertURLToPageTitle(string url)
        {
            // When a page id is no longer known, this falls back to the title "Page 1", which
            // matches the first named page only if that page has no title of its own.
            string itemTitle = _controller.GetLocaizedString(StringId.ePage) + " 1";
            if (url.Equals(FIRST_PAGE))
            {
                itemTitle = _controller.GetLocaizedString(StringId.eFirstPage);
            }
            else if (url.Equals(LAST_PAGE))
            {
                itemTitle = _controller.GetLocaizedString(StringId.eLastPage);
            }
            else if (url.Equals(NEXT_PAGE))
            {
                itemTitle = _controller.GetLocaizedString(StringId.eNextPage);
            }
            else if (url.Equals(PREVIOUS_PAGE))
            {
                itemTitle = _controller.GetLocaizedString(StringId.ePreviousPage);
            }
            else
            {
                var pageId = url.Remove(0, PAGE_IDENTIFIER.Length);
                if (_pageIdTitles.ContainsKey(pageId))
                {
                    itemTitle = _pageIdTitles[pageId];
                }
            }

            return itemTitle;
        }

        private string GetPageIdForItem(TreeViewItem item)
        {
            string pageId = item.Title;
            switch (item.Type)
            {
                case TreeItemType.FIRST_PAGE:
                    pageId = _model.PagesList[0];
                    break;
                case TreeItemType.LAST_PAGE:
                    pageId = _model.PagesList[_model.PagesList.Count - 1];
                    break;
                case TreeItemType.NEXT_PAGE:
                    var selectedPage = _controller.GetCurrentPage();
                    // If the current page is not in the list, FindIndex returns -1, so the preview
                    // shows the first page (index 0).
                    int next = _model.PagesList.FindIndex(a => a.Equals(selectedPage));

                    // On the last page, "next" is clamped to the last page itself.
                    if (next + 1 < _model.PagesList.Count)
                    {
                        pageId = _model.PagesList[next + 1];
                    }
                    else
                    {
                        pageId = _model.PagesList[_model.PagesList.Count - 1];
                    }
                    break;
                case TreeItemType.PREVIOUS_PAGE:
                    var selectedPage2 = _controller.GetCurrentPage();
                    // If the current page is not found, -1 - 1 is below zero, so the preview falls
                    // back to the first page.
                    int previous = _model.PagesList.FindIndex(a => a.Equals(selectedPage2));

                    if (previous - 1 >= 0)
                    {
                        pageId = _model.PagesList[previous - 1];
                    }
                    else
                    {
                        pageId = _model.PagesList[0];
                    }
                    break;
                case TreeItemType.NAMED_PAGE:
                    pageId = item.PageId;
                    break;
                default:
                    break;
            }

            // For the group item (the default case) the title is returned in place of a page id.
            return pageId;
        }

        private string GetItemLink(TreeViewItem item)
        {
            string tag = item.Title;
            switch (item.Type)
            {
                case TreeItemType.FIRST_PAGE:
                    tag = FIRST_PAGE;
                    break;
                case TreeItemType.LAST_PAGE:
                    tag = LAST_PAGE;
                    break;
                case TreeItemType.NEXT_PAGE:
                    tag = NEXT_PAGE;
                    break;
                case TreeItemType.PREVIOUS_PAGE:
                    tag = PREVIOUS_PAGE;
                    break;
                case TreeItemType.NAMED_PAGE:
                    tag = PAGE_IDENTIFIER + item.PageId;
                    break;
                default:
                    tag = PAGE_IDENTIFIER + item.Title;
                    break;
            }

            return tag;
        }

        public string GetSelectedPage()
        {
            TreeViewItem treeViewItem = PagesTreeView.SelectedItem as TreeViewItem;
            // With no selection, or with the group header selected, the link goes to the first
            // page.
            if (treeViewItem == null || TreeItemType.PAGE_TITLES == treeViewItem.Type)
                return PAGE_IDENTIFIER + _model.PagesList[0];

            return GetItemLink(treeViewItem);
        }

        public string GetSelectedPageTitle()
        {
            string text = "";
            TreeViewItem treeViewItem = PagesTreeView.SelectedItem as TreeViewItem;
            if (treeViewItem != null)
            {
                text = treeViewItem.Title;
            }
            return text;
        }
    }
}

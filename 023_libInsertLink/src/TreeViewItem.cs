using System.Collections.ObjectModel;
using publicheaders;

namespace libInsertLink
{
    /// <summary>
    /// One entry of the page tree: a fixed target (first, last, next, previous page), the page
    /// titles group, or a named page with its id. IsSelected is bound two-way to the tree.
    /// </summary>
    public class TreeViewItem : ObservableObject
    {
        private bool _isSelected;

        public string Title { get; set; }
        public string PageId { get; set; }
        public PageInFileTab.TreeItemType Type { get; set; }
        public ObservableCollection<TreeViewItem> Items { get; set; } = new ObservableCollection<TreeViewItem>();

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
    }
}

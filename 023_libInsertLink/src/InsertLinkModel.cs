using System.Collections.Generic;
using System.Windows.Media.Imaging;
using publicheaders;
using System;

namespace libInsertLink
{
    /// <summary>
    /// View model for the insert-link dialog; setters raise change notifications only when the
    /// value actually differs.
    /// </summary>
    public class InsertLinkModel : ObservableObject
    {
        private string _webAdressLabel;
        private string _webAdressHint;
        private string _pageSelectionLabel;
        private string _pagePreviewLabel;
        private string _fileLabel;
        private string _browseButtonLabel;
        private string _insertAsLabel;
        private string _copyOfFileLabel;
        private string _shortcutLabel;
        private string _linkURL;
        private int _launchType;
        private int _browseButtonWidth;

        /// <summary>
        /// Fixed preview size; the setter discards assignments so bindings cannot change it.
        /// </summary>
        public int PagePreviewWidth { get => 140; set { } }
        public int PagePreviewHeight { get => 100; set { } }

        public string WebAdressLabel
        {
            get { return _webAdressLabel; }
            set
            {
                // Calls Equals on the incoming value, so assigning null throws instead of clearing
                // the label; the same holds for every string setter below.
                if (!value.Equals(_webAdressLabel))
                {
                    _webAdressLabel = value;
                    OnPropertyChanged("WebAdressLabel");
                }
            }
        }

        public string WebAdressHint
        {
            get { return _webAdressHint; }
            set
            {
                if (!value.Equals(_webAdressHint))
                {
                    _webAdressHint = value;
                    OnPropertyChanged("WebAdressHint");
                }
            }
        }
        public string PageSelectionLabel
        {
            get { return _pageSelectionLabel; }
            set
            {
                if (!value.Equals(_pageSelectionLabel))
                {
                    _pageSelectionLabel = value;
                    OnPropertyChanged("PageSelectionLabel");
                }
            }
        }
        public string PagePreviewLabel
        {
            get { return _pagePreviewLabel; }
            set
            {
                if (!value.Equals(_pagePreviewLabel))
                {
                    _pagePreviewLabel = value;
                    OnPropertyChanged("PagePreviewLabel");
                }
            }
        }
        public string BrowseButtonLabel
        {
            get { return _browseButtonLabel; }
            set
            {
                if (!value.Equals(_browseButtonLabel))
                {
                    _browseButtonLabel = value;
                    OnPropertyChanged("BrowseButtonLabel");
                }
            }
        }
        public string InsertAsLabel
        {
            get { return _insertAsLabel; }
            set
            {
                if (!value.Equals(_insertAsLabel))
                {
                    _insertAsLabel = value;
                    OnPropertyChanged("InsertAsLabel");
                }
            }
        }
        public string CopyOfFileLabel
        {
            get { return _copyOfFileLabel; }
            set
            {
                if (!value.Equals(_copyOfFileLabel))
                {
                    _copyOfFileLabel = value;
                    OnPropertyChanged("CopyOfFileLabel");
                }
            }
        }
        public string ShortcutLabel
        {
            get { return _shortcutLabel; }
            set
            {
                if (!value.Equals(_shortcutLabel))
                {
                    _shortcutLabel = value;
                    OnPropertyChanged("ShortcutLabel");
                }
            }
        }
        public string FileLabel
        {
            get { return _fileLabel; }
            set
            {
                if (!value.Equals(_fileLabel))
                {
                    _fileLabel = value;
                    OnPropertyChanged("FileLabel");
                }
            }
        }

        /// <summary>
        /// Holds the page identifiers, compared by reference, so changing items in place raises no
        /// notification.
        /// </summary>
        private List<string> _pagesList;
        public List<string> PagesList
        {
            get { return _pagesList; }
            set
            {
                if (value != _pagesList)
                {
                    _pagesList = value;
                    OnPropertyChanged("PagesList");
                }
            }
        }

        /// <summary>
        /// Page titles for display, kept separately from PagesList.
        /// </summary>
        private List<string> _pageTitlesList;
        public List<string> PageTitlesList
        {
            get { return _pageTitlesList; }
            set
            {
                if (value != _pageTitlesList)
                {
                    _pageTitlesList = value;
                    OnPropertyChanged("PageTitlesList");
                }
            }
        }

        private BitmapImage _pageThumbnail;
        public BitmapImage PageThumbnail
        {
            get { return _pageThumbnail; }
            set
            {
                // Reference comparison means assigning the same image instance again does not
                // refresh bindings.
                if (value != _pageThumbnail)
                {
                    _pageThumbnail = value;
                    OnPropertyChanged("PageThumbnail");
                }
            }
        }

        /// <summary>
        /// Raises no change notification, so a bound view will not see updates made from code.
        /// </summary>
        public string LinkURL
        {
            get { return _linkURL; }
            set
            {
                if (!value.Equals(_linkURL))
                {
                    _linkURL = value;
                }
            }
        }
        /// <summary>
        /// Like LinkURL, changes are stored silently without notifying the view.
        /// </summary>
        public int LaunchType
        {
            get { return _launchType; }
            set
            {
                if (value != _launchType)
                {
                    _launchType = value;
                }
            }
        }


        /// <summary>
        /// Notifies on change so the layout can resize the button to fit its localized label.
        /// </summary>
        public int BrowseButtonWidth
        {
            get { return _browseButtonWidth; }
            set
            {
                if (value != _browseButtonWidth)
                {
                    _browseButtonWidth = value;
                    OnPropertyChanged("BrowseButtonWidth");
                }
            }
        }        
    }
}

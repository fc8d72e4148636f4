namespace libAttachments2
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using libAttachments2.AttachmentsTabLocalization;
    using Microsoft.Win32;
    using publicheaders;

    /// <summary>
    /// Keeps the list-view labels, column widths and context-menu states for binding, and maps each
    /// visible row to its repository id through a text key built from the row's fields.
    /// </summary>
    public class libAttachments2ViewModel : ObservableObject
    {
        private string _insertButtonName;
        private string _menuItemCopyOfFile;
        private string _menuItemInsertHyperLink;
        private string _menuItemShortcutToFile;
        private string  _listViewFileName;
        private string  _listViewFileSize;
        private string  _contextCutItem;
        private string _contextCopyItem;
        private string _contextPasteItem;
        private string _contextDeleteItem;
        private string _contextSelectAllItem;
        private int     _listViewNameWidth;
        private int     _listViewSizeWidth;

        private IAttachmentsTabWrapper _wrapper;
        private libAttachments2View    _view;
        private readonly Dictionary<StringId, string> _attachmentLocalization;
        /// <summary>
        /// Key is file name plus a suffix: the formatted size for file copies, SHORTCUT_KEY for
        /// shortcuts, URL_KEY for links. Example: "a.txt" of 2 KB becomes "a.txt" +
        /// FormatByteSize(2048). Two copies with the same name and formatted size share one key, so
        /// the later id overwrites the earlier.
        /// </summary>
        private readonly Dictionary<string, string> _attachmentItems;

        private bool _isCopyEnabled;
        private bool _isCutEnabled;
        private bool _isPasteEnabled;
        private bool _isDeleteEnabled;
        private bool _isSelectAllEnabled;

        private System.Windows.Forms.ImageList _attachmentIcons;
        private readonly bool _isReadonly;

        public const string URL_KEY = "url";
        public const string SHORTCUT_KEY = "shortcut";

        public string InsertButtonName
        {
            get => _insertButtonName;
            set
            {
                // Throws if value is null; the localized strings assigned in ResetLanguage must
                // never be null.
                if (!value.Equals(_insertButtonName))
                {
                    _insertButtonName = value;
                    OnPropertyChanged("InsertButtonName");
                }
            }
        }

        public string MenuItemCopyOfFile
        {
            get => _menuItemCopyOfFile;
            set
            {
                if (!value.Equals(_menuItemCopyOfFile))
                {
                    _menuItemCopyOfFile = value;
                    OnPropertyChanged("MenuItemCopyOfFile");
                }
            }
        }

        public string MenuItemInsertHyperlink
        {
            get => _menuItemInsertHyperLink;
            set
            {
                if (!value.Equals(_menuItemInsertHyperLink))
                {
                    _menuItemInsertHyperLink = value;
                    OnPropertyChanged("MenuItemInsertHyperlink");
                }
            }
        }

        public string MenuItemInsertShortcutToFile
        {
            get => _menuItemShortcutToFile;
            set
            {
                if (!value.Equals(_menuItemShortcutToFile))
                {
                    _menuItemShortcutToFile = value;
                    OnPropertyChanged("MenuItemInsertShortcutToFile");
                }
            }
        }

        public string ListViewFileName
        {
            get => _listViewFileName;
            set
            {
                if (!value.Equals(_listViewFileName))
                {
                    _listViewFileName = value;
                    OnPropertyChanged("ListViewFileName");
                }
            }
        }

        public string ListViewFileSize
        {
            get => _listViewFileSize;
            set
            {
                if (!value.Equals(_listViewFileSize))
                {
                    _listViewFileSize = value;
                    OnPropertyChanged("ListViewFileSize");
                }
            }
        }

        public string ContextCutItem
        {
            get => _contextCutItem;
            set
            {
                if (!value.Equals(_contextCutItem))
                {
                    _contextCutItem = value;
                    OnPropertyChanged("ContextCutItem");
                }
            }
        }

        public string ContextCopyItem
        {
            get => _contextCopyItem;
            set
            {
                if (!value.Equals(_contextCopyItem))
                {
                    _contextCopyItem = value;
                    OnPropertyChanged("ContextCopyItem");
                }
            }
        }

        public string ContextPasteItem
        {
            get => _contextPasteItem;
            set
            {
                if (!value.Equals(_contextPasteItem))
                {
                    _contextPasteItem = value;
                    OnPropertyChanged("ContextPasteItem");
                }
            }
        }

        public string ContextDeleteItem
        {
            get => _contextDeleteItem;
            set
            {
                if (!value.Equals(_contextDeleteItem))
                {
                    _contextDeleteItem = value;
                    OnPropertyChanged("ContextDeleteItem");
                }
            }
        }

        public string ContextSelectAllItem
        {
            get => _contextSelectAllItem;
            set
            {
                if (!value.Equals(_contextSelectAllItem))
                {
                    _contextSelectAllItem = value;
                    OnPropertyChanged("ContextSelectAllItem");
                }
            }
        }

        public int ListViewNameWidth
        {
            get => _listViewNameWidth;
            set
            {
                if (value != _listViewNameWidth)
                {
                    _listViewNameWidth = value;
                    OnPropertyChanged("ListViewNameWidth");
                }
            }
        }

        public int ListViewSizeWidth
        {
            get => _listViewSizeWidth;
            set
            {
                if (value != _listViewSizeWidth)
                {
                    _listViewSizeWidth = value;
                    OnPropertyChanged("ListViewSizeWidth");
                }
            }
        }

        public bool IsCopyEnabled
        {
            get => _isCopyEnabled;
            set
            {
                if (value != _isCopyEnabled)
                {
                    _isCopyEnabled = value;
                    OnPropertyChanged("IsCopyEnabled");
                }       
            }
        }

        public bool IsCutEnabled
        {
            get => _isCutEnabled;
            set
            {
                if (value != _isCutEnabled)
                {
                    _isCutEnabled = value;
                    OnPropertyChanged("IsCutEnabled");
                }                    
            }
        }

        public bool IsPasteEnabled
        {
            get => _isPasteEnabled;
            set
            {
                if (value != _isPasteEnabled)
                {
                    _isPasteEnabled = value;
                    OnPropertyChanged("IsPasteEnabled");
                }
            }
        }

        public bool IsDeleteEnabled
        {
            get => _isDeleteEnabled;
            set
            {
                if (value != _isDeleteEnabled)
                {
                    _isDeleteEnabled = value;
                    OnPropertyChanged("IsDeleteEnabled");
                }
            }
        }

        public bool IsSelectAllEnabled
        {
            get => _isSelectAllEnabled;
            set
            {
                if (value != _isSelectAllEnabled)
                {
                    _isSelectAllEnabled = value;
                    OnPropertyChanged("IsSelectAllEnabled");
                }
            }
        }

        /// <summary>
        /// _wrapper stays null until SetAttachmentsWrapper is called, and every handler that
        /// reaches the wrapper throws before then.
        /// </summary>
        public libAttachments2ViewModel(libAttachments2View view)
        {
            _view             = view;
            _isReadonly       = view.IsReadOnly;
            _attachmentLocalization = new Dictionary<StringId, string>();
            _attachmentItems  = new Dictionary<string, string>();
            _attachmentIcons  = new System.Windows.Forms.ImageList();
        }

        /// <summary>
        ///     Method called by decorator when user changed the language and new strings were loaded
        /// </summary>
        /// <param name="newStrings">Container with new strings, mapped by the string id</param>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            // In read-only mode only the URL and shortcut labels are cached, so
            // GetLocalizedStringForHyperlinkDialog and the error dialogs throw
            // KeyNotFoundException for any other id there.
            if (_isReadonly)
            {
                _attachmentLocalization[StringId.eURL]      = newStrings[StringId.eURL];
                _attachmentLocalization[StringId.eShortcut] = newStrings[StringId.eShortcut];
            }
            else
            {
                // Each id read here must be present in newStrings, or the indexer throws
                // KeyNotFoundException.
                InsertButtonName              = newStrings[StringId.eInsertButton];
                MenuItemCopyOfFile            = newStrings[StringId.eInsertCopyOfFile];
                MenuItemInsertHyperlink       = newStrings[StringId.eInsertHyperlink];
                MenuItemInsertShortcutToFile  = newStrings[StringId.eInsertShortcutToFile];
                ListViewFileName              = newStrings[StringId.eFileName];
                ListViewFileSize              = newStrings[StringId.eFileSize];
                ContextCutItem                = newStrings[StringId.eCutItem];
                ContextCopyItem               = newStrings[StringId.eCopyItem];
                ContextPasteItem              = newStrings[StringId.ePasteItem];
                ContextDeleteItem             = newStrings[StringId.eDeleteItem];
                ContextSelectAllItem          = newStrings[StringId.eSelectAll];
                _attachmentLocalization[StringId.eBadAttachmentFile] = newStrings[StringId.eBadAttachmentFile];
                _attachmentLocalization[StringId.eSMARTLabel] = newStrings[StringId.eSMARTLabel];
                _attachmentLocalization[StringId.eInsertHyperLinkDialog] = newStrings[StringId.eInsertHyperLinkDialog];
                _attachmentLocalization[StringId.eInsertHyperLinkLabel] = newStrings[StringId.eInsertHyperLinkLabel];
                _attachmentLocalization[StringId.eInsertDisplayNameLabel] = newStrings[StringId.eInsertDisplayNameLabel];
                _attachmentLocalization[StringId.eShortcut] = newStrings[StringId.eShortcut];
                _attachmentLocalization[StringId.eURL]      = newStrings[StringId.eURL];
                _attachmentLocalization[StringId.eBadURL] = newStrings[StringId.eBadURL];
                _attachmentLocalization[StringId.eFileNotFound] = newStrings[StringId.eFileNotFound];
                _attachmentLocalization[StringId.eExecutionError] = newStrings[StringId.eExecutionError];
                _attachmentLocalization[StringId.eUnexpectedError] = newStrings[StringId.eUnexpectedError];
            }
        }

        /// <summary>
        ///     Copy file button handler, opens dialog allowing user to select file(s), which is copied into the attachments tab
        /// </summary>
        public void OnMenuItemCopyOfFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            if (true == dlg.ShowDialog())
            {
                // The undo group opens only after the dialog is confirmed, so cancelling records
                // nothing; every selected file goes into one undo step.
                StartUndoCommand(true);
                foreach (string path in dlg.FileNames)
                {
                    // Files over the wrapper's limit are skipped without a message.
                    if (_wrapper.IsBiggerThanSizeLimit(path))
                        continue;
                    string id = _wrapper.AddCopyOfFile(path);
                    // An empty id or one already listed means the wrapper did not add a new item,
                    // so no row is shown for it.
                    if (string.IsNullOrEmpty(id) || _attachmentItems.ContainsValue(id)) continue;

                    try
                    {
                        // Read after the copy is stored; if this throws, the repository holds the
                        // copy but no row or key points at it.
                        long fileSize = new FileInfo(path).Length;
                        // This key must match what KeyFromListItem builds from the row, so the
                        // same FormatByteSize text is used for both.
                        string key = Path.GetFileName(path) + libAttachments2View.FormatByteSize(fileSize);
                        // A file of the same name and size would take an earlier row's key, so
                        // its copy is removed again and gets no row.
                        if (_attachmentItems.ContainsKey(key))
                        {
                            _wrapper.DeleteAttachment(id);
                            continue;
                        }
                        _view.AddListItem(_wrapper.GetIconById(id), Path.GetFileName(path),
                            libAttachments2View.FormatByteSize(fileSize), AttachmentType.eFileCopy);
                        _attachmentItems[key] = id;
                    }
                    catch (IOException)
                    {
                        MessageBox.Show(_attachmentLocalization[StringId.eBadAttachmentFile],
                            _attachmentLocalization[StringId.eSMARTLabel]);
                    }
                }
                FinishUndoCommand();
            }
        }

        /// <summary>
        ///     Show the dialog that gives the user option of adding an attachment that is represented by the URL string
        /// </summary>
        public void OnMenuItemInsertHyperlink()
        {
            InsertHyperlink insertHyperlinkDlg = new InsertHyperlink(this);
            insertHyperlinkDlg.ShowDialog();
            insertHyperlinkDlg.Dispose();
        }

        public void OnMenuItemInsertShortcut()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            // Unlike the copy handler, the undo group opens before the dialog, so a cancelled
            // dialog still issues a start and finish pair.
            StartUndoCommand(true);
            if (true == dlg.ShowDialog())
            {
                foreach (string path in dlg.FileNames)
                {
                    string id = _wrapper.AddShortcut(path);
                    if (string.IsNullOrEmpty(id) || _attachmentItems.ContainsValue(id)) continue;
                    // Shortcut keys ignore size, so a shortcut to a file of the same name would
                    // take an earlier row's key; it is removed again and gets no row.
                    string key = Path.GetFileName(path) + SHORTCUT_KEY;
                    if (_attachmentItems.ContainsKey(key))
                    {
                        _wrapper.DeleteAttachment(id);
                        continue;
                    }

                    _view.AddListItem(_wrapper.GetIconById(id), Path.GetFileName(path),
                        _attachmentLocalization[StringId.eShortcut], AttachmentType.eShortcut);
                    _attachmentItems[key] = id;
                }
            }
            FinishUndoCommand();
        }

        /// <summary>
        ///     Saving the item into cached dictionary for further references
        /// </summary>
        /// <param name="fileName">Filename of the attachment item</param>
        /// <param name="fileSize">Textual size of the attachment item</param>
        /// <param name="type">Type of the attachment item</param>
        /// <param name="fileId">Id of the attachment item</param>
        public void SaveItemWithId(string fileName, string fileSize, AttachmentType type, string fileId)
        {
            // Any other type keeps fileSize as the suffix, matching KeyFromListItem.
            string key = fileSize;
            switch (type)
            {
                case AttachmentType.eShortcut:
                    key = SHORTCUT_KEY;
                    break;
                case AttachmentType.eUrl:
                    key = URL_KEY;
                    break;
                case AttachmentType.eFileCopy:
                    key = fileSize;
                    break;
            }
            _attachmentItems[fileName + key] = fileId;
        }

        /// <summary>
        ///     Adding the hyperlink as an attachment to this issue
        /// </summary>
        /// <param name="displayText">This will be the name of the hyperlink to be displayed in the attachment list</param>
        /// <param name="hyperLink">This is the actual URL that contains user link</param>
        public void AddUrlItem(string displayText, string hyperLink)
        {
            string id = _wrapper.AddUrl(displayText, hyperLink);
            if (!string.IsNullOrEmpty(id))
            {
                string key = displayText + URL_KEY;
                // A link whose display text is already listed is removed again and gets no new
                // row.
                if (!_attachmentItems.ContainsKey(key))
                {
                    _view.AddListItem(_wrapper.GetIconById(id), displayText, _attachmentLocalization[StringId.eURL],
                        AttachmentType.eUrl);
                    _attachmentItems[displayText + URL_KEY] = id;
                }
                else
                {
                    _wrapper.DeleteAttachment(id);
                }
            }
        }

        /// <summary>
        ///     Remove an entry in the object library in cache
        ///     Does not manipulate the File IO, or user interface
        /// </summary>
        public void RemoveListItem(string attachmentName)
        {
            if (_attachmentItems.ContainsKey(attachmentName))
            {
                _wrapper.DeleteAttachment(_attachmentItems[attachmentName]);
                _attachmentItems.Remove(attachmentName);
            }
        }

        /// <summary>
        /// Must stay in step with the suffixes used when items are saved, or lookups for existing
        /// rows fail.
        /// </summary>
        private static string KeyFromListItem(libAttachments2View.ListItem item)
        {
            string key = item.FileSize;
            if (AttachmentType.eUrl == item.ItemType)
            {
                key = URL_KEY;
            }
            else if (AttachmentType.eShortcut == item.ItemType)
            {
                key = SHORTCUT_KEY;
            }
            return item.FileName + key;
        }

        /// <summary>
        ///     Convenience method, returns the id that acts as the handle to the attachments, given a list item in the view
        /// </summary>
        /// <param name="item">List item</param>
        public string GetItemAttachmentId(libAttachments2View.ListItem item)
        {
            string key = KeyFromListItem(item);
            if (!_attachmentItems.ContainsKey(key))
                return null;
            return _attachmentItems[key];
        }

        /// <summary>
        ///     Removes the item from the view and dictionary
        /// </summary>
        /// <param name="item">List item that is being removed from the view</param>
        public void RemoveListItem(libAttachments2View.ListItem item)
        {
            string key = KeyFromListItem(item);
            if (_attachmentItems.ContainsKey(key))
            {
                _wrapper.DeleteAttachment(_attachmentItems[key]);
                _attachmentItems.Remove(key);
                _view.RemoveItem(item);
            }
        }

        /// <summary>
        ///     Method to use to interact with SMART apis from the person that instantiates this view
        /// </summary>
        /// <param name="wrapper">The SMART framework that this view binds to</param>
        public void SetAttachmentsWrapper(IAttachmentsTabWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        /// <summary>
        ///     Returns the localizable string in SMART API, based on the key from the StringId enum
        /// </summary>
        /// <param name="id">StringId enum that determines which wording user wants to get</param>
        public string GetLocalizedStringForHyperlinkDialog(StringId id)
        {
            return _attachmentLocalization[id];
        }

        public void OnPasteCommand()
        {
            _wrapper.OnPasteCommand();
        }

        public void OnCopyCommand(System.Collections.IList selectedItems)
        {
            List<string> ids = new List<string>();
            foreach (object item in selectedItems)
            {
                libAttachments2View.ListItem listItem = item as libAttachments2View.ListItem;
                // Skips a selected row that has no cached key, and throws
                // NullReferenceException if an entry is not a ListItem.
                string id;
                if (_attachmentItems.TryGetValue(KeyFromListItem(listItem), out id))
                    ids.Add(id);
            }
            _wrapper.OnCopyCommand(ids);
        }

        public string GetItemIdByName(string name)
        {
            if (_attachmentItems.ContainsKey(name))
            {
                return _attachmentItems[name];
            }
            // Returns an empty string, not null, when the key is unknown, unlike
            // GetItemAttachmentId.
            return "";
        }

        public void OnCutCommand(System.Collections.IList selectedItems)
        {
            // Copy runs first so the ids are on the clipboard before the items are deleted.
            OnCopyCommand(selectedItems);
            // The selection is snapshotted because removing rows from the view can change
            // selectedItems during enumeration.
            List<libAttachments2View.ListItem> itemsToBeRemoved = new List<libAttachments2View.ListItem>();
            foreach (object item in selectedItems)
            {
                itemsToBeRemoved.Add(item as libAttachments2View.ListItem);
            }
            foreach (object item in itemsToBeRemoved)
            {
                RemoveListItem(item as libAttachments2View.ListItem);
            }
        }

        public void StartUndoCommand(bool isAddAttachment)
        {
            _wrapper.StartUndoCommand(isAddAttachment);
        }

        public void FinishUndoCommand()
        {
            _wrapper.FinishUndoCommand();
        }

        public bool ClipboardHasData()
        {
            return _wrapper.ClipboardHasData();
        }

        /// <summary>
        /// Handle Drop command from drag/drop
        /// One or more files may be added through the Drop command.
        /// </summary>	
        public bool OnDropCommand(System.Windows.IDataObject dropData)
        {
            return _wrapper.OnDropCommand(dropData);
        }

        public void OnDragStarted(List<string> fileIds)
        {
            _wrapper.DoDragDrop(fileIds);
        }

        /// <summary>
        /// This is invoked when the user opens the attached file.
        /// </summary>
        /// <param name="id">This is the id of the attached file.</param>
        public void OnItemExecute(string id)
        {
            string path = _wrapper.GetAttachmentPath(id);
            if (!string.IsNullOrEmpty(path))
            {
                FileInfo info = new FileInfo(path);
                if (!info.Exists)
                {
                    MessageBox.Show(
                        string.Format(_attachmentLocalization[StringId.eFileNotFound], info.Name),
                        _attachmentLocalization[StringId.eSMARTLabel]);
                    return;
                }
                // Reading the file first surfaces access errors through the same message before
                // the shell tries to open it.
                try
                {
                    // Opening the file is done outside Process.Start
                    using (info.OpenRead()) { }
                    // Dispose required for Coverity
                    using (Process.Start(path)) { }
                }
                catch (System.Exception ex)
                { // On exceptions, display message to inform user to report the error
                    MessageBox.Show(
                        string.Format(
                        _attachmentLocalization[StringId.eExecutionError], info.Name, ex.Message),
                        _attachmentLocalization[StringId.eSMARTLabel]);
                }
            }
        }

        /// <summary>
        /// This is invoked when the user opens the attached file.
        /// </summary>
        /// <param name="item">double-clicked by users to open the associated file</param>
        public void OnItemExecute(libAttachments2View.ListItem item)
        {
            string id;
            bool success = _attachmentItems.TryGetValue(KeyFromListItem(item), out id);
            // Asserts in every build, since Trace is compiled in by default.
            Trace.Assert(success, "Click on the attachment that doesn't exist");
            if (success)
            {
                OnItemExecute(id);
            }
        }

        /// <summary>
        /// Clears only the cache; rows in the view and repository attachments are untouched.
        /// </summary>
        public void RemoveAttachmentItems()
        {
            _attachmentItems.Clear();
        }
    }
}

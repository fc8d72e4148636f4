namespace libAttachments2
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Drawing;

    /// <summary>
    /// Values are explicit; KeyFromListItem treats any value but eUrl and eShortcut as a file copy.
    /// </summary>
    public enum AttachmentType
    {
        eFileCopy = 0,
        eUrl = 1,
        eShortcut = 2
    };

    /// <summary>
    /// Repository operations behind the tab; the view model calls these for every add, delete,
    /// clipboard, drag and undo action.
    /// </summary>
    public interface IAttachmentsTabWrapper
    {
        /// <summary>
        /// Copy a file from a file path and save a copy into the repository.
        /// </summary>
        /// <param name="filePath">Location of file to be copied</param>
        /// <returns>Id to the repository copy.</returns>
        string                                         AddCopyOfFile(string filePath);

        /// <summary>
        /// Add a URL to the attachment list.
        /// </summary>
        /// <param name="displayName">Description of URL link</param>
        /// <param name="url">URL link</param>
        /// <returns>Id to the repository copy.</returns>
        string                                         AddUrl(string displayName, string url);

        /// <summary>
        /// Copy a file shortcut from a file path and save a copy into the repository.
        /// </summary>
        /// <param name="shortcutPath">Location of shortcut file to be copied</param>
        /// <returns>Id to the repository copy.</returns>
        string                                         AddShortcut(string shortcutPath);

        /// <summary>
        /// Remove an attachment from the repository.
        /// </summary>
        /// <param name="id">Id of an attachemnt</param>
        void                                           DeleteAttachment(string id);

        void                                           OnPasteCommand();

        void                                           OnCopyCommand(List<string> ids);

        bool                                           OnDropCommand(IDataObject dropData);

        bool                                           ClipboardHasData();

        bool                                           IsBiggerThanSizeLimit(string filePath);

        Icon                                           GetIconById(string id);

        void                                           DoDragDrop(List<string> fileIds);

        /// <summary>
        /// An empty or null path makes OnItemExecute do nothing.
        /// </summary>
        string                                         GetAttachmentPath(string itemId);

        /// <summary>
        /// Calls must pair with FinishUndoCommand so each add forms one undo step.
        /// </summary>
        void                                           StartUndoCommand(bool isAddCommand);

        void                                           FinishUndoCommand();
    }
}

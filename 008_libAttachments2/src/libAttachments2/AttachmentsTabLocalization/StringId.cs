namespace libAttachments2.AttachmentsTabLocalization
{
    public enum StringId
    {
        eInsertButton,
        eInsertCopyOfFile,
        eInsertHyperlink,
        eInsertShortcutToFile,
        eFileName,
        eFileSize,
        eBadAttachmentFile,
        eBadURL,
        eExecutionError,
        eFileNotFound,
        eUnexpectedError,
        eSMARTLabel,
        eInsertHyperLinkDialog,
        eInsertHyperLinkLabel,
        eInsertDisplayNameLabel,
        eShortcut,
        eURL,
        eCutItem,
        eCopyItem,
        ePasteItem,
        eDeleteItem,
        eSelectAll,
        /// <summary>
        /// Not a string key; ResetLanguage never reads it.
        /// </summary>
        eLast
    }
}

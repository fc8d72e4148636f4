namespace libInsertLink.InsertLinkLocalization
{
    /// <summary>
    /// Each value identifies one localized UI string; eLast comes after all the others and may mark
    /// the count.
    /// </summary>
    public enum StringId {
        eInsertLinkName,
        eOKButton,
        eCancelButton,
        eHelpButton,
        eWebPageButton,
        ePageButton,
        eFileButton,
        eAttachmentButton,
        eLaunchLabel,
        eLaunchRadioButtonIcon,
        eLaunchRadioButtonObject,
        eWebAddressLabel,
        eURLHint,
        ePageSelectionLabel,
        ePagePreviewLabel,
        eFirstPage,
        eLastPage,
        eNextPage,
        ePreviousPage,
        ePageTitles,
        eBadURL,
        eFileLabel,
        eBrowseLabel,
        eInsertLabel,
        eCopyFileLabel,
        eShortcutLabel,
        eFileName,
        eFileSize,
        eShortcut,
        eURL,
        eRemoveLink,
        ePage,
        eLast
    }
}

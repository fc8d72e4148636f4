using System.Collections.Generic;
using Image = System.Drawing.Image;
using libAttachments2;

namespace libInsertLink
{
    /// <summary>
    /// The intention of this interface is to provide a layer of abstraction between libInsertLink and InsertLink,
    /// given that many of API calls are either not available or unavailable in the libInsertLink domain
    /// </summary>
    public interface IInsertLinkWrapper
    {
        void SetLinkUrl(string url);
        void SetDisplayName(string name);
        void SetCornerIconLaunch(bool isCorner);
            

        List<string> GetPageIDs();

        List<string> GetPageTitles();

        /// <summary>
        /// Returns a System.Drawing image; PageInFileTab converts it to PNG for WPF and calls Save
        /// on it, so it must not be null.
        /// </summary>
        Image GetThumbnailForPage(string pageId, int w, int h);

        /// <summary>
        /// Id of the page currently shown; the next and previous preview targets are worked out
        /// from it.
        /// </summary>
        string GetCurrentPage();

        /// <summary>
        /// The returned string is the link created for the copied or shortcut file.
        /// </summary>
        string AddCopyOfFile(string filePath);

        string AddShortcut(string shortcutPath);

        void GetAttachments(libAttachments2View attachments2Tab);

        void ShowHelp();

        bool FileExist(string filePath);

        string MakeValidUrl(string url);
    }
}

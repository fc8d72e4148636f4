using libAttachments2;
using System.Collections.Generic;
using System.Windows.Forms;

namespace libInsertLink
{
    /// <summary>
    /// Drives the insert-link dialog; SetLocalizationDictionary must be called before
    /// StartInsertLinkDialog, since the dialog title is read from the dictionary.
    /// </summary>
    public class InsertLinkController
    {
        private Dictionary<InsertLinkLocalization.StringId, string> localizedDictionary;
        private IInsertLinkWrapper _wrapper = null;
        public bool StartInsertLinkDialog(IInsertLinkWrapper wrapper, string url, int launchType)
        {
            _wrapper = wrapper;
            // Returns true only when the dialog closes with OK; any other result, including
            // closing the window, counts as cancelled.
            return new InsertLinkDialog(this, wrapper, url, launchType)
            {
                Text = localizedDictionary[InsertLinkLocalization.StringId.eInsertLinkName]
            }.ShowDialog() == DialogResult.OK;
        }

        public void SetLocalizationDictionary(Dictionary<InsertLinkLocalization.StringId, string> newDictionary)
        {
            localizedDictionary = newDictionary;
        }
        /// <summary>
        /// Missing keys yield an empty string rather than throwing, unlike the title lookup above.
        /// </summary>
        public string GetLocaizedString(InsertLinkLocalization.StringId id)
        {
            if (localizedDictionary.ContainsKey(id))
            {
                return localizedDictionary[id];
            }
            return "";
        }

        /// <summary>
        /// Valid only after StartInsertLinkDialog has stored the wrapper; before that _wrapper is
        /// null.
        /// </summary>
        public System.Drawing.Image GetThumbnailForPage(string pageId, int w, int h)
        {
            return _wrapper.GetThumbnailForPage(pageId, w, h);
        }

        public string GetCurrentPage()
        {
            return _wrapper.GetCurrentPage();
        }
    }
}

/*
 * Exposes four icons. Each property access opens the assembly's embedded resource
 * "libInsertLink.Resources.<name>.ico" and builds a new Icon from it.
 */
using System.Drawing;

namespace libInsertLink.Properties
{
    /// <summary>
    /// The dialog's button icons, embedded from src/Resources (blank 24x24 placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Icon insert_hyperlink_24x24_icon => Load("insert_hyperlink_24x24_icon");
        internal static Icon link_to_page_24x24_icon => Load("link_to_page_24x24_icon");
        internal static Icon gallery_folder_24x24_icon => Load("gallery_folder_24x24_icon");
        internal static Icon attachments_24x24_icon => Load("attachments_24x24_icon");

        private static Icon Load(string name)
        {
            // The manifest name is the namespace prefix plus the given name and ".ico", so it must
            // match how the file is embedded.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("libInsertLink.Resources." + name + ".ico"))
            {
                return new Icon(stream);
            }
        }
    }
}

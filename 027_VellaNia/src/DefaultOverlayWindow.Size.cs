using DraveZo;

namespace VellaNia
{
    public partial class DefaultOverlayWindow
    {
        /// <summary>
        /// As SetToolbarSize(size), with the overlay menu then sized to the height of the screen the
        /// overlay is on (the browser wrappers of BrabeVan call this one).
        /// </summary>
        public void SetToolbarSize(ToolbarSize size, double screenHeight)
        {
            SetToolbarSize(size);
            overlayMenu.UpdateComponentSize(_displayUtils, screenHeight);
        }
    }
}

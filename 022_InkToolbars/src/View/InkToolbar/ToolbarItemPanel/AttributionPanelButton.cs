/*
 * Shows an icon on a toggle button, looked up in display resources by the key given at
 * construction. While the button is pressed by contact or hovered by the mouse, the icon swaps to
 * the same key's "Hot" image, and the normal image comes back on release or leave. Both images are
 * rebuilt at the current toolbar size on every UpdateComponentSize call, so that call must come
 * before the button is shown or touched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using DraveZo;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    public class AttributionPanelButton : BoardToggleButton, ISizingComponent
    {
        string _resourceKey;
        Image _normalStateImage;
        Image _hotStateImage;

        /// <summary>
        /// Leaves both images unset, so until UpdateComponentSize runs, contact or hover sets
        /// Content to null.
        /// </summary>
        public AttributionPanelButton(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        /// <summary>
        /// Builds the images right away at the given toolbar size, so the button is ready to show
        /// without a separate sizing call.
        /// </summary>
        public AttributionPanelButton(string resourceKey, DisplayUtils dispUtils, ToolbarSize size)
        {
            _resourceKey = resourceKey;

            UpdateComponentSize(dispUtils, size);
        }
        
        public string ResourceKey
        {
            get
            {
                return _resourceKey;
            }
        }
        
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double iconSize = (double)dispUtils.GetResource(size, "doubleAttributionToolIconsSize");

            // 
            // Normal..
            // 
            ImageSource imageSource = (ImageSource)dispUtils.GetResource(size, _resourceKey);
            // Only the normal image becomes Content here; the hot image is kept aside for the
            // contact and mouse overrides to swap in.
            _normalStateImage = new Image();
            _normalStateImage.Width = iconSize;
            _normalStateImage.Height = iconSize;
            _normalStateImage.Source = imageSource;
            this.Content = _normalStateImage;

            // 
            // Pressed..
            // 
            imageSource = (ImageSource)dispUtils.GetResource(size, _resourceKey + "Hot");
            // The pressed image's key is the same key with "Hot" appended; for example, a key "K"
            // loads "KHot".
            _hotStateImage = new Image();
            _hotStateImage.Width = iconSize;
            _hotStateImage.Height = iconSize;
            _hotStateImage.Source = imageSource;

            this.Style = (Style)dispUtils.GetResource(size, "AttributionTabStyle");
        }
        public override void OnContactDown(int contactId, Point pt, Size size)
        {
            base.OnContactDown(contactId, pt, size);
            this.Content = _hotStateImage;
        }       
        
        public override void OnContactUp(int contactId, Point pt, Size size)
        {
            this.Content = _normalStateImage;
            base.OnContactUp(contactId, pt, size);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            this.Content = _hotStateImage;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.Content = _normalStateImage;
            base.OnMouseLeave(e);
        }
    }
}

/*
 * Sizes the attribution row for a toolbar size. For the requested size it looks up an icon size, a
 * text style and a text width, and assigns each to the icon image or the name text block. Any
 * resource that is missing or of another type is skipped, and that property keeps its current
 * value.
 */
using System.Windows;
using System.Windows.Controls;

using DraveZo;
namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for AttrDisplay.xaml
    /// </summary>
    public partial class AttrDisplay : UserControl, ISizingComponent
    {
        public AttrDisplay()
        {
            this.InitializeComponent();
        }

        #region ISizingComponent

        /// <summary>
        /// Each of the three lookups is checked and applied on its own, so one missing resource
        /// does not stop the other two from being applied.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            object resourceObj;

            resourceObj = dispUtils.GetResource(size, "doubleAttributionIconSize");
            if (resourceObj != null && resourceObj is double)
            {
                imageAttributionIcon.Width = (double)resourceObj;
                imageAttributionIcon.Height = (double)resourceObj;
            }

            resourceObj = dispUtils.GetResource(size, "AttributionTextBlockStyle");
            if (resourceObj != null && resourceObj is Style)
            {
                textBlockAttributionName.Style = resourceObj as Style;
            }

            resourceObj = dispUtils.GetResource(size, "doubleFooterControlTextBlockWidth");
            if (resourceObj != null && resourceObj is double)
            {
                textBlockAttributionName.Width = (double)resourceObj;
            }
        }

        #endregion
    }
}

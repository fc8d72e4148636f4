using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// A toggled tool button specialized for width
    /// </summary>
    public class WidthSelectorButton : BoardToggleButton, ISizingComponent
    {
        /// <summary>
        /// Creates WidthSelector Button
        /// </summary>
        /// <param name="width">The width of the button in SBApplication pixels</param>
        public WidthSelectorButton(int width)
        {
            _width = width;
        }

        /// <summary>
        /// The SBApplication pen width of this button.
        /// </summary>
        public int PenWidth
        {
            get { return _width; }
        }

        #region Overrides 
        /// <summary>
        /// Sizes the button for the given toolbar size
        /// </summary>
        /// <param name="dispUtils"></param>
        /// <param name="size"></param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double imgSize = (double)dispUtils.GetResource(size, "penTrayWidthIconsSize");
            Image image = new Image();
            image.Width = imgSize;
            image.Height = imgSize;
            // The SB pen width is mapped to a PenSize, and that enum's name picks the icon key.
            // For example, a PenSize of Medium gives "penTrayWidthIcon_Medium".
            PenSize ps = ToolManagerHelper.GetInkToolPenWidthFromSB(_width);
            string key = string.Format("penTrayWidthIcon_{0}", ps.ToString());
            image.Source = dispUtils.GetResource(size, key) as ImageSource;
            this.Content = image;

            this.Style = (Style)dispUtils.GetResource(size, "ToolbarBoardWidthButtonStyle");
        }
        #endregion

        /// <summary>
        /// Returns whether this button matches a given tool, i.e. whether it should be selected when
        /// pen with this width is current
        /// </summary>
        /// <param name="tool">A tool to check</param>
        /// <returns>True if this button should be checked based on pen width</returns>
        public bool Matches(InkTool tool)
        {
            PolylineInkTool polylineTool = tool as PolylineInkTool;
            // Only polyline tools can match, and they must have the exact same width. Custom tools
            // and null always leave the button unchecked.
            return (polylineTool != null && _width == polylineTool.PenWidth);
        }
        /// <summary>
        /// Check or uncheck based on pen width match.
        /// </summary>
        /// <param name="tool">The new current tool to compare against</param>
        public void CheckOnMatch(InkTool tool)
        {
            this.IsChecked = Matches(tool);
        }


        #region Variables
        private int _width;
        #endregion
    }
}

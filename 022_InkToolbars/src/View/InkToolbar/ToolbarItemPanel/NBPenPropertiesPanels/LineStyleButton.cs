using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DraveZo;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
    /// <summary>
    /// The class for line style button in line properties panel
    /// </summary>
    public class LineStyleButton : BoardToggleButton, ISizingComponent
    {
        /// <summary>
        /// solid line, no dash array.
        /// </summary>
        private static double[] DashArrayNone = null;

        /// <summary>
        /// dots dash array.
        /// </summary>
        private static double[] DashArrayDots = new double[] { 1, 1 };

        /// <summary>
        /// big dash dash array.
        /// </summary>
        private static double[] DashArrayBigDash = new double[] { 3, 1 };

        /// <summary>
        /// dash dot style array.
        /// </summary>
        private static double[] DashArrayDashDot = new double[] { 3, 1, 1, 1 };

        /// <summary>
        /// dot dot dash stype dash array
        /// </summary>
        private static double[] DashArrayDotDotDash = new double[] { 3, 1, 1, 1, 1, 1 };

        // the dash array of button
        private List<double> _dashArray;
        private Image _btnImg;

        /// <summary>
        /// line style button constructor
        /// </summary>
        /// <param name="dashArray">the dash array of the button</param>
        public LineStyleButton(IEnumerable<double> dashArray)
        {
            // Copies the given sequence so the shared static dash arrays are never exposed through
            // DashArray; null stays null and means solid.
            _dashArray = dashArray != null ?  new List<double>(dashArray)  : null;

            _btnImg = new Image();
            Content = _btnImg;
        }
        
        /// <summary>
        /// dash array for line style
        /// </summary>
        /// <remarks>
        /// consist of length of alternative denotes and spaces,
        /// if is null,the style is real solid(negtive,so no space)
        /// </remarks>
        public List<double> DashArray
        {
            get { return _dashArray; }
        }

        #region ISizingComponent Members

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;
            Width = (double)dispUtils.GetResource(size, "LinePropsBtnWidth");
            Height = (double)dispUtils.GetResource(size, "LinePropsBtnHeight");
            double imgWidth = (double)dispUtils.GetResource(size, "LinePropsImageSize");
            _btnImg.Width = imgWidth;
            _btnImg.Height = imgWidth;
            string dashArrayResKey = GetResourceKeyForDashArray();
            _btnImg.Source = (ImageSource)dispUtils.GetResource(size, dashArrayResKey);
            Style = (Style)dispUtils.GetResource(size, "ToolbarBoardWidthButtonStyle");
        }

        #endregion

        /// <summary>
        /// get resource key for dash array.
        /// </summary>
        /// <returns>resource key</returns>
        private string GetResourceKeyForDashArray()
        {
            // Any array matching none of the known patterns, including null, gets the solid image.
            string resKey = "Solid";
            if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayDots)))
            {
                resKey = "Dots";
            }
            else if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayBigDash)))
            {
                resKey = "BigDash";
            }
            else if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayDashDot)))
            {
                resKey = "DashDot";
            }
            else if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayDotDotDash)))
            {
                resKey = "DotDotDash";
            }

            return "propertiesLineStyle" + resKey;
        }

        /// <summary>
        /// check on match of the dash array with the current tool.
        /// </summary>
        /// <param name="tool">tool</param>
        public void CheckOnMatch(InkTool tool)
        {
            IsChecked = Matches(tool);
        }

        /// <summary>
        /// It tests LineEnd rather than LineStyle support, so a tool without line endings never
        /// shows a checked style button.
        /// </summary>
        public bool Matches(InkTool tool)
        {
            if (tool != null && tool.SupportsProperty(InkTool.Property.LineEnd))
            {
                PolylineInkTool polylineTool = tool as PolylineInkTool;
                if (polylineTool != null)
                {
                    return PolylineInkTool.CompareDashArray(_dashArray, polylineTool.DashArray);
                }
            }

            return false;
        }

        /// <summary>
        /// Index 0 and any value outside 1 to 4 give null, which is the solid line.
        /// </summary>
        public static double[] GetLineStyle(int index)
        {
            switch (index)
            {
                case 1:
                    return DashArrayBigDash;
                case 2:
                    return DashArrayDots;
                case 3:
                    return DashArrayDashDot;
                case 4:
                    return DashArrayDotDotDash;
            }
            return DashArrayNone;
        }

    }
}

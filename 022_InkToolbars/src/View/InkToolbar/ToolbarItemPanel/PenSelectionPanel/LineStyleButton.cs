/*
 * A toggle button that shows one line-dash pattern as an image and reports whether a pen's dash
 * pattern matches it. The constructor keeps a copy of the pattern and merges an image resource
 * dictionary into the button's resources. UpdateComponentSize later sizes the button and looks up
 * the brush whose key is built from the pattern, so the rectangle stays unfilled until it is
 * called. CheckOnMatch and Matches compare the stored pattern with a tool's pattern. GetLineStyle
 * maps a numeric index to one of the shared static patterns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    public class LineStyleButton : BoardToggleButton, ISizingComponent
    {
        #region Private

        /// <summary>
        /// A null pattern stands for a solid line, and GetLineStyle returns it for any index
        /// outside 1 to 4.
        /// </summary>
        private static double[] DashArrayNone = null;
        /// <summary>
        /// GetLineStyle returns these same array instances rather than copies of them.
        /// </summary>
        private static double[] DashArrayDots = new double[] { 1, 1 };
        private static double[] DashArrayBigDash = new double[] { 3, 1 };
        private static double[] DashArrayDashDot = new double[] { 3, 1, 1, 1 };
        private static double[] DashArrayDotDotDash = new double[] { 3, 1, 1, 1, 1, 1 };

        /// <summary>
        /// Copy of the constructor's sequence, or null when none was given; this is the value
        /// compared against a tool's pattern in Matches.
        /// </summary>
        private List<double> _dashArray;

        private Rectangle _rect;

        #endregion

        #region Constructor/Destructor

        public LineStyleButton(IEnumerable<double> dashArray)
        {
            // Merging into this button's own resources lets TryFindResource in UpdateComponentSize
            // find the line_style_ brushes; when the lookup returns null nothing is merged.
            ResourceDictionary resourceDictionary = XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/pens_panel_images.xaml");
            if (resourceDictionary != null)
                this.Resources.MergedDictionaries.Add(resourceDictionary);
            // Copying into a new list means later changes to the caller's collection do not change
            // this button's pattern.
            _dashArray = dashArray != null ? new List<double>(dashArray) : null;

            // The rectangle's size and fill are set only in UpdateComponentSize.
            _rect = new Rectangle { };
            this.Content = _rect;
        }

        #endregion

        #region Public Properties

        public List<double> DashArray
        {
            get { return _dashArray; }
        }

        #endregion

        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // The casts throw if a resource is not a boxed double.
            this.Width = (double)dispUtils.GetResource(size, "LinePropsBtnWidth");
            this.Height = (double)dispUtils.GetResource(size, "LinePropsBtnHeight");
            double imageSize = (double)dispUtils.GetResource(size, "LinePropsImageSize");
            _rect.Width = imageSize;
            _rect.Height = imageSize;
            // TryFindResource returns null for a missing key, which leaves the rectangle unfilled.
            _rect.Fill = (Brush)TryFindResource(GetResourceKeyForDashArray());
            this.Style = (Style)dispUtils.GetResource(size, "ToolbarBoardWidthButtonStyle");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the brush key from the stored pattern, taking the first of the four patterns it
        /// equals; for example {3,1,1,1} gives "line_style_dash_dot", and a pattern matching none
        /// of them gives "line_style_solid".
        /// </summary>
        private string GetResourceKeyForDashArray()
        {
            string key = "line_style_";
            if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayDots)))
            {
                key += "dots";
            }
            else if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayBigDash)))
            {
                key += "big_dash";
            }
            else if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayDashDot)))
            {
                key += "dash_dot";
            }
            else if (PolylineInkTool.CompareDashArray(_dashArray, new List<double>(DashArrayDotDotDash)))
            {
                key += "dot_dot_dash";
            }
            else
            {
                key += "solid";
            }
            return key;
        }

        /// <summary>
        /// Check this button if it matches the current pen style, uncheck it otherwise.
        /// </summary>
        public void CheckOnMatch(InkTool tool)
        {
            IsChecked = Matches(tool);
        }

        /// <summary>
        /// Returns true only for a non-null tool that supports the DashArray property, is a
        /// PolylineInkTool, and has a dash array equal to this button's; every other tool gives
        /// false.
        /// </summary>
        public bool Matches(InkTool tool)
        {
            if (tool != null && tool.SupportsProperty(InkTool.Property.DashArray))
            {
                PolylineInkTool pTool = tool as PolylineInkTool;
                if (pTool != null)
                {
                    return PolylineInkTool.CompareDashArray(_dashArray, pTool.DashArray);
                }
            }
            return false;
        }

        /// <summary>
        /// Index 1 maps to the big dash and 2 to dots, which is not the order of the fields above;
        /// 0, negatives and values above 4 give null.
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
                default:
                    return DashArrayNone;
            }
        }
        #endregion
    }
}

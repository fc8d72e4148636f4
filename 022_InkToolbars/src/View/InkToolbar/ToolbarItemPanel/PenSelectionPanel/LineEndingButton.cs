/*
 * A toggle button that shows one line-ending marker icon, for either the start or the end of a
 * polyline, and checks itself when an ink tool uses that marker. The constructor merges the pens
 * image dictionary and sets an empty rectangle as content. UpdateComponentSize then sizes the
 * button, fills the rectangle with the marker's brush and applies the style. CheckOnMatch sets the
 * checked state from Matches.
 */
using VellaNia;
using DraveZo;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using MarkerStyle = VellaNia.Ink.MarkerStyle;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    public class LineEndingButton : InkToolbars.View.BoardAwareControls.BoardToggleButton, ISizingComponent
    {
        #region Fields.

        private MarkerStyle _markerStyle;
        private bool _bIsStart;
        /// <summary>
        /// The button's content; it stays unfilled until UpdateComponentSize assigns the icon
        /// brush.
        /// </summary>
        private Rectangle _rect;

        #endregion

        #region Public Properties.

        public MarkerStyle MarkerType
        {
            get { return _markerStyle; }
        }

        public bool IsStart
        {
            get { return _bIsStart; }
        }

        #endregion

        #region Constructors.

        public LineEndingButton(MarkerStyle markerStyle, bool bIsStart)
        {
            // Merging this dictionary lets the TryFindResource lookup in UpdateComponentSize find
            // the icon brushes; if it is null, nothing is merged and the lookup may return null,
            // leaving the rectangle empty.
            var dictionary = XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/pens_panel_images.xaml");

            if (dictionary != null)
            {
                Resources.MergedDictionaries.Add(dictionary);
            }
            _markerStyle = markerStyle;

            _bIsStart = bIsStart;

            _rect = new Rectangle();
            _rect.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

            Content = _rect;
        }

        #endregion

        #region Public Methods.

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            Width = (double)dispUtils.GetResource(size, "LinePropsBtnWidth");
            Height = (double)dispUtils.GetResource(size, "LinePropsBtnHeight");

            double imageSize = (double)dispUtils.GetResource(size, "LinePropsImageSize");

            _rect.Width = imageSize;
            _rect.Height = imageSize;

            string iconName = "line_end_";


            // The resource key is built from the marker, so StealthArrow and Arrow both give
            // "line_end_arrow", Spot gives "line_end_square", and None or any other value gives
            // "line_end_plain".
            switch (_markerStyle)
            {
                case MarkerStyle.Circle:
                    iconName += "circle";
                    break;
                case MarkerStyle.Diamond:
                    iconName += "diamond";
                    break;
                case MarkerStyle.Spot:
                    iconName += "square";
                    break;
                case MarkerStyle.StealthArrow:
                case MarkerStyle.Arrow:
                    iconName += "arrow";
                    break;
                case MarkerStyle.None:
                default:
                    iconName += "plain";
                    break;
            }

            Brush brush = TryFindResource(iconName) as Brush;

            _rect.Fill = brush;

            // End buttons reuse the start icon turned 180 degrees so the marker faces the other
            // way; _bIsStart never changes after construction, so the rotation is never cleared.
            if (!_bIsStart)
            {
                _rect.LayoutTransform = new RotateTransform(180);
            }


            // The style is reapplied on every resize call.
            Style = (Style)dispUtils.GetResource(size, "ToolbarBoardWidthButtonStyle");
        }

        public void CheckOnMatch(InkTool tool)
        {
            IsChecked = Matches(tool);
        }

        public bool Matches(InkTool tool)
        {
            // Only a PolylineInkTool that supports the MarkerStyle property can match; null or any
            // other tool leaves the button unchecked.
            if (tool != null && tool.SupportsProperty(InkTool.Property.MarkerStyle))
            {
                if (tool is PolylineInkTool)
                {
                    var polyline = tool as PolylineInkTool;

                    if (_bIsStart)
                    {
                        // A StealthArrow button also matches a marker that parses to Arrow, so a
                        // polyline whose start marker is Arrow checks the StealthArrow button.
                        return _markerStyle == Ink.StringToMarkerStyle(polyline.MarkerStart) ||
                            (_markerStyle == MarkerStyle.StealthArrow && Ink.StringToMarkerStyle(polyline.MarkerStart) == MarkerStyle.Arrow);
                    }
                    else
                    {
                        return _markerStyle == Ink.StringToMarkerStyle(polyline.MarkerEnd) ||
                            (_markerStyle == MarkerStyle.StealthArrow && Ink.StringToMarkerStyle(polyline.MarkerEnd) == MarkerStyle.Arrow);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The markers offered in the panel; Arrow is not listed, and the StealthArrow entry stands
        /// for it through the extra test in Matches.
        /// </summary>
        public static MarkerStyle[] LineEndingMarkerList =
        {
            MarkerStyle.None,
            MarkerStyle.Spot,
            MarkerStyle.Circle,
            MarkerStyle.Diamond,
            MarkerStyle.StealthArrow,
        };

        #endregion
    }
}

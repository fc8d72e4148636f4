/*
 * Provides a toggle button that shows one line-ending marker shape for either the start or the end
 * of a line, and reports whether an ink tool currently uses that marker. UpdateComponentSize sizes
 * the button and picks the shape image from resources, turning it around for end buttons.
 * CheckOnMatch sets the checked state by comparing the tool's marker strings with this button's
 * style. The button shows no picture until UpdateComponentSize has run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using InkToolbars.View.BoardAwareControls;
using static VellaNia.Ink;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
    public class LineEndingButton : BoardToggleButton, ISizingComponent
    {
        private MarkerStyle _markerStyle;
        private bool _bIsStart;
        private Image _btnImg;

        /// <summary>
        /// Five marker styles in display order. OpenArrow has no entry of its own because an end
        /// button for Arrow also matches a tool whose end marker is OpenArrow.
        /// </summary>
        public static MarkerStyle[] LineEndingMarkerList = new [] {
            MarkerStyle.Straight, MarkerStyle.Square, MarkerStyle.Circle, MarkerStyle.Diamond, MarkerStyle.Arrow
        };
        
        public MarkerStyle MarkerType { get { return _markerStyle; } }
        public bool IsStart { get { return _bIsStart; } }

        public LineEndingButton(MarkerStyle markerStyle, bool bIsStart) : base()
        {
            _markerStyle = markerStyle;
            _bIsStart = bIsStart;

            _btnImg = new Image();
            this.Content = _btnImg;
        }

        /// <summary>
        /// The new modifier hides the base member, so this code runs only when called through a
        /// LineEndingButton reference. The image source is rebuilt on every call.
        /// </summary>
        public new void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;

            // update components with resource values
            Width = (double)dispUtils.GetResource(size, "LinePropsBtnWidth");
            Height = (double)dispUtils.GetResource(size, "LinePropsBtnHeight");

            double dbImageSize = (double)dispUtils.GetResource(size, "LinePropsImageSize");
            _btnImg.Width = dbImageSize;
            _btnImg.Height = dbImageSize;

            string sBaseImgKey;

            // Any style not listed here falls to the default label and uses the plain image.
            // OpenArrow shares the Arrow image.
            switch (_markerStyle)
            {
                case MarkerStyle.Circle:
                    sBaseImgKey = "Circle";
                    break;

                case MarkerStyle.Diamond:
                    sBaseImgKey = "Diamond";
                    break;

                case MarkerStyle.Square:
                    sBaseImgKey = "Square";
                    break;

                case MarkerStyle.Arrow:
                case MarkerStyle.OpenArrow:
                    sBaseImgKey = "Arrow";
                    break;

                default:
                case MarkerStyle.Straight:
                    sBaseImgKey = "Plain";
                    break;
            }

            _btnImg.Source = (ImageSource)dispUtils.GetResource(size, "propertiesLineEnd" + sBaseImgKey);

            // End buttons show the same picture turned 180 degrees so the marker points the other
            // way, replacing the source set just above. The cast requires that resource to be a
            // BitmapImage.
            if (!_bIsStart)
            {
                BitmapImage bmi = (BitmapImage)dispUtils.GetResource(size, "propertiesLineEnd" + sBaseImgKey);
                RotateTransform rotation = new RotateTransform(180);
                TransformedBitmap TransformedBitmap = new TransformedBitmap(bmi, rotation);
                _btnImg.Source = TransformedBitmap;
            }

            Style = (Style)dispUtils.GetResource(size, "ToolbarBoardWidthButtonStyle");
        }
        
        public void CheckOnMatch(InkTool tool)
        {
            IsChecked = Matches(tool);
        }

        public bool Matches(InkTool tool)
        {
            // Returns false for a null tool, a tool without line-ending support, or a tool that is
            // not a PolylineInkTool. Start buttons need an exact match with MarkerStart after
            // StringToMarkerStyle converts it.
            if ((tool != null) && (tool.SupportsProperty(InkTool.Property.LineEndings)))
            {
                var polylineInk = tool as PolylineInkTool;
                if (polylineInk != null)
                {
                    if (_bIsStart)
                    {
                        return _markerStyle == StringToMarkerStyle(polylineInk.MarkerStart);
                    }
                    else
                    {
                        return (_markerStyle == StringToMarkerStyle(polylineInk.MarkerEnd)) ||
                            //Backwards-compatibility: historically tools that specify to use an arrow will use an open arrow
                            ((_markerStyle == MarkerStyle.Arrow) && StringToMarkerStyle(polylineInk.MarkerEnd) == MarkerStyle.OpenArrow);
                    }
                }
            }
            return false;
        }
    }
}

/*
 * Shows a square filled with one fixed color on a toggle button, and checks the button when a tool
 * or color passed to it carries that same color. The square's size and the button style come from
 * resource keys chosen at construction. They are applied only in UpdateComponentSize, so until
 * then the square has no explicit size and the button keeps its default style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DraveZo;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    public class ColorSelectorButton : BoardToggleButton, ISizingComponent
    {
        Color _color;
        Rectangle _rectColor;
        string _iconSizeResourceIdentifier;
        string _buttonStyleResourceIdentifier;

        /// <summary>
        /// The two keys default to the pen tray color icon size and the board color button style;
        /// other callers can pass their own keys.
        /// </summary>
        public ColorSelectorButton(Color color, string sizeResourceId = "penTrayColorIconsSize", string styleResourceId = "ToolbarBoardColorButtonStyle")
        {
            _color = color;
            _iconSizeResourceIdentifier = sizeResourceId;
            _buttonStyleResourceIdentifier = styleResourceId;
            _rectColor = new Rectangle();
            _rectColor.Fill = new SolidColorBrush(color);
            _rectColor.Margin = new Thickness(1);
            this.Content = _rectColor;
        }

        public Color Color
        {
            get
            {
                return _color;
            }
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double iconSize = (double)dispUtils.GetResource(size, _iconSizeResourceIdentifier);

            _rectColor.Width = iconSize;
            _rectColor.Height = iconSize;

            this.Style = (Style)dispUtils.GetResource(size, _buttonStyleResourceIdentifier);
        }

        /// <summary>
        /// Sets IsChecked to false as well as true, so calling it on every button in a group leaves
        /// only the matching ones checked.
        /// </summary>
        public void CheckOnMatch(object obj)
        {
            IsChecked = Matches(obj);
        }

        /// <summary>
        /// Compares with exact color equality, alpha included. Null, or any type other than
        /// PolylineInkTool, CustomInkTool or Color, gives false.
        /// </summary>
        public bool Matches(object obj)
        {
            if (obj != null)
            {
                //  Wants to use it at runtime we could make this an interface
                //  or abstract method.  For our purposes we are just desigining
                //  it for our known types.
                if (obj is PolylineInkTool)
                {
                    return (_color == (obj as PolylineInkTool).PenColor);
                }
                else if (obj is CustomInkTool)
                {
                    return (_color == (obj as CustomInkTool).Color);
                }
                else if (obj is Color)
                {
                    return (_color == (Color)obj);
                }
            }
            return false;
        }
    }
}

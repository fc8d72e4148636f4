/*
 * Shows a color as a filled ellipse inside a toggle button and checks the button when the current
 * ink tool's color matches it. The constructor's Init creates the ellipse with a transparent fill,
 * and the Color setter stores the color and replaces that fill. A button whose color stays at the
 * default Color works as a freehand slot instead. For that slot, SetCurrentTool paints in the
 * tool's color only when that color is outside the tool's basic palette, so the slot holds colors
 * that no fixed button shows. Buttons with a set color only toggle their checked state through
 * Matches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    /// <summary>
    /// Specialized toggled tool button for colors
    /// </summary>
    public class ColorButton : BoardToggleButton, ISizingComponent, IToolDisplayComponent
    {
        /// <summary>
        /// Creates a new ColorButton with no color set
        /// </summary>
        public ColorButton()
        {
            // Init must run before anything else reads _rectColor, because Show, the Color
            // property and SetCurrentTool all dereference it.
            Init();
        }

        #region ToolDisplayComponent

        /// <summary>
        /// Show Color
        /// </summary>
        public virtual void Show()
        {
            // The button is hidden only when no color was set and the ellipse still has its
            // initial transparent fill, that is, a freehand slot that SetCurrentTool has not yet
            // painted.
            if (_color == new Color() && _rectColor.Fill == System.Windows.Media.Brushes.Transparent)
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hide color
        /// </summary>
        public virtual void Hide()
        {
            if (_color == new Color())
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Instanciates common Component
        /// </summary>
        protected void Init()
        {
            // The ellipse is the visible swatch, and the Color setter and SetCurrentTool later
            // swap its Fill.
            _rectColor = new Ellipse();
            _rectColor.Fill = System.Windows.Media.Brushes.Transparent;
            _rectColor.Margin = new Thickness(1);
            Content = _rectColor;
        }

        /// <summary>
        /// The color for this color button, null for unset/dictionary of fancy pen
        /// </summary>
        public Color Color
        {
            get 
            {
                // When no color is set, the color is read back from the fill, so a freehand slot
                // reports whatever SetCurrentTool painted. Every fill assigned in this class is a
                // SolidColorBrush, which the cast relies on.
                if (_color == default(Color))
                {
                    return (_rectColor.Fill as SolidColorBrush).Color;
                }
                else
                {
                    return _color;
                }
            }
            set
            {
                _color = value;
                // While _rectPattern is set, the swatch stays transparent even though _color is
                // stored.
                _rectColor.Fill = _rectPattern != null ? System.Windows.Media.Brushes.Transparent : new SolidColorBrush(_color);
                // Freezing makes the new brush unmodifiable. The CanFreeze check avoids calling
                // Freeze on a brush that cannot be frozen.
                if (_rectColor.Fill.CanFreeze)
                {
                    _rectColor.Fill.Freeze();
                }
                // With a null tool, IsBasicColor falls through to the solid-pen palette, so only
                // Black, Blue, Red or Green force the button visible here. Any other color leaves
                // the visibility unchanged.
                if (IsBasicColor(null, _color))
                {
                    Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gets or sets if this is for colorpicker recents.
        /// </summary>
        public bool IsRecentPen
        {
            get { return _isRecentPen; }
            set { _isRecentPen = value; }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Sizes the button for the given toolbar size
        /// </summary>
        /// <param name="dispUtils"></param>
        /// <param name="size"></param>
        public virtual void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double imgSize = (double)dispUtils.GetResource(size, "pensColorButtonSize");
            if (_isRecentPen)
            {
                // Recent-pen buttons use the color picker's size key in place of the pen panel's.
                imgSize = (double)dispUtils.GetResource(size, "cpColorButtonSize");
            }

            _rectColor.Width = imgSize;
            _rectColor.Height = imgSize;

            this.Style = (Style)dispUtils.GetResource(size, "PenColorButtonStyle");
            this.Margin = _isRecentPen ? (Thickness)dispUtils.GetResource(size, "cpColorButtonMargin") : (Thickness)dispUtils.GetResource(size, "pensPanelColorButtonMargin");
        }
        #endregion

        #region Implement IColorToolButton
        /// <summary>
        /// Sets the current tool for the colorToolButton to render
        /// </summary>
        /// <param name="tool"></param>
        public virtual void SetCurrentTool(InkTool tool)
        {
            // A button with a fixed color never repaints. It only checks or unchecks against the
            // tool.
            if (_color != new Color())
            {
                CheckOnMatch(tool);
                return;
            }

            // We are an freehand color button going to update
            Color toolColor = GetToolColor(tool);
            // The slot is unchecked when the tool has no color or when a fixed button already
            // covers the color. For example, a solid pen in Red is basic, so the slot unchecks. A
            // solid pen in any color outside Black, Blue, Red and Green makes the slot visible,
            // checked and filled with that color.
            if (toolColor == new Color() || IsBasicColor(tool, toolColor))
            {
                this.IsChecked = false;
            }
            else
            {
                Visibility = Visibility.Visible;
                this.IsChecked = true;

                // Only the fill changes and _color stays default, so the button remains a freehand
                // slot and the Color getter returns this painted color.
                _rectColor.Fill = new SolidColorBrush(toolColor);
            }

        }
        #endregion

        #region Variables
        private Color _color;
        protected bool _isRecentPen = false;
        protected Rectangle _rectPattern;
        private Ellipse _rectColor;
        #endregion

        #region Color Matching

        /// <summary>
        /// Toggle this button based on whether the object is the color matched
        /// </summary>
        /// <param name="obj">InkTool or Color object</param>
        public void CheckOnMatch(object obj)
        {
            // A null input or one of any other type gives false, so the button unchecks.
            IsChecked = Matches(obj);
        }

        /// <summary>
        /// Returns whether this ColorButton matches obj
        /// </summary>
        /// <param name="obj">InkTool or Color</param>
        /// <returns></returns>
        public bool Matches(object obj)
        {
            // Custom tools match only when they are a paintbrush or crayon. Other custom tools
            // never match, even when their color is equal.
            if (obj != null)
            {
                if (obj is PolylineInkTool)
                {
                    return (_color == (obj as PolylineInkTool).PenColor);
                }
                else if (obj is CustomInkTool)
                {
                    CustomInkTool tool = (obj as CustomInkTool);
                    return ((tool.IsPaintbrush || tool.IsCrayon) && _color == tool.Color);
                }
                else if (obj is Color)
                {
                    return _color == (Color)obj;
                }
            }

            return false;
        }

        Color GetToolColor(InkTool tool)
        {
            PolylineInkTool polyTool = tool as PolylineInkTool;
            if ( polyTool != null )
            {
                return polyTool.PenColor;
            }

            CustomInkTool customTool = tool as CustomInkTool;
            if (customTool != null)
            {
                return customTool.Color;
            }

            // A tool that is neither kind yields the default Color, which SetCurrentTool treats as
            // having no color.
            return new Color();
        }

        /// <summary>
        /// The palette is chosen by tool type, and tool may be null. Highlighters use four
        /// highlighter colors. Paintbrush and crayon use Black, Blue, Red and FancyGreen. Any color
        /// counts as basic for a fancy pen. Every other case, including null, uses the solid-pen
        /// palette.
        /// </summary>
        bool IsBasicColor(InkTool tool, Color c)
        {
            PolylineInkTool polyTool = tool as PolylineInkTool;
            if (polyTool != null && polyTool.IsHighlighter)
            {
                return (c == PolylineInkTool.HighlighterYellow
                        || c == PolylineInkTool.HighlighterGreen
                        || c == PolylineInkTool.HighlighterMagenta
                        || c == PolylineInkTool.HighlighterCyan);
            }

            CustomInkTool customTool = tool as CustomInkTool;
            if (customTool != null)
            {
                // Paintbrush/Crayon share color palette
                if (customTool.IsPaintbrush || customTool.IsCrayon)
                {
                    return (c == PolylineInkTool.Black
                        || c == PolylineInkTool.Blue
                        || c == PolylineInkTool.Red
                        || c == CustomInkTool.FancyGreen);
                }
                else if (customTool.IsFancyPen)
                {
                    // Because a fancy pen's color is always treated as basic, the freehand slot
                    // never shows a fancy pen's color.
                    return true;
                }
            }

            // Solid pen is default else case
            return (c == PolylineInkTool.Black
                        || c == PolylineInkTool.Blue
                        || c == PolylineInkTool.Red
                        || c == PolylineInkTool.Green);
        }

        #endregion
    }
}

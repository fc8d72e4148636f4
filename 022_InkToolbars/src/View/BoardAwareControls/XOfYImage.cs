/*
 * Draws the text "x / y" in white over the base image, centred in the control, at a font size a
 * third of the control's height; a size update only asks for a redraw.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using DraveZo;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// Board-aware image that draws the page position "x / y" of a presentation over its image.
    /// </summary>
    public class XOfYImage : ClickableBoardImage
    {
        public uint x;
        public uint y;

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // For a height of 60 the font size is 20; below a height of 3 it stays at 1.0.
            FormattedText text = new FormattedText(string.Format("{0} / {1}", x, y), CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight, new Typeface("Segoe UI"), System.Math.Max(1.0, ActualHeight / 3.0), Brushes.White);
            dc.DrawText(text, new Point((ActualWidth - text.Width) / 2.0, (ActualHeight - text.Height) / 2.0));
        }
    }
}

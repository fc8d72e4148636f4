/*
 * Builds a toggle button that carries an image and a text label as dependency properties, which
 * start as null and an empty string. UpdateComponentSize fills both: the image gets a
 * resource-sized icon and the label a fixed color-selection caption. It then applies the office
 * color button style for the current toolbar size.
 */
using DraveZo;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    public class ColorSelectorOfficeButton : BoardToggleButton, ISizingComponent
    {
        /// <summary>
        /// The default is null, so no image is set until UpdateComponentSize runs.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
                "Image", typeof(Image), typeof(ColorSelectorOfficeButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
                "Label", typeof(string), typeof(ColorSelectorOfficeButton), new UIPropertyMetadata(""));

        public Image Image
        {
            get
            {
                return (Image)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }
        
        /// <summary>
        /// Creates a new Image on each call and replaces the previous one. The label is set to the
        /// same caption every time, whatever the size.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double iconSize = (double)dispUtils.GetResource(size, "penTrayOfficeColorButtonImageSize");

            Image image = new Image();
            image.Width = iconSize;
            image.Height = iconSize;
            image.Source = (ImageSource)dispUtils.GetResource(size, "penTrayOfficeColorButtonImageSource");
            Image = image;

            Label = StringConstants.STR_COLOR_SELECT;
            this.Style = (Style)dispUtils.GetResource(size, "ToolbarOfficeColorButtonStyle");
        }
    }
}

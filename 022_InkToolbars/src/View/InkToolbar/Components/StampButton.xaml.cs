/*
 * Provides a toggle button that shows a stamp tool's image cropped to a circle. Setting `Stamp` or
 * changing the toolbar size rebuilds the button's content. That content is a rectangle clipped by
 * an ellipse and filled with the image, centred and cropped to a square. The rebuild uses the
 * `DisplayUtils` and size cached by the last size change and does nothing until one has been
 * given. `CheckOnMatch` checks the button when its stamp equals a given tool.
 */
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for StampButton.xaml
    /// </summary>
    public partial class StampButton : BoardToggleButton, ISizingComponent
    {
        private StampInkTool _stamp;
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        public StampButton() : base()
        {
        }

        #region Public methods / properties

        public StampInkTool Stamp
        {
            get { return _stamp; }
            // Before the first `UpdateComponentSize`, this stores the stamp without drawing
            // anything. The image appears once sizing arrives.
            set { _stamp = value; UpdateComponentSizeInternal(_dispUtils, _size); }
        }

        public int Index { get; set; }

        #endregion

        #region ISizingComponent

        public void CheckOnMatch(InkTool tool)
        {
            // A null stamp always leaves the button unchecked. Otherwise the result comes from the
            // stamp's `Equals`.
            this.IsChecked = (_stamp != null && _stamp.Equals(tool));
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // The content is rebuilt only on the first call or when the size changes. The same
            // size with another `DisplayUtils` is ignored.
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;
                UpdateComponentSizeInternal(_dispUtils, _size);
            }
        }

        /// <summary>
        /// The parameters are not used; the body reads the cached `_dispUtils` and `_size` fields.
        /// </summary>
        private void UpdateComponentSizeInternal(DisplayUtils dispUtils, ToolbarSize size)
        {
            if (_dispUtils == null) return;

            // Forcing left-to-right keeps a right-to-left layout from mirroring the stamp image.
            this.FlowDirection = FlowDirection.LeftToRight;
            double iconSize = (double)_dispUtils.GetResource(_size, "doubleToolPropertiesIconsSize");
            Rectangle content = new Rectangle();
            content.Width = iconSize;
            content.Height = iconSize;
            double halfSize = iconSize / 2.0;
            // The ellipse fills the square icon, so the image shows as a circle of diameter
            // `iconSize`.
            EllipseGeometry clipGeometry = new EllipseGeometry(new System.Windows.Point(halfSize, halfSize), halfSize, halfSize);
            content.Clip = clipGeometry;

            if (_stamp != null && _stamp.ImageSource != null)
            {
                double imageWidth = _stamp.ImageSource.Width;
                double imageHeight = _stamp.ImageSource.Height;
                // An image with a zero width or height is skipped, which avoids dividing by zero.
                // The rectangle then has no fill.
                if (imageWidth > 0 && imageHeight > 0)
                {
                    // This is essentially same as the stamp INoteDocumentObject properties
                    Rect viewPortRect = new Rect(0, 0, 1, 1); // Default values
                    if (imageHeight > imageWidth)
                    {
                        // The longer side is cropped to the length of the shorter one, centred, in
                        // relative units. For example, a 100 × 200 image gives inset (200 - 100) /
                        // 400 = 0.25 and extent 0.5, so the viewbox is (0, 0.25, 1, 0.5). A square
                        // image keeps the full (0, 0, 1, 1) viewbox.
                        double inset = ((imageHeight - imageWidth) / (2.0 * imageHeight));
                        double extent = imageWidth / imageHeight;
                        viewPortRect = new Rect(0, inset, 1, extent);
                    }
                    else if (imageWidth > imageHeight)
                    {
                        double inset = ((imageWidth - imageHeight) / (2.0 * imageWidth));
                        double extent = imageHeight / imageWidth;
                        viewPortRect = new Rect(inset, 0, extent, 1);
                    }

                    var imageBrush = new ImageBrush(_stamp.ImageSource);
                    imageBrush.Viewbox = viewPortRect;
                    imageBrush.Stretch = Stretch.UniformToFill;
                    content.Fill = imageBrush;
                }
            }

            // Both margins are resource values multiplied by the size factor for the current
            // toolbar size.
            double margin = (double)_dispUtils.GetResource(_size, "doubleStampIconMargin") * _dispUtils.GetSizeFactor(_size);
            content.Margin = new Thickness(margin);
            margin = (double)_dispUtils.GetResource(_size, "doubleStampButtonMargin") * _dispUtils.GetSizeFactor(_size);
            this.Content = content;
            this.Margin = new Thickness(margin);
            this.Style = _dispUtils.GetResource(_size, "StampButtonStyle") as Style;
        }

        #endregion
    }
}

/*
 * Lays out a row of page navigation image buttons in a five-column grid, with sizes and pictures
 * taken from the DisplayUtils resources for a ToolbarSize. UpdateComponentSize does all the sizing
 * and image setup, and GetRequiredSize only reports the Width and Height it left behind, so the
 * update has to run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using InkToolbars;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for NBNavigationPanel.xaml
    /// </summary>
    public partial class NBNavigationPanel : UserControl, IToolbarItemPanel
    {
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        public NBNavigationPanel()
        {
            InitializeComponent();
        }

        #region IButtonPanel Members

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }

        #endregion

        #region ISizingComponent
        /// <summary>
        /// Both arguments are ignored; before the first UpdateComponentSize this returns whatever
        /// Width and Height held beforehand.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            return new Size(this.Width, this.Height);
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;
            // Each of these unboxing casts throws if the resource is missing (null) or isn't a
            // boxed double.
            double dim = (double)dispUtils.GetResource(_size, "gridSize");
            double pad = (double)dispUtils.GetResource(size, "doubleEraserPanelPadding");
            // The panel width comes from its own resource, so it need not equal the column sum
            // below.
            this.Width = (double)dispUtils.GetResource(_size, "doubleWheelRowWidth");

            // The outer columns carry the padding: with dim 40 and pad 5 the columns are 45, 40,
            // 40, 40, 45, a total of 210.
            col1.Width = new GridLength(dim + pad);
            col2.Width = new GridLength(dim);
            col3.Width = new GridLength(dim);
            col4.Width = new GridLength(dim);
            col5.Width = new GridLength(dim + pad);

            // One grid cell plus padding above and below, e.g. 40 + 2 * 5 = 50.
            this.Height = dim + 2 * pad;
            SetupNavigationButtons(dispUtils, size);
        }
        #endregion

        private void SetupNavigationButtons(DisplayUtils dispUtils, ToolbarSize size)
        {
            SetupPressedStateImages(fullscreen_InsertPage, "FullScreenToolbarInsertPage", dispUtils, size);
            SetupPressedStateImages(fullscreen_DeletePage, "FullScreenToolbarDeletePage", dispUtils, size);
            SetupPressedStateImages(fullscreen_FitToWidth, "FullScreenToolbarFitToWidth", dispUtils, size);
            SetupPressedStateImages(fullscreen_FitToHeight, "FullScreenToolbarFitToHeight", dispUtils, size);
            SetupPressedStateImages(fullscreen_Undo, "FullScreenToolbarUndo", dispUtils, size);
        }

        /// <summary>
        /// Loads the normal picture from the resource name and the pressed picture from name +
        /// "Hot". A missing or non-image resource leaves that picture as it was. The icon size
        /// resource must be a double or the cast throws.
        /// </summary>
        private void SetupPressedStateImages(BoardAwareControls.ClickableBoardImage image, string name, DisplayUtils dispUtils, ToolbarSize size)
        {
            object resource = dispUtils.GetResource(size, name);
            if(resource != null && resource is System.Windows.Media.ImageSource)
            {
                image.Source = resource as System.Windows.Media.ImageSource;
                // Keeps NormalImageSource in step with the Source that was just shown.
                image.NormalImageSource = image.Source;
            }
            resource = dispUtils.GetResource(size, name + "Hot");
            if (resource != null && resource is System.Windows.Media.ImageSource)
            {
                image.PressedImageSource = resource as System.Windows.Media.ImageSource;
            }
            double iconSize = (double)dispUtils.GetResource(size, "doubleFullScreenToolbarIconSize");
            image.Width = iconSize;
            image.Height = iconSize;
        }

        private void fullscreen_InsertPage_Click(object sender, EventArgs e)
        {
        }

        private void fullscreen_DeletePage_Click(object sender, EventArgs e)
        {
        }

        private void fullscreen_FitToHeight_Click(object sender, EventArgs e)
        {
        }

        private void fullscreen_FitToWidth_Click(object sender, EventArgs e)
        {
        }

        private void fullscreen_Undo_Click(object sender, EventArgs e)
        {
        }


        public void WheelToggle()
        {
        }
    }
}

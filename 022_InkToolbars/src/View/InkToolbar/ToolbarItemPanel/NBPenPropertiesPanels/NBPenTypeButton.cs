/*
 * Toggle button for choosing a notebook pen type. It shows the pen's image and label side by side
 * in a four-column grid: left space, image, gap and auto-width text. The first constructor only
 * builds the empty grid and leaves sizing to a later UpdateComponentSize call; the second sizes
 * the button at once. UpdateComponentSize fills the grid from resources chosen by toolbar size and
 * the config's ResourceKey. Matches defers to the pen config to decide whether this button
 * represents the given tool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DraveZo;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
    /// <summary>
    /// This class is to represent a pen type button.
    /// </summary>
    internal class NBPenTypeButton : BoardToggleButton, ISizingComponent
    {
        #region Private Members

        /// <summary>
        /// pen tool config, keep the tool creator and tool state
        /// </summary>
        private NotebookPenToolConfig _penToolConfig;

        // for localization
        private DisplayUtils _dispUtils;
        /// <summary>
        /// Kept with _dispUtils from the last sizing call.
        /// </summary>
        private ToolbarSize _size;
        /// <summary>
        /// Grid used as the button's Content; CreateContentGrid must run before
        /// UpdateComponentSize, which indexes its columns 0 to 2.
        /// </summary>
        private Grid _contentGrid;

        #endregion

        #region Public properties

        public NotebookPenToolConfig PenToolConfig
        {
            get { return _penToolConfig; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the empty grid only; nothing is sized or shown until UpdateComponentSize is
        /// called.
        /// </summary>
        public NBPenTypeButton(NotebookPenToolConfig config)
        {
            CreateContentGrid();
            _penToolConfig = config;
        }

        /// <summary>
        /// Config is assigned before UpdateComponentSize, which reads its ResourceKey and
        /// PenTypeLabel.
        /// </summary>
        public NBPenTypeButton(NotebookPenToolConfig config, DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;
            _penToolConfig = config;
            CreateContentGrid();
            UpdateComponentSize(dispUtils, size);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Defines the four columns; the widths of the first three are set in UpdateComponentSize,
        /// and the text column sizes to its content.
        /// </summary>
        private void CreateContentGrid()
        {
            _contentGrid = new Grid();
            _contentGrid.HorizontalAlignment = HorizontalAlignment.Left;
            _contentGrid.VerticalAlignment = VerticalAlignment.Center;
            _contentGrid.ShowGridLines = false;

            ColumnDefinition colSpaceLeft = new ColumnDefinition();
            ColumnDefinition colImg = new ColumnDefinition();
            ColumnDefinition colSpace = new ColumnDefinition();
            ColumnDefinition colText = new ColumnDefinition();
            colText.Width = GridLength.Auto;
            _contentGrid.ColumnDefinitions.Add(colSpaceLeft);
            _contentGrid.ColumnDefinitions.Add(colImg);
            _contentGrid.ColumnDefinitions.Add(colSpace);
            _contentGrid.ColumnDefinitions.Add(colText);

            RowDefinition row = new RowDefinition();
            _contentGrid.RowDefinitions.Add(row);
        }

        #endregion

        #region ISizingComponent Memebers

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;
            _dispUtils = dispUtils;
            _size = size;

            Height = (double)dispUtils.GetResource(size, "penTypeBtnHeight");
            Width = (double)dispUtils.GetResource(size, "penTypeBtnWidth");
            _contentGrid.ColumnDefinitions[0].Width = new GridLength((double)dispUtils.GetResource(size, "penTypeLeftSpace"));
            double imgSize = (double)dispUtils.GetResource(size, "penTypeSize");
            _contentGrid.ColumnDefinitions[1].Width = new GridLength(imgSize);
            // The image key is built from the config, for example ResourceKey "shape" looks up
            // "penTypeImage_shape".
            ImageSource btnImage = (ImageSource)dispUtils.GetResource(size, "penTypeImage_" + _penToolConfig.ResourceKey);
            Image img = new Image();
            img.Width = imgSize;
            img.Height = imgSize;
            img.Source = btnImage;
            _contentGrid.Children.Add(img);
            Grid.SetColumn(img, 1);

            double space = (double)dispUtils.GetResource(size, "penTypeBtnSpace");
            _contentGrid.ColumnDefinitions[2].Width = new GridLength(space);

            TextBlock typeText = new TextBlock();

            LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();
            // With no localization instance, the code falls back to an empty code, which selects
            // the normal label style.
            string ISO = localizationUtils != null ? localizationUtils.GetISO_2Letter().ToLower() : "";
            // The listed two-letter language codes get a smaller label style; every other language
            // uses the normal one.
            if (ISO == "fr" || ISO == "ru" ||ISO == "fi" || ISO == "es" || ISO == "it" || ISO == "et" || ISO == "da" || ISO == "ms" || ISO == "pt" || ISO == "el" || ISO == "nb")
            {
                typeText.Style = (Style)dispUtils.GetResource(size, "PenTypeButtonNameSmallerStyle");

            }
            else
            {
                typeText.Style = (Style)dispUtils.GetResource(size, "PenTypeButtonNameStyle");
            }
            // The text width is the button width minus the image, the gap and 2 more units; for
            // example 120 - 32 - 6 - 2 = 82. The left space column is not subtracted.
            typeText.Width = Width - imgSize - space - 2;
            typeText.Text = _penToolConfig.PenTypeLabel;
            // The shape pen switches to a shorter label only at Tiny and Small sizes.
            if (_penToolConfig.ResourceKey == "shape")
            {
                if (size == ToolbarSize.Tiny || size == ToolbarSize.Small)
                {
                    typeText.Text = StringConstants.STR_SHORT_SHAPE_PEN;
                }
            }
            _contentGrid.Children.Add(typeText);
            Grid.SetColumn(typeText, 3);
            Content = _contentGrid;
            Style = (Style)dispUtils.GetResource(size, "NBToolbarPenTypeButtonStyle");
        }
        #endregion
 
        #region Public methods

        /// <summary>
        /// Checks whether this button's tool matches the given tool
        /// </summary>
        /// <returns>If this button's Tool matches the SelectedTool (Used for highlighting the selected tool)</returns>
        public bool Matches(InkTool tool)
        {
            // A null tool never matches; otherwise the config decides, and the result is used to
            // highlight the selected pen type.
            return tool != null && _penToolConfig.Matches(tool);
        }

        #endregion
    }
}

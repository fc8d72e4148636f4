using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using DraveZo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Button for a tool set selector that displays the tool set icon
    /// </summary>
    public class ToolSetSelectorButton : BoardToggleButton, ISizingComponent
    {
        /// <summary>
        /// Creates a new ToolSetSelectorButton 
        /// </summary>
        /// <param name="toolSet">The tool set displayed by this button</param>
        /// <exception cref="ArgumentException">Thrown for null toolSet</exception>
        public ToolSetSelectorButton(ToolSet toolSet)
        {
            // A null tool set is rejected with ArgumentException rather than
            // ArgumentNullException.
            if (toolSet == null)
            {
                throw new ArgumentException("Cannot create ToolSetSelectorButton for null ToolSet");
            }
            _toolSet = toolSet;
            // The tool set is also stored in Tag so that code working with the generic button can
            // get it back without a cast to this type.
            Tag = _toolSet;
        }

        #region Properties

        /// <summary>
        /// The ToolSet represented by thie button's image content.
        /// </summary>
        public ToolSet ToolSet
        {
            get { return _toolSet; }
        }

        #endregion

        #region overrides
        /// <summary>
        /// Sizes the button for the given toolbar size
        /// </summary>
        /// <param name="dispUtils"></param>
        /// <param name="size"></param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            double width = (double)dispUtils.GetResource(size, "penTrayToolSetIconsSize");
            // A new Image is built on every resize. The icon key is the tool set's ResourceKey
            // with "_Icon" added, and a missing or non-image resource leaves Source null.
            _image = new Image();
            _image.Width = _image.Height = width;
            _image.Source = dispUtils.GetResource(size, _toolSet.ResourceKey + "_Icon") as ImageSource;
            Content = _image;

            this.Style = (Style)dispUtils.GetResource(size, "ToolbarBoardColorButtonStyle");
        }
        #endregion

        #region Variables
        private Image _image;
        private ToolSet _toolSet;
        #endregion
    }
}

/*
 * Provides a toggle button that stands for one notebook pen preset config. It shows the config's
 * image at a size taken from the toolbar resources, and says whether a given ink tool matches that
 * config.
 */
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using System.Windows;
using System.Windows.Controls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    public class NotebookPenPresetButton : BoardToggleButton, ISizingComponent
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only through PenToolConfig.
        /// </summary>
        NotebookPenConfig _penToolConfig; 

        public NotebookPenPresetButton(NotebookPenConfig config)
        {
            _penToolConfig = config;
            EnableHorizontalScroll = true;
        }

        #region Properties

        public NotebookPenConfig PenToolConfig
        {
            get { return _penToolConfig; }
        }
        #endregion        

        #region ISizingComponent Members

        /// <summary>
        /// Builds a new Image on every call and replaces the button's previous content with it.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;
            double resourceSize = (double)dispUtils.GetResource(size, "penTypeSize");

            Image imageControl = new Image();
            imageControl.Width = resourceSize;
            imageControl.Height = resourceSize;

            imageControl.Source = _penToolConfig.GetImageSource(dispUtils, size);

            Content = imageControl;
            Style = (Style) dispUtils.GetResource(size, "NBToolbarPenPresetButtonStyle"); 
        }

        #endregion

        /// <summary>
        /// A null tool returns false without consulting the config.
        /// </summary>
        public bool Matches(InkTool tool)
        {
            return ((null != tool) && _penToolConfig.Matches(tool));
        }
    }
}

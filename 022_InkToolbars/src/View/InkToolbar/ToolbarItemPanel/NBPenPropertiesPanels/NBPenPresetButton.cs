using System.Windows;
using System.Windows.Controls;
using DraveZo;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
    /// <summary>
    /// The pen preset button for selecting the notebook pen.
    /// </summary>
    public class NBPenPresetButton : BoardToggleButton, ISizingComponent
    {
        #region Private Members

        /// <summary>
        /// pen tool config, keep the tool creator and tool state
        /// </summary>
        private NotebookPenConfig _penToolConfig;

        #endregion

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        public NBPenPresetButton(NotebookPenConfig config)
        {
            _penToolConfig = config;
            // Pressing a preset enables horizontal scrolling through BoardToggleButton's
            // EnableHorizontalScroll.
            EnableHorizontalScroll = true;
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// The pen tool config of this button
        /// </summary>
        public NotebookPenConfig PenToolConfig
        {
            get { return _penToolConfig; }
        }

	    #endregion

        #region ISizingComponent Members
        /// <summary>
        /// Each call builds a new Image, so the content always matches the latest size.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;
            double penImgSize = (double)dispUtils.GetResource(size, "penTypeSize");
            Image img = new Image();
            img.Width = penImgSize;
            img.Height = penImgSize;
            img.Source = _penToolConfig.GetImageSource(dispUtils, size);
            Content = img;
            Style = (Style)dispUtils.GetResource(size, "NBToolbarPenPresetButtonStyle");
        }

        #endregion

        /// <summary>
        /// A null tool never matches; the decision otherwise rests with the config.
        /// </summary>
        public bool Matches(InkTool tool)
        {
            return tool != null && _penToolConfig.Matches(tool);
        }
    }
}

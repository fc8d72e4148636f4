using System.Linq;
using DraveZo;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using System.Windows.Media;
using InkToolbars.Model.ToolsetConfig;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Command selector image button for the toolbar.
    /// </summary>
    public class CommandSelectorButton : ClickableBoardImage, ISizingComponent
    {
        /// <summary>
        /// Holds command information relevant to the button.  The button
        /// will use properties from the command to specify how to draw the 
        /// command, and also how to handle the click event..
        /// </summary>
        private CommandData _command;

        /// <summary>
        /// Constructor for the CommandSelectorButton.
        /// </summary>
        /// <param name="command">The command data</param>
        public CommandSelectorButton(CommandData command)
        {
            _command = command;
        }

        /// <summary>
        /// Updates the component size of the button.  Using the Default image sources for the button.
        /// </summary>
        /// <param name="dispUtils">Holds display utilities for the button.</param>
        /// <param name="size">The toolbar size we are using, we use the width resource to define the button size.</param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // set the size for the button
            double displayWidth = (double)dispUtils.GetResource(size, "penTrayWidthIconsSize");

            // The icon name in the command data is used as the resource key, and the pressed image
            // uses the same key with "Hot" appended.
            string defaultIcon = _command.icon;
            ImageSource normalImageSource = (ImageSource)dispUtils.GetResource(size, defaultIcon);
            NormalImageSource = normalImageSource;

            string pressedIcon = defaultIcon + "Hot";
            ImageSource pressedImageSource = (ImageSource)dispUtils.GetResource(size, pressedIcon);
            PressedImageSource = pressedImageSource;

            // The button is kept square, using the width icon size for both sides.
            this.Width = displayWidth;
            this.Height = displayWidth;
        }

        /// <summary>
        /// Property for the command data.
        /// </summary>
        public CommandData CommandData { get { return _command; } }
    }
}

using System.Collections.Generic;
using InkToolbars.View;
using DraveZo;
using System.Windows.Media;
using InkToolbars.View.InkToolbar;

namespace InkToolbars
{
    /// <summary>
    /// A color-to-toolbar Dictionary we use in ToolbarMapper.
    /// </summary>
    class ColorToolbarMap : Dictionary<Color, ExtendedToolbarWindow>
    {
        /// <summary>
        /// Parameterless constructor; keys use Color's value equality, so two toolbars cannot share
        /// one color.
        /// </summary>
        public ColorToolbarMap() : base() { }
    }
}

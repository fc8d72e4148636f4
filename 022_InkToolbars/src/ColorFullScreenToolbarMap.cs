/*
 * Maps each color to its full-screen toolbar window, one window per color.
 */
using InkToolbars.View.FullScreenToolbar;
using System.Collections.Generic;
using System.Windows.Media;

namespace InkToolbars
{
    class ColorFullScreenToolbarMap : Dictionary<Color, FullScreenToolbarWindow>
    {
    }
}

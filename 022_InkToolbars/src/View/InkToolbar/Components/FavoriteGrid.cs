/*
 * A BoardGrid with an almost transparent brush (alpha 1), which lets WPF hit-test its empty areas.
 */
using System.Windows.Media;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.Components
{
    class FavoriteGrid : BoardGrid
    {
        public FavoriteGrid()
        {
            this.Background = new SolidColorBrush(Color.FromArgb(1, 1, 1, 1));
        }
    }
}

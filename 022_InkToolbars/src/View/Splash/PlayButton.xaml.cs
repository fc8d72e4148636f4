/*
 * A BoardGrid-based play button: releasing a mouse button on it calls RaiseClickEvent with the
 * pointer position relative to the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.Splash
{
    public partial class PlayButton : BoardGrid
    {
        public PlayButton()
        {
            InitializeComponent();
        }

        private void BoardGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            RaiseClickEvent(e.GetPosition(this), 0);
        }
    }
}

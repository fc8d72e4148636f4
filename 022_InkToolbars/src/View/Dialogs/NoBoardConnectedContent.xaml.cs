/*
 * Content panel for the no-board-connected dialog. On each UpdateComponentSize call forwarded by
 * the host, it sets the title and message from StringConstants. It also applies font size and
 * style resources for the given toolbar size, so text and styling are refreshed together.
 */
using System.Windows.Controls;

namespace InkToolbars.View.Dialogs
{
    /// <summary>
    /// Interaction logic for NoBoardConnectedContent.xaml
    /// </summary>
    public partial class NoBoardConnectedContent : UserControl, DraveZo.ISizingComponent
    {
        public NoBoardConnectedContent()
        {
            InitializeComponent();
        }

        public void UpdateComponentSize(DraveZo.DisplayUtils displayUtils, DraveZo.ToolbarSize toolbarSize)
        {
            tbTitle.Text = DraveZo.StringConstants.STR_SMART_INK;
            tbTitle.FontSize = (double)displayUtils.GetResource(toolbarSize, "doubleDialogTitleFontSize");
            tbTitle.Style = (System.Windows.Style)displayUtils.GetResource(toolbarSize, "DialogTitleStyle");

            tbContent.Text = DraveZo.StringConstants.STR_BOARD_UNCONNECTED_MESSAGE;
            tbContent.FontSize = (double)displayUtils.GetResource(toolbarSize, "doubleDialogLabelFontSize");
            tbContent.Style = (System.Windows.Style)displayUtils.GetResource(toolbarSize, "LabelTextStyle");
        }
    }
}

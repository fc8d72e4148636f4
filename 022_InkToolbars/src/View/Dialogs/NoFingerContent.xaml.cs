/*
 * Content panel for the finger-ink dialog. The board flag passed at construction chooses which
 * message the sizing call shows, alongside the title and the size-dependent font and style
 * resources.
 */
using System.Windows.Controls;

namespace InkToolbars.View.Dialogs
{
    /// <summary>
    /// Interaction logic for NoFingerContent.xaml
    /// </summary>
    public partial class NoFingerContent : UserControl, DraveZo.ISizingComponent
    {
        private bool _connectedBoard;

        public NoFingerContent(bool connectedBoard)
        {
            _connectedBoard = connectedBoard;
            InitializeComponent();
        }

        public void UpdateComponentSize(DraveZo.DisplayUtils displayUtils, DraveZo.ToolbarSize toolbarSize)
        {
            tbTitle.Text = DraveZo.StringConstants.STR_SETTINGS_FINGER_INK_TITLE;
            // True selects the message for a connected board and false the no-board variant. The
            // flag stays fixed for the life of this panel.
            tbContent.Text = _connectedBoard ? DraveZo.StringConstants.STR_NO_FINGER_TEXT : DraveZo.StringConstants.STR_NO_FINGER_TEXT_NOBOARD;

            tbTitle.FontSize = (double)displayUtils.GetResource(toolbarSize, "doubleDialogTitleFontSize");
            tbTitle.Style = (System.Windows.Style)displayUtils.GetResource(toolbarSize, "DialogTitleStyle");

            tbContent.FontSize = (double)displayUtils.GetResource(toolbarSize, "doubleDialogLabelFontSize");
            tbContent.Style = (System.Windows.Style)displayUtils.GetResource(toolbarSize, "LabelTextStyle");
        }
    }
}

using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    /// <summary>Which side of a popout panel its arrow attaches to.</summary>
    public enum AttachmentPointDirection { Top, Right, Bottom }

    public enum PenSelectionDialogMode { Selecting, Creating, Editing }

    /// <summary>How an editor closed; the pen and stamp editors' names for adding and replacing equal Create and Update.</summary>
    public enum PenSelectionDialogCloseAction { Cancel, Create, Update, AddAccept = Create, EditAccept = Update, AddMarkerOrStampAsFavorite = Create, EditMarkerOrStampFavorite = Update }

    public delegate void PenSelectionDialogClosedHandler(object sender, PenSelectionDialogClosedEventArgs e);

    /// <summary>
    /// Content shown in a PopoutMenuWindow: where it attaches, and the show/hide and board-input
    /// notifications the window passes on.
    /// </summary>
    public interface IPopoutPanel
    {
        AttachmentPointDirection AttachmentPointDirection { get; }
        double AttachmentPointOffset { get; set; }
        void Showing();
        void PanelHiding();
        void AddingAsChild(ToolbarConsumer consumer);
        void RemovingAsChild(ToolbarConsumer consumer);
    }
}

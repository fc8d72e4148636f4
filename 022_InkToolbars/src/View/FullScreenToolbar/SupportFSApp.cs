/*
 * Enumerates the full-screen applications this toolbar handles: NB and PPT.
 */
namespace InkToolbars.View.FullScreenToolbar
{
    public enum SupportFSApp
    {
        NB,
        PPT,
    }
}

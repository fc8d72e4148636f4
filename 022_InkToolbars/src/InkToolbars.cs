/*
 * Declares a contract for hiding during a screen capture and restoring afterward.
 */
namespace InkToolbars
{
    public interface IScreenCaptureLaucher
    {
        void HideForCapture();
        void RestoreFromHidingForCapture();
    }


}

/*
 * Declares the three dock movement states: still, under half, or more than half.
 */
namespace InkToolbars.View.InkToolbar.Components
{
  public enum DockMovingStat
  {
    Still,
    LessHalf,
    MoreThanHalf
  }

}

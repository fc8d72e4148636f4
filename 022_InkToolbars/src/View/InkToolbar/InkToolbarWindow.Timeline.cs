/*
 * Declares the callback for a finished toolbar window animation, taking one boolean flag.
 */
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using InkToolbars.View.InkToolbar.Components;
using System.Windows.Media.Animation;

namespace InkToolbars.View.InkToolbar
{
  internal delegate void WindowAnimationCompletedHandler(bool bWasArriving);
}

/*
 * Declares the callback for fade changes: an enabled flag and a time.
 */
using System.Windows.Controls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
  public delegate void FadePropertiesChangeHandler(bool bEnabled, int fadeTime);
}

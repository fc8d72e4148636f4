/*
 * Declares the three properties panel modes and the delegate signatures for title button presses
 * and for line style, line ending and thickness changes; it holds no logic of its own.
 */
using InkToolbars.View.InkToolbar.Components;
using static VellaNia.Ink;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
  // Panel Titlebar
  public enum NBPenPropertiesMode { Selector, Creator, Editor }
  public delegate void PropertiesPanelTitleBtnHandler(NBPenPropertiesMode mode);
}

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
  // Creator/editor panel
  public delegate void LineStyleChangedHandler(System.Collections.Generic.List<double> dashArray);
  public delegate void LineEndingChangedHandler(bool bIsStart, MarkerStyle markerStyle);
  public delegate void LineThicknessChangedHandler(int lineThickness);
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for OverlayMenu.xaml
    /// </summary>
    public partial class OverlayMenu : UserControl, ISizingComponent
    {
        private ToolbarSize _showSize;
        private DisplayUtils _displayUtils;

        /// <summary>
        /// Update the size and style of the menu components
        /// </summary>
        public void UpdateComponentSize(DisplayUtils displayUtils, ToolbarSize size)
        {
            this._displayUtils = displayUtils;
            this._showSize = size;
            // Each GetResource result is cast directly, so a missing or wrongly typed resource
            // throws here.
            menuImage.Width = (double)this._displayUtils.GetResource(this._showSize, "OverlayIndicatorWidth");
            menuImage.Height = (double)this._displayUtils.GetResource(this._showSize, "OverlayIndicatorHeight");
            captureInk.Width = (double)this._displayUtils.GetResource(this._showSize, "CaptureWidth");
            captureInk.Height = (double)this._displayUtils.GetResource(this._showSize, "CaptureHeight");
            disableInk.Width = (double)this._displayUtils.GetResource(this._showSize, "DisableInkWidth");
            disableInk.Height = (double)this._displayUtils.GetResource(this._showSize, "DisableInkHeight");
            clearInk.Width = (double)this._displayUtils.GetResource(this._showSize, "ClearInkWidth");
            clearInk.Height = (double)this._displayUtils.GetResource(this._showSize, "ClearInkHeight");
            overlayMenuButton.Style = (Style)this._displayUtils.GetResource(this._showSize, "OverlayMenuMainButtonStyle");
            captureInkButton.Style = clearInkButton.Style = disableInkButton.Style = (Style)this._displayUtils.GetResource(this._showSize, "OverlayMenuButtonStyle");
            clearInkLabel.Style = captureInkLabel.Style = disableInklabel.Style = (Style)this._displayUtils.GetResource(this._showSize, "OverlayLabelStyle");
            
            // Set the size of the connector triangle and its position.
            double w = (double)this._displayUtils.GetResource(this._showSize, "vConnectorWidth");
            // The connector is a triangle w wide and w/2 tall, pointing up at the menu button.
            polyConnectorV.Width = w;
            polyConnectorV.Height = w/2;

            List<Point> vertexList = new List<Point>();
            vertexList.Add(new Point(0, w/2));
            vertexList.Add(new Point(w, w/2));
            vertexList.Add(new Point(w/2, 0));
            // The first vertex is repeated to close the outline.
            vertexList.Add(new Point(0, w/2));

            polyConnectorV.Points = new PointCollection(vertexList);

            // The right margin lines the triangle up under the centre of the menu image, plus 2;
            // with a 40 wide image and w of 10 it is 17.
            polyConnectorV.Margin = new Thickness(0, 0, (menuImage.Width - w) / 2 + 2, 0);
            
            // Disable ink is hidden for notes only when sizing runs, so IsForNote has to be set
            // before UpdateComponentSize.
            if (IsForNote)
            {
                disableInkButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}

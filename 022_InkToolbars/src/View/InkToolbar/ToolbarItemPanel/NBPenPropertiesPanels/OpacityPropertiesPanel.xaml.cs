/*
 * Shows and edits pen transparency through a 0–10 slider and small ellipse indicators, and turns
 * slider moves into tool-change XML raised through ToolChanged. Setting CurrentTool moves the
 * slider to the tool's transparency and records that value in _lastSetTransparency. The
 * ValueChanged handler compares each new value against this record, so a programmatic move does
 * not send a change. UpdateComponentSize applies size-specific styles and dimensions and stores
 * the highlight brush used while an opacity button is touched.
 */
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using DraleRix;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
	/// <summary>
	/// Interaction logic for OpacityPropertiesPanel.xaml
	/// </summary>
	public partial class OpacityPropertiesPanel : BoardGrid, ISizingComponent
	{
		public event FadePropertiesChangeHandler FadePropertiesChanged;
		public event ToolbarToolSelectedWithXMLHandler ToolChanged;

		/// <summary>
		/// Slider value last set from the tool; NaN until a tool is assigned.
		/// </summary>
		private double _lastSetTransparency = double.NaN;

		private InkTool _inkTool;
		private Brush _selectedBrush;

		public OpacityPropertiesPanel()
		{
			this.InitializeComponent();
		}

		public InkTool CurrentTool 
		{
			get
			{
				return this._inkTool;
			}
			set
			{
				// Every assignment resyncs the slider and indicator immediately.
				this._inkTool = value;
				this.UpdateToMatchCurrentTool();
			}
		}

		#region ISizingComponent Members

		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			this.FlowDirection = dispUtils.FlowDirection;

			this.sliderOpacity.Style = (Style)dispUtils.GetResource(size, "toolbarSliderStyle");
			this.outlineBorder.Style = (Style)dispUtils.GetResource(size, "toolPropertiesBorderStyle");

			double currentOpacityIndicatorContainerSize = (double)dispUtils.GetResource(size, "currentOpacityIndicatorContainerSize");
			double currentOpacityEllipseSize = (double)dispUtils.GetResource(size, "currentOpacityEllipseSize");
			// The "less" and "more" buttons share these ellipse and container sizes.
			double doubleEllipseSize = (double)dispUtils.GetResource(size, "doubleEllipseSize");
			double doubleEllipseContainserSize = (double)dispUtils.GetResource(size, "doubleEllipseContainserSize");
			double opacityIndicatorStrokeThickness = (double)dispUtils.GetResource(size, "opacityIndicatorStrokeThickness");

			this.currentOpacityIndicatorContainer.Width = currentOpacityIndicatorContainerSize;
			this.currentOpacityIndicatorContainer.Height = currentOpacityIndicatorContainerSize;
			this.ellipseBgrIndicator.Width = currentOpacityEllipseSize;
			this.ellipseBgrIndicator.Height = currentOpacityEllipseSize;
			this.ellipseBgrIndicator.StrokeThickness = opacityIndicatorStrokeThickness;

			this.ellipseForeIndicator.Width = currentOpacityEllipseSize;
			this.ellipseForeIndicator.Height = currentOpacityEllipseSize;
			this.ellipseForeIndicator.StrokeThickness = opacityIndicatorStrokeThickness;

			this.opacityLessContainer.Width = doubleEllipseContainserSize;
			this.opacityLessContainer.Height = doubleEllipseContainserSize;
			this.opacityLessBgrIndicator.Width = doubleEllipseSize;
			this.opacityLessBgrIndicator.Height = doubleEllipseSize;
			this.opacityLessBgrIndicator.StrokeThickness = opacityIndicatorStrokeThickness;

			this.opacityLessForeIndicator.Width = doubleEllipseSize;
			this.opacityLessForeIndicator.Height = doubleEllipseSize;
			this.opacityLessForeIndicator.StrokeThickness = opacityIndicatorStrokeThickness;

			this.opacityMoreContainer.Width = doubleEllipseContainserSize;
			this.opacityMoreContainer.Height = doubleEllipseContainserSize;
			this.opacityMoreBgrIndicator.Width = doubleEllipseSize;
			this.opacityMoreBgrIndicator.Height = doubleEllipseSize;
			this.opacityMoreBgrIndicator.StrokeThickness = opacityIndicatorStrokeThickness;

			this.opacityMoreForeIndicator.Width = doubleEllipseSize;
			this.opacityMoreForeIndicator.Height = doubleEllipseSize;
			this.opacityMoreForeIndicator.StrokeThickness = opacityIndicatorStrokeThickness;

			this.opacityMoreContainer.Margin = (Thickness)dispUtils.GetResource(size, "opacityMoreMargin");
			this.sliderOpacity.Margin = (Thickness)dispUtils.GetResource(size, "opacitySliderMargin");

			this.currentOpacityIndicatorBorder.Style = (Style)dispUtils.GetResource(size, "currentOpacityIndicatorBorderStyle");

			// Kept for opacityContainer_IsTouchedChanged; until this runs the touch highlight is
			// null.
			this._selectedBrush = (Brush)dispUtils.GetResource(size, "AmpHighlightBlue");
		}

		#endregion

		private void UpdateToMatchCurrentTool()
		{
			// Tools without a color property leave the slider untouched.
			if (!this._inkTool.SupportsProperty(InkTool.Property.Color))
				return;

			if (this._inkTool.SupportsProperty(InkTool.Property.Opacity))
			{
				this.sliderOpacity.IsEnabled = true;
				double opacityStamp = 0;
				// Only polyline tools report an opacity; other tools that support opacity fall
				// through with 0, giving slider 0 and a fully opaque indicator.
				if (this._inkTool is PolylineInkTool)
				{
					opacityStamp = 1 - (_inkTool as PolylineInkTool).Opacity;	// Fill our other opacity property (between 0 - 1)
				}
				// Example: pen opacity 0.7 gives stamp 0.3, slider 3, indicator opacity 0.7.
				this._lastSetTransparency = opacityStamp * 10;			// Fill our other slider value (between 0 - 10) 
				this.sliderOpacity.Value = opacityStamp * 10;
				this.ellipseForeIndicator.Opacity = 1 - opacityStamp;
			}
			else 
			{
				this.sliderOpacity.Value = 0;
				this.sliderOpacity.IsEnabled = false;
			}
		}

		private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// A value close to the one set from the tool (checked with Near and 0.01) is treated
			// as self-caused and sends nothing.
			if (_lastSetTransparency.Near(e.NewValue, 0.01))
			{
				// If we initiated this, for example from selecting a different pen, don't reset to it.
				return;
			}

			// Example: the user moves the slider to 5, so 0.5 goes to ReplaceOpacity. A slider of
			// 2 would give 0.8.
			double transparency = (10 - e.NewValue) / 10; // Fill transparency (between 0-1) with inverted sliderOpacity Vlaue
			if (this._inkTool != null && this._inkTool.SupportsProperty(InkTool.Property.Color))
			{
				string toolChangeXML = this._inkTool.CreationXML;
				// With no creation XML there is nothing to rewrite, so no change is raised.
				if (!string.IsNullOrEmpty(toolChangeXML))
				{
					toolChangeXML = ToolChangeXMLUtilities.ReplaceOpacity(toolChangeXML, transparency);
					this.SendToolChange(toolChangeXML);
				}
			}
		}

		private void OnFadePropertiesChanged(bool fadeEnabled, int fadeTime)
		{
			if (this.FadePropertiesChanged != null)
			{
				this.FadePropertiesChanged(fadeEnabled, fadeTime);
			}
		}

		protected void SendToolChange(string toolXML)
		{
			if (this.ToolChanged != null)
			{
				this.ToolChanged(null, toolXML);
			}
		}

		private void imgOpacityMore_Click(object sender, EventArgs e)
		{
			// The "more" button lowers the slider value, which raises the resulting opacity by one
			// LargeChange step.
			sliderOpacity.Value -= sliderOpacity.LargeChange;
		}

		private void imgOpacityLess_Click(object sender, EventArgs e)
		{
			sliderOpacity.Value += sliderOpacity.LargeChange;
		}


		private void sliderOpacity_CurrentValueChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Updates the indicator while dragging, using the same formula as the value sent with
			// the tool change.
			double transparency = (10 - (double)e.NewValue) / 10; // Fill transparency (between 0-1) with inverted sliderOpacity Vlaue
			this.ellipseForeIndicator.Opacity = transparency;
		}

		private void opacityContainer_IsTouchedChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			BoardGrid grid = sender as BoardGrid;
			// Highlights the touched container with the stored brush and clears it when the touch
			// ends; the sender must be a BoardGrid.
			grid.Background = (bool)e.NewValue ? this._selectedBrush : null;
		}
	}
}

/*
 * Provides a toggle button for one of eight fixed pen widths, chosen by index, showing the
 * matching line-weight image. Matches compares that width with the PenWidth of a polyline or
 * custom ink tool; CheckOnMatch sets the checked state from it. Example: index 3 means width 6 and
 * image key "propertiesLineWeight3".
 */
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
	public class WidthItemButton : BoardToggleButton, ISizingComponent
	{
		private int _index;

		/// <summary>
		/// The index must be 0–7; any other value throws IndexOutOfRangeException when PenWidth is
		/// read.
		/// </summary>
		public WidthItemButton(int index)
		{
			this._index = index;
		}

		public int PenWidth
		{
			get
			{
				return _penWidths[this._index];
			}
		}

		#region ISizingComponent Members

		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			this.FlowDirection = dispUtils.FlowDirection;

			this.Width = (double)dispUtils.GetResource(size, "LinePropsBtnWidth");
			this.Height = (double)dispUtils.GetResource(size, "LinePropsBtnHeight");
			double lpImgSz = (double)dispUtils.GetResource(size, "LinePropsImageSize");

			Image lpImg = new Image();
			lpImg.Width = lpImgSz;
			lpImg.Height = lpImgSz;

			// The image key follows the index, so there must be one image per entry in _penWidths.
			string key = string.Format("propertiesLineWeight{0}", this._index.ToString());
			lpImg.Source = dispUtils.GetResource(size, key) as ImageSource;

			this.Content = lpImg;

			this.Style = (Style)dispUtils.GetResource(size, "ToolbarBoardWidthButtonStyle");
		}

		#endregion

		public void CheckOnMatch(InkTool tool)
		{
			this.IsChecked = this.Matches(tool);
		}

		public bool Matches(InkTool tool)
		{
			// Null tools, tools without a width property and tool types other than polyline or
			// custom never match.
			if(tool != null && tool.SupportsProperty(InkTool.Property.Width))
			{
				PolylineInkTool polyTool = tool as PolylineInkTool;
				if(polyTool != null)
				{
					return this.PenWidth == polyTool.PenWidth;
				}

				CustomInkTool custTool = tool as CustomInkTool;
				if(custTool != null && custTool.SupportsProperty(InkTool.Property.Width))
				{
					return this.PenWidth == custTool.PenWidth;
				}
			}

			return false;
		}



		#region Pen Width Stuff

		/// <summary>
		/// Widths by index, in ascending order.
		/// </summary>
		static int[] _penWidths = { 1, 2, 3, 6, 10, 15, 21, 28 };
		
		#endregion
	}

}

using System;
using System.Collections.Generic;

namespace libProperties2
{
	public struct ThicknessSelectorLine
	{
		public float Thickness { get; set; }
	}

	/// <summary>
	/// Keeps SelectedIndex and SelectedWidth consistent; setting either updates the other and
	/// reports the width to the host.
	/// </summary>
	public class ThicknessSelectorViewModel : ElementViewModelBase
	{
		private int _selectedIndex;
		private float _selectedWidth;

		public List<ThicknessSelectorLine> ThicknessItems { get; set; }

		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				if (value != _selectedIndex)
				{
					_selectedIndex = value;
					// Index must lie within ThicknessItems or this throws.
					_selectedWidth = ThicknessItems[_selectedIndex].Thickness;
					OnPropertyChanged("SelectedIndex");
					OnPropertyChanged("SelectedWidth");
					// The width is truncated to an int before reporting, e.g. 2.9 becomes 2.
					NotebookWrapper.OnPropertyChanged(ControlId, (int)_selectedWidth);
				}
			}
		}

		public float SelectedWidth
		{
			get { return _selectedWidth; }
			set
			{
				if (value != _selectedWidth)
				{
					_selectedWidth = value;
					// Matches within 0.05; with no match the index becomes -1 while the width is
					// kept.
					_selectedIndex = ThicknessItems.FindIndex(t => Math.Abs(t.Thickness - _selectedWidth) < 0.05);
					OnPropertyChanged("SelectedWidth");
					OnPropertyChanged("SelectedIndex");
					NotebookWrapper.OnPropertyChanged(ControlId, (int)_selectedWidth);
				}
			}
		}

		/// <summary>
		/// Widths are whole numbers, so each stored thickness is integral.
		/// </summary>
		public ThicknessSelectorViewModel(uint controlId, INotebookWrapper wrapper, List<int> Widths) : base(wrapper, controlId)
		{
			ThicknessItems = new List<ThicknessSelectorLine>();
			foreach(var width in Widths)
			{
				ThicknessItems.Add(new ThicknessSelectorLine
				{
					Thickness = width
				});
			}
		}
	}
}

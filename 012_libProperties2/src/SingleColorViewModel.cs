using System.Windows.Media;

namespace libProperties2
{
	/// <summary>
	/// A toggle with a colour: a colour change reaches the host only while the toggle is checked.
	/// </summary>
	public class SingleColorViewModel : ToggleViewModel
	{
		private Color _selectedColor;
		public Color SelectedColor
		{
			get { return _selectedColor; }
			set
			{
				if(!_selectedColor.Equals(value))
				{
					_selectedColor = value;
					OnPropertyChanged("SelectedColor");
					if(IsChecked)
					{
						// Sends the new colour itself, not an index.
						NotebookWrapper.OnPropertyChanged(ControlId, SelectedColor);
					}
				}
			}
		}

		public SingleColorViewModel(Color startupColor, uint controlId, INotebookWrapper wrapper) : base(controlId, wrapper)
		{
			OnValueChanged = new CommandDelegate(
				command =>
				{
					NotebookWrapper.OnPropertyChanged(ControlId, SelectedColor);
				}
			);
			// Starts checked; the field is then set directly so no notification fires during
			// construction.
			IsChecked = true;
			_selectedColor = startupColor;
		}
	}
}

/*
 * Holds the fill option's two pattern colours, their caption strings and the pattern index, and
 * raises a change notification for each. While the option is checked, a change to either colour or
 * to the index sends all three values to the host through NotebookWrapper. The caption strings
 * never reach the host. OnValueChanged sends the same three values whenever it runs.
 */
using System.Windows.Media;

namespace libProperties2
{
	/// <summary>
	/// Pattern fill option of the fill group, with the captions of its two colour pickers. The
	/// host gets both colours and the pattern index (0..52 of TextureStyleChooser) when the option
	/// is checked, and on each pattern chosen while it is checked.
	/// </summary>
	public class BackgroundPatternSelectorViewModel : ToggleViewModel
	{
		private Color _foregroundColor = Colors.Black;
		public Color ForegroundColor
		{
			get { return _foregroundColor; }
			set
			{
				// Setting the same colour again raises nothing and sends nothing.
				if (!_foregroundColor.Equals(value))
				{
					_foregroundColor = value;
					OnPropertyChanged("ForegroundColor");
					// While unchecked, the new value is only stored here.
					if (IsChecked)
					{
						// All three values always go together, so the host gets a matching colour
						// pair and index. The defaults are Black, White and 0.
						NotebookWrapper.OnPropertyChanged(ControlId, ForegroundColor, BackgroundColor, SelectedIndex);
					}
				}
			}
		}

		private Color _backgroundColor = Colors.White;
		public Color BackgroundColor
		{
			get { return _backgroundColor; }
			set
			{
				if (!_backgroundColor.Equals(value))
				{
					_backgroundColor = value;
					OnPropertyChanged("BackgroundColor");
					if (IsChecked)
					{
						NotebookWrapper.OnPropertyChanged(ControlId, ForegroundColor, BackgroundColor, SelectedIndex);
					}
				}
			}
		}

		private int _selectedIndex;
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				if (_selectedIndex != value)
				{
					_selectedIndex = value;
					OnPropertyChanged("SelectedIndex");
					if (IsChecked)
					{
						NotebookWrapper.OnPropertyChanged(ControlId, ForegroundColor, BackgroundColor, SelectedIndex);
					}
				}
			}
		}

		private string _foregroundColorString;
		public string ForegroundColorString
		{
			get { return _foregroundColorString; }
			set
			{
				if (_foregroundColorString != value)
				{
					_foregroundColorString = value;
					OnPropertyChanged("ForegroundColorString");
				}
			}
		}

		private string _backgroundColorString;
		public string BackgroundColorString
		{
			get { return _backgroundColorString; }
			set
			{
				if (_backgroundColorString != value)
				{
					_backgroundColorString = value;
					OnPropertyChanged("BackgroundColorString");
				}
			}
		}

		public BackgroundPatternSelectorViewModel(uint controlId, INotebookWrapper wrapper) : base(controlId, wrapper)
		{
			// The command ignores its argument and sends the current values.
			OnValueChanged = new CommandDelegate(command =>
			{
				NotebookWrapper.OnPropertyChanged(ControlId, ForegroundColor, BackgroundColor, SelectedIndex);
			});
		}
	}
}

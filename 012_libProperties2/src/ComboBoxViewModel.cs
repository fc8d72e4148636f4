using System.Collections.ObjectModel;

namespace libProperties2
{
	/// <summary>
	/// Value only accepts strings already in Values; anything else, or any set before Values
	/// exists, is ignored.
	/// </summary>
	public class ComboBoxViewModel : ElementViewModelBase
	{
		private string _value;
		public string Value
		{
			get { return _value; }
			set
			{
				if (_values == null)
					return;
				if (!_values.Contains(value))
					return;
				if (_value == null || !_value.Equals(value))
				{
					_value = value;
					OnPropertyChanged("Value");
					NotebookWrapper.OnPropertyChanged(ControlId, Value);
				}
			}
		}

		private ObservableCollection<string> _values;
		public ObservableCollection<string> Values
		{
			get { return _values; }
			set
			{
				if (_values != value)
				{
					_values = value;
					OnPropertyChanged("Values");
				}
			}
		}

		private bool _isEnabled;
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (value != _isEnabled)
				{
					_isEnabled = value;
					OnPropertyChanged("IsEnabled");
				}
			}
		}

		private int _selectedIndex;
		public int SelectedIndex
		{
			get => _selectedIndex;
			set
			{
				// Values below -1 are ignored. -1 is stored and reported but leaves Value
				// unchanged.
				if (value != _selectedIndex && -1 <= value)
				{
					_selectedIndex = value;
					OnPropertyChanged("SelectedIndex");
					// The host is told the index here, and then again by OnValueChanged when the
					// index maps to an item.
					NotebookWrapper.OnPropertyChanged(ControlId, value);
					if (_values != null && 0 <= _selectedIndex && _selectedIndex < _values.Count)
					{
						// Written to the field so the Value setter's membership check and
						// duplicate report are skipped.
						_value = _values[_selectedIndex];
						OnValueChanged.Execute(null);
					}
				}
			}
		}
		public ComboBoxViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
			OnValueChanged = new CommandDelegate(
				c =>
				{
					NotebookWrapper.OnPropertyChanged(ControlId, Value);
				});
		}
		/// <summary>
		/// A null command falls back to reporting Value to the host, the same as the other
		/// constructor.
		/// </summary>
		public ComboBoxViewModel(CommandDelegate command, uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
			if (command != null)
			{
				OnValueChanged = command;
			}
			else
			{
				OnValueChanged = new CommandDelegate(
					c =>
					{
						NotebookWrapper.OnPropertyChanged(ControlId, Value);
					});
			}
		}

		/// <summary>
		/// The first string added becomes Value without any notification. Duplicates are not added.
		/// </summary>
		public void AddString(string newstring)
		{
			if (_values == null)
			{
				Values = new ObservableCollection<string>();
			}

			if (_value == null)
			{
				_value = newstring;
			}

			if (!Values.Contains(newstring))
			{
				Values.Add(newstring);
			}
		}

		/// <summary>
		/// Clears the items and the selection, so a refilled list can select again.
		/// </summary>
		public void ResetContent()
		{
			if (Values != null)
			{
				Values.Clear();
			}
			_value = null;
			_selectedIndex = -1;
		}

		/// <summary>
		/// Throws if no items were ever added.
		/// </summary>
		public int GetCount()
		{
			return Values.Count;
		}

		/// <summary>
		/// With items, returns Value's position, or -1 if absent; otherwise the stored index.
		/// </summary>
		public int GetCurrentSelection()
		{
			if (_values != null)
			{
				return _values.IndexOf(_value);
			}

			return _selectedIndex;
		}

		public int SetCurrentSelection(int selection)
		{
			SelectedIndex = selection;
			return selection;
		}

		public void SetNewItem(string windowText)
		{
			if (Values == null)
			{
				Values = new ObservableCollection<string>();
			}

			if (!Values.Contains(windowText))
			{
				Values.Add(windowText);
			}

			SelectString(windowText);
		}

		/// <summary>
		/// Returns -1 without changing the selection when the string is absent; throws if Values is
		/// null.
		/// </summary>
		public int SelectString(string strParam)
		{
			int index = Values.IndexOf(strParam);
			if (-1 == index)
			{
				return index;
			}
			SetCurrentSelection(index);
			return index;
		}
	}
}

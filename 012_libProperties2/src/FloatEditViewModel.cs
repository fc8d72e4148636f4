namespace libProperties2
{
	/// <summary>
	/// Number updates silently; only writes through NumberNotifier notify the host.
	/// </summary>
	public class FloatEditViewModel : ElementViewModelBase
	{
		private float _number;

		public float Number
		{
			get { return _number; }
			set
			{
				if (_number != value)
				{
					_number = value;
					OnPropertyChanged("Number");
					OnPropertyChanged("NumberNotifier");
				}
			}
		}

		/// <summary>
		/// Binding target for the edit box; NaN input is replaced by 1.0.
		/// </summary>
		public float NumberNotifier
		{
			get { return Number; }
			set
			{
				if (float.IsNaN(value))
				{
					value = 1.0f;
				}

				if (Number != value)
				{
					Number = value;
					OnPropertyChanged("NumberNotifier");
					// Reports a fixed 0; the host reads the value itself.
					NotebookWrapper.OnPropertyChanged(ControlId, 0);
				}
			}
		}
		public FloatEditViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
		}
	}

}

namespace libProperties2
{
	/// <summary>
	/// Pattern fill option of the fill group, with the captions of its two colour pickers.
	/// </summary>
	public class BackgroundPatternSelectorViewModel : ElementViewModelBase
	{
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

		public BackgroundPatternSelectorViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
		}
	}
}

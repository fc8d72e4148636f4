namespace libProperties2
{
	/// <summary>
	/// The text lives only in this view model; the host is told a change happened with a fixed
	/// value of 0.
	/// </summary>
	public class TextEditViewModel : ElementViewModelBase
	{
		private string _text;
		public string Text
		{
			get { return _text; }
			set
			{
				if (_text != value)
				{
					_text = value;
					OnPropertyChanged("Text");
				}
			}
		}

		public TextEditViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
			OnValueChanged = new CommandDelegate(
				command =>
				{
					NotebookWrapper.OnPropertyChanged(ControlId, 0);
				}
			);
		}
	}
}

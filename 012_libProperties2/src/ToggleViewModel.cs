using System;
namespace libProperties2
{
	/// <summary>
	/// Base for on/off controls; changing IsChecked alone does not notify the host, only the
	/// OnValueChanged command does.
	/// </summary>
	public class ToggleViewModel : ElementViewModelBase
	{
		private bool _checked;
		public bool IsChecked
		{
			get { return _checked; }
			set
			{
				if(_checked != value)
				{
					_checked = value;
					OnPropertyChanged("IsChecked");
				}
			}
		}

		public ToggleViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
			OnValueChanged = new CommandDelegate(
				command =>
				{
					// Reports 1 when checked and 0 when not.
					NotebookWrapper.OnPropertyChanged(ControlId, Convert.ToInt32(_checked));
				}
			);
		}
	}
}

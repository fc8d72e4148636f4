using System.Windows;

namespace libProperties2
{
	/// <summary>
	/// Common part of every control view model: the host's callback surface, the control id the
	/// host knows the control by, a caption and a visibility.
	/// </summary>
	public abstract class ElementViewModelBase : ObservableObject
	{
		public INotebookWrapper NotebookWrapper { get; }
		public uint ControlId { get; }

		/// <summary>
		/// Set by each control to report its current value to the host.
		/// </summary>
		public CommandDelegate OnValueChanged { get; set; }

		private string _name;
		public string Name
		{
			get { return _name; }
			set
			{
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		private Visibility _visibility;
		public Visibility Visibility
		{
			get { return _visibility; }
			set
			{
				if (_visibility != value)
				{
					_visibility = value;
					OnPropertyChanged("Visibility");
				}
			}
		}

		protected ElementViewModelBase(INotebookWrapper wrapper, uint controlId)
		{
			NotebookWrapper = wrapper;
			ControlId = controlId;
		}

		public INotebookWrapper GetNotebookWrapper()
		{
			return NotebookWrapper;
		}

		/// <summary>
		/// Collapsed when hidden, so a hidden control leaves no gap.
		/// </summary>
		public void Show(bool show)
		{
			Visibility = show ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}

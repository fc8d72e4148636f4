using System;


namespace libProperties2
{
	public class TransparencyDraggerViewModel : ElementViewModelBase
	{
		private int _position;

		/// <summary>
		/// Every change is reported at once to the host, including steps from the commands.
		/// </summary>
		public int Position
		{
			get { return _position; }
			set 
			{
				if (_position != value)
				{
					_position = value;
					OnPropertyChanged("Position");
					NotebookWrapper.OnPropertyChanged(ControlId, _position);
				}
			}
		}

		private string _increaseTooltip;
		public string IncreaseTooltip
		{
			get { return _increaseTooltip; }
			set 
			{
				if (_increaseTooltip != value)
				{
					_increaseTooltip = value;
					OnPropertyChanged("IncreaseTooltip");
				}
			}
		}

		private string _decreaseTooltip;
		public string DecreaseTooltip
		{
			get { return _decreaseTooltip; }
			set 
			{
				if (_decreaseTooltip != value)
				{
					_decreaseTooltip = value;
					OnPropertyChanged("DecreaseTooltip");
				}
			}
		}

		public CommandDelegate IncreaseTransparency { get; set; }

		public CommandDelegate DecreaseTransparency { get; set; }

		public int SliderValueStep { get; set; }
		public int SliderMinimumValue { get; set; }
		public int SliderMaximumValue { get; set; }

		public TransparencyDraggerViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
			// Decreasing transparency raises Position toward the maximum, clamped there.
			DecreaseTransparency = new CommandDelegate(
					decreaseCommand =>
					{
						Position = Math.Min(Position + SliderValueStep, SliderMaximumValue);
					}
					);
			// Increasing transparency lowers Position toward the minimum.
			IncreaseTransparency = new CommandDelegate(
					increaseCommand =>
					{
						Position = Math.Max(Position - SliderValueStep, SliderMinimumValue);
					}
					);
			// With step 51 over 0..255, five clicks walk the full range, e.g. 0, 51, 102, 153,
			// 204, 255.
			SliderValueStep = 51;
			SliderMinimumValue = 0;
			SliderMaximumValue = 255;
		}
	}

}

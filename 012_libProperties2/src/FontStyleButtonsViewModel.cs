/*
 * Holds six font style toggles (bold, italic, underscored, crossed, subscript and superscript) as
 * bindable properties of one control view model. Each toggle is null until a caller assigns it.
 * Each setter raises a change for its own property only when the new reference differs from the
 * stored one.
 */
namespace libProperties2
{
	/// <summary>
	/// Groups the font style toggles; each toggle reports its own state to the host.
	/// </summary>
	public class FontStyleButtonsViewModel : ElementViewModelBase
	{
		private ToggleViewModel _boldFontButton;
		private ToggleViewModel _italicFontButton;
		private ToggleViewModel _underscoredFontButton;
		private ToggleViewModel _crossedFontButton;
		private ToggleViewModel _subscriptFontButton;
		private ToggleViewModel _superscriptFontButton;

		public ToggleViewModel BoldFontButton
		{
			get { return _boldFontButton; }
			// The inequality test skips the notification when the same toggle is reassigned, so
			// bindings are not refreshed for nothing; assigning null clears the button.
			set { if (value != _boldFontButton) { _boldFontButton = value; OnPropertyChanged(nameof(BoldFontButton)); } }
		}
		public ToggleViewModel ItalicFontButton
		{
			get { return _italicFontButton; }
			set { if (value != _italicFontButton) { _italicFontButton = value; OnPropertyChanged(nameof(ItalicFontButton)); } }
		}
		public ToggleViewModel UnderscoredFontButton
		{
			get { return _underscoredFontButton; }
			set { if (value != _underscoredFontButton) { _underscoredFontButton = value; OnPropertyChanged(nameof(UnderscoredFontButton)); } }
		}
		public ToggleViewModel CrossedFontButton
		{
			get { return _crossedFontButton; }
			set { if (value != _crossedFontButton) { _crossedFontButton = value; OnPropertyChanged(nameof(CrossedFontButton)); } }
		}
		public ToggleViewModel SubscriptFontButton
		{
			get { return _subscriptFontButton; }
			set { if (value != _subscriptFontButton) { _subscriptFontButton = value; OnPropertyChanged(nameof(SubscriptFontButton)); } }
		}
		public ToggleViewModel SuperscriptFontButton
		{
			get { return _superscriptFontButton; }
			set { if (value != _superscriptFontButton) { _superscriptFontButton = value; OnPropertyChanged(nameof(SuperscriptFontButton)); } }
		}

		/// <summary>
		/// The parameters come in the opposite order to the base constructor's, which takes the
		/// wrapper first.
		/// </summary>
		public FontStyleButtonsViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
		{
		}
	}
}

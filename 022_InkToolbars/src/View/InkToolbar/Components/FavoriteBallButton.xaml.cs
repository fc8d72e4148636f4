/*
 * A round toggle button that shows one favorite ink tool through its pen display child and raises
 * Pressed when clicked. UpdateComponentSize sizes the button and caches the selected and normal
 * outline brushes. OnChecked and OnUnchecked then switch the border between those brushes, so
 * check changes made before the first sizing call leave the border as it was. The two CheckOnMatch
 * overloads set the checked state by comparing a tool with the displayed one, using either Equals
 * or MatchesBasic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.InkToolbar.Components
{
	public partial class FavoriteBallButton : BoardToggleButton, ISizingComponent
	{
		#region Fields (6)
		
		private DisplayUtils _dispUtils;
		private int _index;
		private SolidColorBrush _normalBorderBrush;
		private System.Windows.Media.SolidColorBrush _borderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
		private SolidColorBrush _selectedBorderBrush;
		private ToolbarSize _size;
		
		#endregion Fields
		
		#region Events (1)
		
		/// <summary>
		/// Raised when the button is clicked.
		/// </summary>
		public event EventHandler Pressed;
		
		#endregion Events
		
		#region Constructors (1)
		
		public FavoriteBallButton(int index, InkTool inkTool)
		{
			InitializeComponent();
			
			_index = index;
			currentPenDisplay.SetContext("Footer");
			currentPenDisplay.SetPhysicalToolColor(Colors.Black);
			// Special favorite tools get no toolset. Every other tool gets a fresh default
			// toolset, and this happens before CurrentTool is assigned.
			if (!(inkTool is FavoriteSpecialTool))
			{
				currentPenDisplay.SetCurrentToolset(ToolSet.CreateDefaultToolset());
			}
			currentPenDisplay.CurrentTool = inkTool;

			Click += FavoriteBallButton_Click;
		}
		
		#endregion Constructors
		
		#region Methods (7)

		// Public Methods (2) 
        
		public void RaisePressed()
		{
			if (Pressed != null)
			{
				Pressed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Stays unchecked when nothing is displayed. A call with a single argument binds to this
		/// overload rather than the one with the optional flag, so the panel's highlighting uses
		/// Equals, not MatchesBasic.
		/// </summary>
		internal void CheckOnMatch(InkTool tool)
		{
			IsChecked = currentPenDisplay.CurrentTool != null && currentPenDisplay.CurrentTool.Equals(tool);
		}
		
		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			_dispUtils = dispUtils;
			_size = size;
			
			Background = (SolidColorBrush)dispUtils.GetResource(size, "WheelBackgroundBrush");
			
			// The stroke width is scaled by the size factor; for example, a stroke of 2 with a
			// factor of 1.5 gives an outline of 3.
			double outlineWidth = (double)dispUtils.GetResource(size, "doubleCenterCircleStrokeWidth") * dispUtils.GetSizeFactor(size);
			BorderThickness = new System.Windows.Thickness(outlineWidth);
			
			_selectedBorderBrush = (SolidColorBrush)_dispUtils.GetResource(_size, "SelectionOutlineBlue");
			_normalBorderBrush = (SolidColorBrush)dispUtils.GetResource(size, "FavouriteDefaultShortcutBorderBrush");
			
			// The outline is added on both sides; for example, a favorite size of 40 with an
			// outline of 3 gives 46. Height copies Width so the button stays square.
			Width = ((double)dispUtils.GetResource(size, "tbItemFavorites_Size")) + outlineWidth * 2;
			
			Height = Width;
			
			currentPenDisplay.UpdateComponentSize(dispUtils, size);
			
			// The pen display sizes itself first and is then shrunk to 80% of that size, leaving a
			// margin inside the ring.
			currentPenDisplay.Width *= .8;
			currentPenDisplay.Height *= .8;
			
			// The border is reapplied here because the brushes may only now exist. An
			// indeterminate (null) IsChecked matches neither branch, so the border is left
			// unchanged.
			if (IsChecked == true)
			{
				if (_selectedBorderBrush != null)
				{
					BorderBrush = _selectedBorderBrush;
				}
			}
			
			if (IsChecked == false)
			{
				if (_normalBorderBrush != null)
				{
					BorderBrush = _normalBorderBrush;
				}
			}
		}
		
		// Internal Methods (1) 
		
		internal bool CheckOnMatch(InkTool inkTool, bool clearOnly = false)
		{
			// A null tool or clearOnly set to true unchecks the button and returns false.
			bool ret = false;
			
			if (inkTool != null && !clearOnly)
			{
				ret = inkTool.MatchesBasic(currentPenDisplay.CurrentTool);
			}
			
			IsChecked = ret;
			
			return ret;
		}
		
		// Protected Methods (2) 
		
		protected override void OnChecked(RoutedEventArgs e)
		{
			base.OnChecked(e);
			
			if (_selectedBorderBrush != null)
			{
				BorderBrush = _selectedBorderBrush;
			}
		}
		
		protected override void OnUnchecked(RoutedEventArgs e)
		{
			base.OnUnchecked(e);
			
			if (_normalBorderBrush != null)
			{
				BorderBrush = _normalBorderBrush;
			}
		}
		
		// Private Methods (1) 
		
		private void FavoriteBallButton_Click(object sender, RoutedEventArgs e)
		{
			RaisePressed();
		}
		
		#endregion Methods
		
		#region Properties (3)
		
		internal string ToolChangeXML
		{
			get
			{
				// Requires a displayed tool; the XML is what the panel sends in ToolChanged.
				return currentPenDisplay.CurrentTool.CreationXML;
			}
		}
		
		internal int Index
		{
			get
			{
				return _index;
			}
			
			set
			{
				_index = value;
			}
		}
		
		internal InkTool InkTool
		{
			get
			{
				return currentPenDisplay.CurrentTool;
			}
		}
		
		#endregion Properties
	}
}

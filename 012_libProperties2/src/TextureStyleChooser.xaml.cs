using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace libProperties2
{
	/// <summary>
	/// Interaction logic for TextureStyleChooser.xaml
	/// </summary>
	public partial class TextureStyleChooser : UserControl
	{
		/// <summary>
		/// Indexes 0..52 of the panel map to resources Texture1DrawingBrush..Texture53DrawingBrush.
		/// </summary>
		private const int PATTERNS_NUM = 53;

		/// <summary>
		/// Valid range is 0..PATTERNS_NUM-1; any other value throws in the changed callback when
		/// the child is indexed.
		/// </summary>
		public static readonly DependencyProperty SelectedItemIndexProperty = DependencyProperty.Register(
			"SelectedItemIndex", typeof(int), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(0)
			{ 
				BindsTwoWayByDefault = true, 
				PropertyChangedCallback = OnSelectedItemIndexChanged
			});

		/// <summary>
		/// The default list instance is shared by every chooser, so it is never mutated in place by
		/// the layout handler; a new list is assigned instead.
		/// </summary>
		static readonly DependencyProperty ListOfElementPositionsProperty = DependencyProperty.Register(
			"ListOfElementPositions", typeof(List<Rect>), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new List<Rect>())
			{
				BindsTwoWayByDefault = true
			});

		static readonly DependencyProperty TextureForegroundColorProperty = DependencyProperty.Register(
			"TextureForegroundColor", typeof(Brush), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Black))
			{ 
				BindsTwoWayByDefault = true
			});

		static readonly DependencyProperty TextureBackgroundColorProperty = DependencyProperty.Register(
			"TextureBackgroundColor", typeof(Brush), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White))
			{
				BindsTwoWayByDefault = true
			});

		static readonly DependencyProperty TextureMarginProperty= DependencyProperty.Register(
			"TextureMargin", typeof(Thickness), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new Thickness(5))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureBorderThicknessProperty = DependencyProperty.Register(
			"TextureBorderThickness", typeof(Thickness), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new Thickness(1))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureBorderColorProperty = DependencyProperty.Register(
			"TextureBorderColor", typeof(Brush), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.DimGray))
			{ 
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureSelectedBorderColorProperty = DependencyProperty.Register(
			"TextureSelectedBorderColor", typeof(Brush), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.RoyalBlue))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureWidthProperty = DependencyProperty.Register(
			"TextureWidth", typeof(double), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(32.0)
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureHeightProperty = DependencyProperty.Register(
			"TextureHeight", typeof(double), typeof(TextureStyleChooser), new FrameworkPropertyMetadata(32.0)
			{
				BindsTwoWayByDefault = true
			});

		/// <summary>
		/// Keeps the visual selection in step when SelectedItemIndex is set from outside. Setting
		/// it from a click re-checks the already checked button, which changes nothing.
		/// </summary>
		public static void OnSelectedItemIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(((d as TextureStyleChooser).TextureWrapPanel.Children[(int)e.NewValue] as TextureRadioButton)).MakeSelected();
		}

		/// <summary>
		/// Builds one radio button per pattern and binds its look to this chooser, so changing a
		/// chooser property restyles every button.
		/// </summary>
		public TextureStyleChooser()
		{
			InitializeComponent();
			// Hooked before children are added so the first layout pass also records positions.
			TextureWrapPanel.LayoutUpdated += TextureWrapPanel_OnLayoutUpdated;
			for (int i = 1; i <= PATTERNS_NUM; ++i)
			{
				var textureRadioButton = new TextureRadioButton
				{
					Texture = Resources[$"Texture{i}DrawingBrush"] as DrawingBrush,
					RadioGroupName = "TextureRadioButton",
				};
				textureRadioButton.SetBinding(TextureRadioButton.TextureForegroundProperty, new Binding("TextureForegroundColor") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureBackgroundProperty, new Binding("TextureBackgroundColor") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureMarginProperty, new Binding("TextureMargin") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureBorderThicknessProperty, new Binding("TextureBorderThickness") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureBorderColorProperty, new Binding("TextureBorderColor") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureSelectedBorderColorProperty, new Binding("TextureSelectedBorderColor") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureWidthProperty, new Binding("TextureWidth") { Source = this });
				textureRadioButton.SetBinding(TextureRadioButton.TextureHeightProperty, new Binding("TextureHeight") { Source = this });
				// Clicking a button writes its panel index back into SelectedItemIndex.
				textureRadioButton.Checked += OnTextureStyleSelected;
				TextureWrapPanel.Children.Add(textureRadioButton);
			}
			(TextureWrapPanel.Children[SelectedItemIndex] as TextureRadioButton).MakeSelected();
		}

		/// <summary>
		/// Runs on every layout pass; each run waits one second off the UI thread, then
		/// recalculates all positions on the dispatcher, so several passes close together each
		/// cause a recalculation.
		/// </summary>
		private void TextureWrapPanel_OnLayoutUpdated(object sender, System.EventArgs e)
		{
			Task.Run(async () =>
			{
				await Task.Delay(TimeSpan.FromSeconds(1));
				// Invoke is needed because Task.Run's continuation is not on the UI thread and the
				// elements can only be read there.
				Dispatcher.Invoke(() =>
				{
					if (ListOfElementPositions == null)
					{
						ListOfElementPositions = new List<Rect>();
					}
					ListOfElementPositions.Clear();
					// Only RadioButton children are measured; the TextureRadioButton user controls
					// are not RadioButtons, so they are skipped.
					var newPositions = new List<Rect>();
					foreach (var child in TextureWrapPanel.Children)
					{
						RadioButton radioButton = child as RadioButton;
						if (radioButton != null)
						{
							newPositions.Add(GetAbsolutePlacement(radioButton));
						}
					}
					// Assigning a fresh list changes the property value and pushes it to any
					// binding.
					ListOfElementPositions = newPositions;
				});
			});
		}

		public List<Rect> ListOfElementPositions
		{
			get { return (List<Rect>)GetValue(ListOfElementPositionsProperty); }
			set { SetValue(ListOfElementPositionsProperty, value); }
		}

		public int SelectedItemIndex
		{
			get { return (int)GetValue(SelectedItemIndexProperty); }
			set { SetValue(SelectedItemIndexProperty, value); }
		}

		public Brush TextureForegroundColor
		{
			get { return (Brush)GetValue(TextureForegroundColorProperty); }
			set { SetValue(TextureForegroundColorProperty, value); }
		}

		public Brush TextureBackgroundColor
		{
			get { return (Brush)GetValue(TextureBackgroundColorProperty); }
			set { SetValue(TextureBackgroundColorProperty, value); }
		}

		public Thickness TextureMargin
		{
			get { return (Thickness)GetValue(TextureMarginProperty); }
			set { SetValue(TextureMarginProperty, value); }
		}

		public Brush TextureBorderColor
		{
			get { return (Brush)GetValue(TextureBorderColorProperty); }
			set { SetValue(TextureBorderColorProperty, value); }
		}

		public Brush TextureSelectedBorderColor
		{
			get { return (Brush)GetValue(TextureSelectedBorderColorProperty); }
			set { SetValue(TextureSelectedBorderColorProperty, value); }
		}

		public Thickness TextureBorderThickness
		{
			get { return (Thickness)GetValue(TextureBorderThicknessProperty); }
			set { SetValue(TextureBorderThicknessProperty, value); }
		}

		public double TextureWidth
		{
			get { return (double)GetValue(TextureWidthProperty); }
			set { SetValue(TextureWidthProperty, value); }
		}

		public double TextureHeight
		{
			get { return (double)GetValue(TextureHeightProperty); }
			set { SetValue(TextureHeightProperty, value); }
		}

		/// <summary>
		/// Returns the element's top-left and actual size, in screen pixels or relative to the main
		/// window's top-left. Example: element at screen (300,200), window at (100,50) gives
		/// (200,150).
		/// </summary>
		public static Rect GetAbsolutePlacement(FrameworkElement element, bool relativeToScreen = false)
		{
			// PointToScreen throws if the element is not connected to a presentation source.
			var absolutePosition = element.PointToScreen(new Point(0, 0));
			if (relativeToScreen)
			{
				return new Rect(absolutePosition.X, absolutePosition.Y, element.ActualWidth, element.ActualHeight);
			}
			var mousePos = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
			absolutePosition = new Point(absolutePosition.X - mousePos.X, absolutePosition.Y - mousePos.Y);
			return new Rect(absolutePosition.X, absolutePosition.Y, element.ActualWidth, element.ActualHeight);
		}

		private void OnTextureStyleSelected(object sender, RoutedEventArgs e)
		{
			SelectedItemIndex = ResolveSelectedItem(sender as TextureRadioButton);
		}

		/// <summary>
		/// Returns the child's panel index, or -1 when the button is not one of this panel's
		/// children.
		/// </summary>
		private int ResolveSelectedItem(TextureRadioButton checkedRadioButton)
		{
			for (int i = 0; i < TextureWrapPanel.Children.Count; ++i)
			{
				if (checkedRadioButton.Equals(TextureWrapPanel.Children[i]))
				{
					return i;
				}
			}
			return -1;
		}
	}
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace libProperties2
{
	/// <summary>
	/// Interaction logic for TextureRadioButton.xaml
	/// </summary>
	public partial class TextureRadioButton : UserControl
	{
		/// <summary>
		/// Wraps a RadioButton whose content is a bordered rectangle filled with Texture; the
		/// border switches to TextureSelectedBorderColor while checked.
		/// </summary>
		public TextureRadioButton()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Raised with this control as sender, not the inner RadioButton, so listeners can match
		/// the sender against their own child list.
		/// </summary>
		public event System.EventHandler<RoutedEventArgs> Checked;


		/// <summary>
		/// All properties bind two-way by default, so a plain binding from a parent writes back
		/// into the parent's source property.
		/// </summary>
		public static readonly DependencyProperty TextureProperty = DependencyProperty.Register(
			"Texture", typeof(Brush), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Transparent))
			{
				BindsTwoWayByDefault = true
			});

		/// <summary>
		/// Buttons sharing the same group name uncheck each other, giving single selection across
		/// every button in the group.
		/// </summary>
		public static readonly DependencyProperty RadioGroupNameProperty = DependencyProperty.Register(
			"RadioGroupName", typeof(string), typeof(TextureRadioButton), new FrameworkPropertyMetadata(string.Empty)
			{ 
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureBorderThicknessProperty = DependencyProperty.Register(
			"TextureBorderThickness", typeof(Thickness), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new Thickness(1))
			{
				BindsTwoWayByDefault = true
			});

		/// <summary>
		/// TextureForeground is not used by this control's own XAML; it is only carried along for
		/// bindings.
		/// </summary>
		public static readonly DependencyProperty TextureForegroundProperty = DependencyProperty.Register(
			"TextureForeground", typeof(Brush), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Black))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureBackgroundProperty = DependencyProperty.Register(
			"TextureBackground", typeof(Brush), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Transparent))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureBorderColorProperty = DependencyProperty.Register(
			"TextureBorderColor", typeof(Brush), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.DimGray))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureSelectedBorderColorProperty = DependencyProperty.Register(
			"TextureSelectedBorderColor", typeof(Brush), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.RoyalBlue))
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureWidthProperty= DependencyProperty.Register(
			"TextureWidth", typeof(double), typeof(TextureRadioButton), new FrameworkPropertyMetadata(32.0)
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureHeightProperty = DependencyProperty.Register(
			"TextureHeight", typeof(double), typeof(TextureRadioButton), new FrameworkPropertyMetadata(32.0)
			{
				BindsTwoWayByDefault = true
			});

		public static readonly DependencyProperty TextureMarginProperty = DependencyProperty.Register(
			"TextureMargin", typeof(Thickness), typeof(TextureRadioButton), new FrameworkPropertyMetadata(new Thickness(5))
			{
				BindsTwoWayByDefault = true
			});

		public Brush Texture
		{
			get { return (Brush)GetValue(TextureProperty); }
			set { SetValue(TextureProperty, value); }
		}

		public string RadioGroupName
		{
			get { return (string)GetValue(RadioGroupNameProperty); }
			set { SetValue(RadioGroupNameProperty, value); }
		}

		public Thickness TextureBorderThickness
		{
			get { return (Thickness)GetValue(TextureBorderThicknessProperty); }
			set { SetValue(TextureBorderThicknessProperty, value); }
		}

		public Brush TextureForeground
		{
			get { return (Brush)GetValue(TextureForegroundProperty); }
			set { SetValue(TextureForegroundProperty, value); }
		}

		public Brush TextureBackground
		{
			get { return (Brush)GetValue(TextureBackgroundProperty); }
			set { SetValue(TextureBackgroundProperty, value); }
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

		public Thickness TextureMargin
		{
			get { return (Thickness)GetValue(TextureMarginProperty); }
			set { SetValue(TextureMarginProperty, value); }
		}

		/// <summary>
		/// Checking the inner button fires its Checked handler, which raises Checked here as well.
		/// </summary>
		public void MakeSelected()
		{
			InternalTextureRadioButton.IsChecked = true;
		}

		/// <summary>
		/// Only fires on becoming checked; unchecking raises nothing.
		/// </summary>
		void RaiseCheckedEvent(object sender, RoutedEventArgs e)
		{
			Checked?.Invoke(this, e);
		}
	}
}

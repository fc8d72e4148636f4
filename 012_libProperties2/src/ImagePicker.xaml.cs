using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace libProperties2
{
    /// <summary>
    /// Interaction logic for ImagePicker.xaml
    /// </summary>
    public partial class ImagePicker : UserControl
    {
        /// <summary>
        /// Changing the path shows the placeholder text only while the path is null-free and empty.
        /// </summary>
        private static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(ImagePicker),
                                            new FrameworkPropertyMetadata(string.Empty) { PropertyChangedCallback = ImagePathChangedCallback, BindsTwoWayByDefault = true });

        /// <summary>
        /// A value of 0 leaves the image's layout untouched. Any other value fixes it as a centered
        /// square, for example 48 gives 48 by 48.
        /// </summary>
        private static readonly DependencyProperty ImageSizeProperty = DependencyProperty.Register("ImageSize", typeof(double), typeof(ImagePicker),
                                            new FrameworkPropertyMetadata(0.0) { CoerceValueCallback = ImageSizeCoerceValueCallback, BindsTwoWayByDefault = true });

        private static readonly DependencyProperty OnClickProperty = DependencyProperty.Register("OnClick", typeof(ICommand), typeof(ImagePicker),
                                            new UIPropertyMetadata(null, null));


        private static readonly DependencyProperty ClickTextProperty = DependencyProperty.Register("ClickText", typeof(string), typeof(ImagePicker),
                                            new FrameworkPropertyMetadata(string.Empty) { BindsTwoWayByDefault = true });

        public ImagePicker()
        {
            InitializeComponent();
        }

        public ICommand OnClick { get { return (ICommand)GetValue(OnClickProperty); } set { SetValue(OnClickProperty, value); } }
        public string ImagePath { get { return (string)GetValue(ImagePathProperty); } set { SetValue(ImagePathProperty, value); } }
        public double ImageSize { get { return (double)GetValue(ImageSizeProperty); } set { SetValue(ImageSizeProperty, value); } }
        public string ClickText { get { return (string)GetValue(ClickTextProperty); } set { SetValue(ClickTextProperty, value); } }

        private static object ImageSizeCoerceValueCallback(DependencyObject d, object basevalue)
        {
            ImagePicker i = d as ImagePicker;

            // The value is a boxed double, so Equals(0.0) compares values rather than references.
            if (!basevalue.Equals(0.0))
            {
                i.UserImage.HorizontalAlignment = HorizontalAlignment.Center;
                i.UserImage.VerticalAlignment = VerticalAlignment.Center;
                i.UserImage.Height = (double)basevalue;
                i.UserImage.Width = (double)basevalue;
            }

            return basevalue;
        }

        private static void ImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ImagePicker x = d as ImagePicker;
                if (x != null)
                {
                    x.BackgroundTextBlock.Visibility = string.IsNullOrEmpty(e.NewValue.ToString()) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private void HandleButtonStyleOnMouseAction(bool enter)
        {
            UserHelpOverImageTextBlock.Visibility = enter ? Visibility.Visible : Visibility.Collapsed;
            // Alpha 88 of 255 gives a dark tint of about 35 percent on hover. Alpha 0 clears it
            // while keeping a background, so the border still receives mouse events.
            TintRectangle.Background = new SolidColorBrush(enter ? Color.FromArgb(88, 0, 0, 0) : Color.FromArgb(0, 0, 0, 0));
        }
        private void UIElement_OnMouseEnterOrLeave(object sender, MouseEventArgs e)
        {
            if (e.RoutedEvent.Name == "MouseEnter" || e.RoutedEvent.Name == "MouseLeave")
            {
                HandleButtonStyleOnMouseAction(e.RoutedEvent.Name == "MouseEnter");
            }
        }

        private void TintRectangle_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked border is passed as the command parameter.
            if (OnClick != null)
            {
                OnClick.Execute(sender);
            }
        }
    }
}

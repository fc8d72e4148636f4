using System.Windows;
using System.Windows.Controls;

namespace libProperties2
{
    /// <summary>
    /// Interaction logic for LineEndingStyleDropDown.xaml
    /// </summary>
    public partial class LineEndingStyleDropDown : UserControl
    {
        /// <summary>
        /// Both properties bind two-way by default, so a binding with no Mode writes changes back
        /// to the source.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(LineEndingStyleDropDown), new FrameworkPropertyMetadata(0) { BindsTwoWayByDefault = true });
        public static readonly DependencyProperty IconLeftProperty = DependencyProperty.Register("IconLeft", typeof(bool), typeof(LineEndingStyleDropDown), new FrameworkPropertyMetadata(true) { BindsTwoWayByDefault = true });

        public LineEndingStyleDropDown()
        {
            InitializeComponent();
        }

        public bool IconLeft
        {
            get { return (bool)GetValue(IconLeftProperty); }
            set { SetValue(IconLeftProperty, value); }
        }

        /// <summary>
        /// Zero-based index of the chosen line-ending style. It defaults to 0.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace libProperties2
{
    /// <summary>
    /// Interaction logic for LineStyleDropDown.xaml
    /// </summary>
    public partial class LineStyleDropDown : UserControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(LineStyleDropDown),
                                             new FrameworkPropertyMetadata(0) { BindsTwoWayByDefault = true });
        /// <summary>
        /// Zero-based index of the chosen line style. It defaults to 0 and binds two-way by
        /// default.
        /// </summary>
        public LineStyleDropDown()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
    }
}

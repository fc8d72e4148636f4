namespace libProperties2.PropertyGroupViewModels
{
    using System.Windows.Controls;

    public partial class LineStyleView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and creates the named RadioButton field.
        /// </summary>
        public LineStyleView()
        {
            this.InitializeComponent();
        }
    }
}

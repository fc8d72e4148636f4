namespace libProperties2.PropertyGroupViewModels
{
    using System.Windows.Controls;

    public partial class TextStyleView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML for this view.
        /// </summary>
        public TextStyleView()
        {
            this.InitializeComponent();
        }
    }
}

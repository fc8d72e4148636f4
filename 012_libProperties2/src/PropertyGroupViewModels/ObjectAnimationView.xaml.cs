namespace libProperties2.PropertyGroupViewModels
{
    using System.Windows.Controls;

    public partial class ObjectAnimationView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML and creates the TypeCombo field.
        /// </summary>
        public ObjectAnimationView()
        {
            this.InitializeComponent();
        }
    }
}

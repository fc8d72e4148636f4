using libProperties2.PropertiesTabLocalization;
using System.Windows.Controls;

namespace libProperties2.PropertyGroupViewModels
{
    /// <summary>
    /// Interaction logic for GraphSettingsView.xaml
    /// </summary>
    public partial class GraphSettingsView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; its checkboxes bind to the graph toggles set on the
        /// view model.
        /// </summary>
        public GraphSettingsView()
        {
            InitializeComponent();
        }
    }
}

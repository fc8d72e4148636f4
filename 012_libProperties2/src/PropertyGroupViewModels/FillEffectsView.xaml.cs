using libProperties2.PropertiesTabLocalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace libProperties2.PropertyGroupViewModels
{
    /// <summary>
    /// Interaction logic for FillEffectsView.xaml
    /// </summary>
    public partial class FillEffectsView : UserControl
    {
        public FillEffectsView()
        {
            InitializeComponent();
        }

        // This regex prevents entering anything but numbers into the ComboBox's TextBox
        private void ComboBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Matches any character that is not an ASCII digit, so marking the event handled drops
            // such input, as in "5a" keeping only 5. Pasted text does not raise this event.
            Regex regex = new Regex("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
